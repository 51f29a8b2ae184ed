// Stand-in for the game engine: not the engine itself. A 60 degree perspective camera over the screen's pixels.
using System;
using System.Linq;

namespace UnityEngine
{
    public enum DepthTextureMode { None, Depth, DepthNormals }

    public class Camera : Behaviour
    {
        public DepthTextureMode depthTextureMode;
        private const float HalfFov = 30f * Mathf.Deg2Rad;

        /// <summary>The enabled camera on an active scene object tagged MainCamera.</summary>
        public static Camera main => Engine.ActiveObjects.Where(g => g.tag == "MainCamera")
            .Select(g => g.GetComponent<Camera>()).FirstOrDefault(c => c != null && c.enabled);

        private Vector3 ViewDirection(Vector3 screen)
        {
            float t = (float)Math.Tan(HalfFov), aspect = (float)Screen.width / Screen.height;
            return new Vector3((2 * screen.x / Screen.width - 1) * t * aspect, (2 * screen.y / Screen.height - 1) * t, 1);
        }

        public Ray ScreenPointToRay(Vector3 screen) => new Ray(transform.position, transform.rotation * ViewDirection(screen));
        public Vector3 ScreenToWorldPoint(Vector3 screen) => transform.position + transform.rotation * (ViewDirection(screen) * screen.z);
    }
}
