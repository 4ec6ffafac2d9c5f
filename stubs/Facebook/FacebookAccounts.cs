// Stand-in for Facebook's accounts behind a login: the accounts that have logged in on this machine, kept in one JSON file
// (env FACEBOOK_ACCOUNTS; default facebook-accounts.json in the temp folder). A device logs in as the account env FACEBOOK_ACCOUNT
// names (default: one of its own, made from the device id). An account's friends are the other accounts in the file; feed posts
// and shares are kept on the account they were posted to.
using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json.Nodes;

namespace Facebook.Unity
{
    internal static class FacebookAccounts
    {
        static string FilePath
        {
            get
            {
                var path = Environment.GetEnvironmentVariable("FACEBOOK_ACCOUNTS");
                return string.IsNullOrEmpty(path) ? Path.Combine(Path.GetTempPath(), "facebook-accounts.json") : path;
            }
        }

        static JsonObject Read() => File.Exists(FilePath) ? JsonNode.Parse(File.ReadAllText(FilePath)).AsObject() : new JsonObject();

        static void Write(JsonObject accounts) => File.WriteAllText(FilePath, accounts.ToJsonString());

        // This device's account: the one in the file FACEBOOK_ACCOUNT names (by name or id), else one written to the file at its
        // first login, its id a number made from that name or from the device id.
        internal static JsonObject LogIn()
        {
            var named = Environment.GetEnvironmentVariable("FACEBOOK_ACCOUNT");
            var key = string.IsNullOrEmpty(named) ? UnityEngine.SystemInfo.deviceUniqueIdentifier : named;
            var accounts = Read();
            var id = accounts.FirstOrDefault(p => !string.IsNullOrEmpty(named) && (p.Key == named || p.Value["name"].ToString() == named)).Key
                ?? (BitConverter.ToUInt64(SHA256.HashData(Encoding.UTF8.GetBytes(key)), 0) % 900000000000000UL + 100000000000000UL).ToString();
            if (accounts[id] == null)
            {
                accounts[id] = new JsonObject { ["id"] = id, ["name"] = string.IsNullOrEmpty(named) ? "Player " + id.Substring(11) : named };
                Write(accounts);
            }
            return accounts[id].AsObject();
        }

        internal static JsonObject Find(string id) => Read()[id]?.AsObject();

        internal static JsonObject[] FriendsOf(string id) => Read().Where(p => p.Key != id).Select(p => p.Value.AsObject()).ToArray();

        // A post on an account's feed; its id as the Graph API gives it.
        internal static string Post(string to, string from, string message, string link)
        {
            var accounts = Read();
            var feed = accounts[to]["feed"] as JsonArray ?? (JsonArray)(accounts[to]["feed"] = new JsonArray());
            feed.Add(new JsonObject { ["from"] = from, ["message"] = message, ["link"] = link });
            Write(accounts);
            return to + "_" + feed.Count;
        }
    }
}
