// Stand-in for the studio's THUtils singletons (the library is not here): Singleton<T> (the registered instance
// only), SingletonAutoInstance<T> (creates its own GameObject) and ScriptableSingleton<T> (an asset from Resources).
// ScriptableSingleton asset path: Resources.Load<T>(typeof(T).Name), i.e. src/Resources/<class name>.json
// (the class's simple name, without namespace or enclosing class).
using UnityEngine;

namespace THUtils
{
    public class Singleton<T> : MonoBehaviour where T : MonoBehaviour
    {
        protected static T _instance;

        public static T Instance { get { return _instance; } }

        protected virtual void Awake()
        {
            if (_instance == null) _instance = this as T;
        }

        protected virtual void OnDestroy()
        {
            if (_instance == this) _instance = null;
        }
    }

    public class SingletonAutoInstance<T> : Singleton<T> where T : MonoBehaviour
    {
        public new static T Instance
        {
            get
            {
                if (_instance == null) _instance = new GameObject(typeof(T).Name).AddComponent<T>();
                return _instance;
            }
        }
    }

    public class ScriptableSingleton<T> : ScriptableObject where T : ScriptableObject
    {
        static T _instance;

        public static T Instance
        {
            get
            {
                if (_instance != null) return _instance;
                _instance = Resources.Load<T>(typeof(T).Name);
                if (_instance == null)
                {
                    Debug.LogError("ScriptableSingleton: no asset '" + typeof(T).Name + "' in Resources; using a blank " + typeof(T).Name);
                    _instance = CreateInstance<T>();
                }
                return _instance;
            }
        }
    }
}
