// Stand-in for UnityEngine.Camera (Unity engine): keeps what is set on it, projects points with a
// real perspective projection from its transform, and keeps the command buffers given to it.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Rendering;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        [NonSerialized] private readonly List<KeyValuePair<CameraEvent, CommandBuffer>> _commandBuffers = new List<KeyValuePair<CameraEvent, CommandBuffer>>();

        /// <summary>The first enabled camera on an active GameObject tagged "MainCamera".</summary>
        public static Camera main
        {
            get
            {
                foreach (GameObject go in GameObject.FindGameObjectsWithTag("MainCamera"))
                {
                    Camera camera = go.GetComponent<Camera>();
                    if (camera != null && camera.enabled)
                    {
                        return camera;
                    }
                }
                return null;
            }
        }

        /// <summary>Vertical field of view in degrees.</summary>
        public float fieldOfView { get; set; } = 60f;

        public float farClipPlane { get; set; } = 1000f;

        public int pixelWidth
        {
            get { return Screen.width; }
        }

        public int pixelHeight
        {
            get { return Screen.height; }
        }

        /// <summary>Pixels from the bottom left; z is the depth in world units in front of the camera.</summary>
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            float tanHalf = (float)Math.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
            float aspect = (float)pixelWidth / pixelHeight;
            float x = local.x / (local.z * tanHalf * aspect);
            float y = local.y / (local.z * tanHalf);
            return new Vector3((x + 1f) * 0.5f * pixelWidth, (y + 1f) * 0.5f * pixelHeight, local.z);
        }

        /// <summary>The inverse of WorldToScreenPoint: z is the depth in front of the camera.</summary>
        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            float tanHalf = (float)Math.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
            float aspect = (float)pixelWidth / pixelHeight;
            float x = (position.x / pixelWidth * 2f - 1f) * position.z * tanHalf * aspect;
            float y = (position.y / pixelHeight * 2f - 1f) * position.z * tanHalf;
            return transform.position + transform.rotation * new Vector3(x, y, position.z);
        }

        public void AddCommandBuffer(CameraEvent evt, CommandBuffer buffer)
        {
            _commandBuffers.Add(new KeyValuePair<CameraEvent, CommandBuffer>(evt, buffer));
        }

        public void RemoveCommandBuffer(CameraEvent evt, CommandBuffer buffer)
        {
            _commandBuffers.RemoveAll(pair => pair.Key == evt && pair.Value == buffer);
        }

        public CommandBuffer[] GetCommandBuffers(CameraEvent evt)
        {
            return _commandBuffers.Where(pair => pair.Key == evt).Select(pair => pair.Value).ToArray();
        }
    }
}
