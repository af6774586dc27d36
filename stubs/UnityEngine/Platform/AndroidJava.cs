// Stand-in for UnityEngine.AndroidJavaObject and AndroidJavaClass (Unity cannot be had here): there is no Java VM, so every call answers the type's default value (a Java object answer is another such stand-in object, never null) and nothing throws.
namespace UnityEngine
{
    public class AndroidJavaObject
    {
        public AndroidJavaObject(string className, params object[] args) { }

        public T Call<T>(string methodName, params object[] args) { return Answer<T>(); }

        public T CallStatic<T>(string methodName, params object[] args) { return Answer<T>(); }

        public T GetStatic<T>(string fieldName) { return Answer<T>(); }

        static T Answer<T>()
        {
            if (typeof(T) == typeof(AndroidJavaClass)) return (T)(object)new AndroidJavaClass("java.lang.Object");
            if (typeof(T) == typeof(AndroidJavaObject)) return (T)(object)new AndroidJavaObject("java.lang.Object");
            return default(T);
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
    }
}
