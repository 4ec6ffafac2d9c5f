// Stand-in for UnityEngine's Android Java bridge: there is no Java side, so every call answers its type's default (a Java object answers with a fresh bridge object).
namespace UnityEngine
{
    public class AndroidJavaObject
    {
        public T Call<T>(string methodName, params object[] args)
        {
            return Default<T>();
        }

        protected static T Default<T>()
        {
            return typeof(T) == typeof(AndroidJavaObject) ? (T)(object)new AndroidJavaObject() : default(T);
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className)
        {
        }

        public T CallStatic<T>(string methodName, params object[] args)
        {
            return Default<T>();
        }

        public T GetStatic<T>(string fieldName)
        {
            return Default<T>();
        }
    }
}
