// Stand-in for UnityEngine.ParticleSystem (Unity cannot be had here): no particles exist, but a system plays for its duration in scaled time (or until stopped when looping).
using System.Linq;

namespace UnityEngine
{
    public class ParticleSystem : Component
    {
        [SerializeField] private float _duration = 1f;
        [SerializeField] private bool _looping = false;
        bool _playing;
        float _startTime;

        public bool isPlaying
        {
            get { return _playing && gameObject.activeInHierarchy && (_looping || Time.time - _startTime < _duration); }
        }

        // A system that is already playing goes on; a stopped or finished one starts over.
        public void Play(bool withChildren = true)
        {
            foreach (var ps in Systems(withChildren))
                if (!ps.isPlaying)
                {
                    ps._playing = true;
                    ps._startTime = Time.time;
                }
        }

        public void Stop(bool withChildren = true)
        {
            foreach (var ps in Systems(withChildren)) ps._playing = false;
        }

        // Removes the particles alive; there are none to remove here.
        public void Clear(bool withChildren = true) { }

        public bool IsAlive(bool withChildren = true) { return Systems(withChildren).Any(ps => ps.isPlaying); }

        ParticleSystem[] Systems(bool withChildren)
        {
            return withChildren ? GetComponentsInChildren<ParticleSystem>(true) : new[] { this };
        }
    }
}
