// Stand-in for THUtils.Scripts.UnityUpdateHelper (the studio's library is not here): a kept object that raises
// OnUpdate and OnFixedUpdate each frame for plain classes that need them.
using System;
using UnityEngine;

namespace THUtils.Scripts
{
    public class UnityUpdateHelper : SingletonAutoInstance<UnityUpdateHelper>
    {
        public event Action OnUpdate;
        public event Action OnFixedUpdate;

        protected override void Awake()
        {
            base.Awake();
            DontDestroyOnLoad(gameObject);
        }

        void Update()
        {
            var handler = OnUpdate;
            if (handler != null) handler();
        }

        void FixedUpdate()
        {
            var handler = OnFixedUpdate;
            if (handler != null) handler();
        }
    }
}
