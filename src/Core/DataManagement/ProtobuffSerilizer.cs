/*
 * Meets ISerialiser without storing data: Serialize only logs the path, and DeSerialize always
 * returns default(T).
 */
using UnityEngine;
namespace Core.DataManagement {
    public class ProtobuffSerilizer : ISerialiser {
        public void Serialize<T>(string fullPath, T sourceData) {
            Debug.Log($"fullPath:{fullPath}");
        }

        public T DeSerialize<T>(string fullPath) {
            var readData = default(T);

            return readData;
        }
    }
}
