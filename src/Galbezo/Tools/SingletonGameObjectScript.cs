/*
 * Keeps one persistent object per GroupKey across scene loads. In Awake an object destroys its own
 * GameObject if another in its group already holds the role or has a higher Priority. Otherwise it
 * claims the role, survives loads and has the current time appended to its name.
 */
using UnityEngine;

namespace Galbezo.Tools
{
    public class SingletonGameObjectScript : MonoBehaviour
    {
        public bool IsSingleton { get; private set; }
        public int Priority = 0;
        public string GroupKey = "Standard";

        public void Awake()
        {
            if (IsSingleton == false)
            {
                SingletonGameObjectScript[] otherSingletons = FindObjectsOfType<SingletonGameObjectScript>();
                foreach (SingletonGameObjectScript go in otherSingletons)
                {
                    if (go.GroupKey == this.GroupKey)
                    {
                        // The list includes this object, which never blocks itself, and equal
                        // priorities never block.
                        if (go.IsSingleton || go.Priority > this.Priority)
                        {
                            Destroy(gameObject);
                            return;
                        }
                    }
                }

                IsSingleton = true;
                DontDestroyOnLoad(gameObject);
                gameObject.name += "_singleton_" + Time.time;
            }
        }
    }
}
