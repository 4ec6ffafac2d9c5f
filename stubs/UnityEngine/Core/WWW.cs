// Stand-in for UnityEngine.WWW and WWWForm: real HTTP through HttpClient; coroutines wait until isDone.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWWForm
    {
        internal readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();
        public void AddField(string fieldName, string value) => fields.Add(new KeyValuePair<string, string>(fieldName, value));
        public void AddField(string fieldName, int i) => AddField(fieldName, i.ToString());
    }

    public class WWW : CustomYieldInstruction, IDisposable
    {
        static readonly HttpClient http = new HttpClient(new SocketsHttpHandler { PooledConnectionLifetime = TimeSpan.Zero });
        readonly Task task;
        byte[] data = new byte[0];
        string err;
        AssetBundle bundle;
        Texture2D tex;

        public WWW(string url) : this(url, null) { }
        public WWW(string url, WWWForm form)
        {
            this.url = url;
            task = Fetch(url, form);
        }

        async Task Fetch(string url, WWWForm form)
        {
            try
            {
                using (var resp = form == null ? await http.GetAsync(url).ConfigureAwait(false)
                    : await http.PostAsync(url, new FormUrlEncodedContent(form.fields)).ConfigureAwait(false))
                {
                    data = await resp.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
                    if (!resp.IsSuccessStatusCode) err = (int)resp.StatusCode + " " + resp.ReasonPhrase;
                }
            }
            catch (Exception e) { err = e.InnerException?.Message ?? e.Message; }
        }

        /// <summary>
        /// The version is ignored and nothing is cached: each call starts a new download, where
        /// Unity keeps bundles in its cache.
        /// </summary>
        public static WWW LoadFromCacheOrDownload(string url, int version) => new WWW(url);

        public string url { get; }
        public bool isDone => task.IsCompleted;
        public override bool keepWaiting => !isDone;
        /// <summary>
        /// Jumps from 0 to 1 on completion; Unity reports partial progress.
        /// </summary>
        public float progress => isDone ? 1f : 0f;
        public string error => isDone ? err : null;
        public byte[] bytes => isDone ? data : new byte[0];
        public string text => isDone ? Encoding.UTF8.GetString(data) : "";
        public Texture2D texture => tex ?? (tex = (Texture2D)Resources.Placeholder(typeof(Texture2D), url));
        public AssetBundle assetBundle => bundle ?? (isDone && err == null ? bundle = AssetBundle.Read(text, url) : null);
        public void Dispose() { }
    }
}
