/*
 * Stores objects as Json.NET text files. Writing replaces the whole file, and reading returns
 * default(T) with a warning when the file is missing.
 */
using System.IO;
using CustomLogger;
using Newtonsoft.Json;
namespace Core.DataManagement {
    public class NewtonsoftSerilizer : ISerialiser {
        public void Serialize<T>(string fullPath, T sourceData) {
            var saveString = JsonConvert.SerializeObject(sourceData);
            // This StreamWriter constructor overwrites an existing file rather than appending.
            using (var sw = new StreamWriter(fullPath)) {
                sw.WriteLine(saveString);
                sw.Close();
            }
        }

        public T DeSerialize<T>(string fullPath) {
            T readData = default(T);
            var isFileExists = File.Exists(fullPath);
            if (!isFileExists) {
                DebugLogger.Warning(this," fileNotExists:" + fullPath);
                return readData;
            }
            var saveString = File.ReadAllText(fullPath);
            // The newline added by WriteLine is trailing whitespace, which the parser accepts.
            readData = JsonConvert.DeserializeObject<T>(saveString);
            return readData;
        }
    }
}
