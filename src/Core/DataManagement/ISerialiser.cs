using System;

namespace Core.DataManagement
{
    /// <summary>
    /// Serializes a data object of type T with a given path
    /// </summary>
    public interface ISerialiser
    {
        /// <summary>
        /// Serialize the specified dataObject to the file with path "fullPath"
        /// </summary>
        /// <param name="fullPath">The file path + file + extension</param>
        /// <param name="sourceData">The data object serialize.</param>
        void Serialize<T> (string fullPath, T sourceData);

        /// <summary>
        /// Serializes the file at the given path to a data object
        /// </summary>
        /// <returns>The Deserialised Data Object</returns>
        /// <param name="fullPath">The file path + file + extension</param>
        T DeSerialize<T> (string fullPath);
    }    
}
