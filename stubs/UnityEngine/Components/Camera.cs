// Stand-in for UnityEngine.Camera (Unity cannot be had here): Camera.main and a perspective projection from the transform, fieldOfView and Screen size; nothing is rendered.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        static readonly List<Camera> _enabledCameras = new List<Camera>();

        [SerializeField] private float _fieldOfView = 60f;
        [SerializeField] private float _nearClipPlane = 0.3f;

        public static Camera main
        {
            get
            {
                foreach (var c in _enabledCameras)
                    if (!c._destroyed && c.CompareTag("MainCamera")) return c;
                return null;
            }
        }

        public float aspect { get { return (float)Screen.width / Screen.height; } }

        // Half the view's height at distance 1 in front of the camera.
        float TanHalfFov { get { return MathF.Tan(_fieldOfView * Mathf.Deg2Rad * 0.5f); } }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            var p = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            float t = TanHalfFov;
            float vx = 0.5f + 0.5f * p.x / (p.z * t * aspect);
            float vy = 0.5f + 0.5f * p.y / (p.z * t);
            return new Vector3(vx * Screen.width, vy * Screen.height, p.z);
        }

        // The ray starts on the near plane and goes through the viewport point (0..1 from the bottom left).
        public Ray ViewportPointToRay(Vector3 position)
        {
            float t = TanHalfFov;
            var direction = new Vector3((2f * position.x - 1f) * t * aspect, (2f * position.y - 1f) * t, 1f);
            var rotation = transform.rotation;
            return new Ray(transform.position + rotation * (direction * _nearClipPlane), rotation * direction);
        }

        void OnEnable() { _enabledCameras.Add(this); }

        void OnDisable() { _enabledCameras.Remove(this); }
    }
}
