/*
 * Singleton gate that swaps one MeshFilter's shared mesh between an open and a closed mesh and
 * plays a matching sound effect. OpenGate and CloseGate both go through SetOpen. SetOpen updates
 * _isOpen and then ShowState. Awake shows the inspector-set starting state without playing any
 * sound.
 */
using THUtils;
using UnityEngine;

namespace _WildCity.Map
{
    public class ZooGateMesh : Singleton<ZooGateMesh>
    {
        [SerializeField]
        private MeshFilter _meshFilter;

        [SerializeField]
        private Mesh _openMesh;

        [SerializeField]
        private Mesh _closedMesh;

        [SerializeField]
        private AudioClip _openSound;

        [SerializeField]
        private AudioClip _closeSound;

        [SerializeField]
        private bool _isOpen = true;

        protected override void Awake()
        {
            base.Awake();
            ShowState();
        }

        public void OpenGate()
        {
            SetOpen(true, _openSound);
        }

        public void CloseGate()
        {
            SetOpen(false, _closeSound);
        }

        private void SetOpen(bool open, AudioClip sound)
        {
            // A request for the state the gate is already in returns at once, so the mesh is not
            // reassigned and no sound plays.
            if (_isOpen == open)
            {
                return;
            }

            _isOpen = open;
            ShowState();
            // Without an AudioManager instance the mesh still changes and only the sound is
            // skipped.
            if (AudioManager.Instance != null)
            {
                AudioManager.Instance.PlayEffect(sound);
            }
        }

        private void ShowState()
        {
            if (_meshFilter != null)
            {
                _meshFilter.sharedMesh = _isOpen ? _openMesh : _closedMesh;
            }
        }
    }
}
