// Stand-in for the Cinemachine camera package (virtual cameras, brain, smooth path, tracked dolly), written from how the game's scripts use it.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Cinemachine
{
    public interface ICinemachineCamera
    {
        GameObject VirtualCameraGameObject { get; }
    }

    public struct LensSettings
    {
        public float FieldOfView;
    }

    public class CinemachineVirtualCamera : MonoBehaviour, ICinemachineCamera
    {
        // Enabled virtual cameras, in the order they were enabled; the last one is live.
        private static readonly List<CinemachineVirtualCamera> enabledCameras = new List<CinemachineVirtualCamera>();

        public Transform LookAt;
        public LensSettings m_Lens = new LensSettings { FieldOfView = 60f };

        public GameObject VirtualCameraGameObject { get { return gameObject; } }

        public T GetCinemachineComponent<T>()
        {
            return GetComponent<T>();
        }

        private void OnEnable()
        {
            enabledCameras.Remove(this);
            enabledCameras.Add(this);
        }

        private void OnDisable()
        {
            enabledCameras.Remove(this);
        }

        internal static CinemachineVirtualCamera Active
        {
            get
            {
                for (int i = enabledCameras.Count - 1; i >= 0; i--)
                    if (enabledCameras[i] != null) return enabledCameras[i];
                return null;
            }
        }

        internal static void ResetForHost()
        {
            enabledCameras.Clear();
        }
    }

    public class CinemachineBrain : MonoBehaviour
    {
        public ICinemachineCamera ActiveVirtualCamera { get { return CinemachineVirtualCamera.Active; } }

        private void LateUpdate()
        {
            // Jumps straight to the live camera with no blend. The live camera is simply the last
            // one enabled, unlike Cinemachine, which picks by priority and blends between cameras.
            CinemachineVirtualCamera vcam = CinemachineVirtualCamera.Active;
            if (vcam == null) return;

            Vector3 position = vcam.transform.position;
            transform.position = position;
            if (vcam.LookAt != null)
            {
                Vector3 direction = vcam.LookAt.position - position;
                if (direction.magnitude > 0f) transform.rotation = Quaternion.LookRotation(direction);
            }
            else
            {
                transform.rotation = vcam.transform.rotation;
            }

            Camera cam = GetComponent<Camera>();
            if (cam != null) cam.fieldOfView = vcam.m_Lens.FieldOfView;
        }
    }

    public abstract class CinemachinePathBase : MonoBehaviour
    {
        public abstract float MaxPos { get; }
        public abstract Vector3 EvaluatePosition(float pos);
    }

    public class CinemachineSmoothPath : CinemachinePathBase
    {
        // Waypoints local to this transform; positions between them are linear.
        public Vector3[] m_Waypoints = new Vector3[0];

        public override float MaxPos
        {
            get { return m_Waypoints == null || m_Waypoints.Length == 0 ? 0f : m_Waypoints.Length - 1; }
        }

        public override Vector3 EvaluatePosition(float pos)
        {
            if (m_Waypoints == null || m_Waypoints.Length == 0) return transform.position;
            float p = Math.Max(0f, Math.Min(pos, MaxPos));
            int i = (int)Math.Floor(p);
            if (i >= m_Waypoints.Length - 1) return transform.TransformPoint(m_Waypoints[m_Waypoints.Length - 1]);
            Vector3 local = Vector3.Lerp(m_Waypoints[i], m_Waypoints[i + 1], p - i);
            return transform.TransformPoint(local);
        }
    }

    public class CinemachineTrackedDolly : MonoBehaviour
    {
        public CinemachinePathBase m_Path;
        public float m_PathPosition;

        // Update, not LateUpdate, so the virtual camera is placed before the brain reads it.
        private void Update()
        {
            if (m_Path != null) transform.position = m_Path.EvaluatePosition(m_PathPosition);
        }
    }
}
