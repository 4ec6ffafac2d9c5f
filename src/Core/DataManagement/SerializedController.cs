namespace Core.DataManagement
{
    /// <summary>
    /// Writes and reads data files through the Json.NET serializer.
    /// </summary>
    public class SerializedController
    {
        private readonly ISerialiser serialiser = new NewtonsoftSerilizer();

        public void Serialize<T>(string fullPath, T sourceData)
        {
            serialiser.Serialize(fullPath, sourceData);
        }

        public T DeSerialize<T>(string fullPath)
        {
            return serialiser.DeSerialize<T>(fullPath);
        }
    }
}
