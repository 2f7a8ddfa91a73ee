// Stand-in for Unity's built-in components and services: camera, physics, input, time, screen,
// application, log, rendering, particles, animation and audio (these draw and play nothing).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Time
    {
        /// <summary>
        /// Scaled and unscaled times always match here because this Time has no timeScale; in
        /// Unity, timeScale slows or stops deltaTime and Time.time.
        /// </summary>
        public static float time, deltaTime, unscaledDeltaTime, realtimeSinceStartup;
        public static float fixedDeltaTime = 0.02f;
    }

    public static class Screen
    {
        /// <summary>
        /// These are writable fixed defaults in this stub; in Unity, Screen.width and Screen.height
        /// are read-only and follow the device's screen or window.
        /// </summary>
        public static int width = 1080, height = 1920;
        /// <summary>Host API (the device's part): a notched screen's safe area, in pixels; null is the whole screen.</summary>
        public static Rect? notchedSafeArea;
        public static Rect safeArea { get { return notchedSafeArea ?? new Rect(0, 0, width, height); } }
    }

    public enum KeyCode { None = 0, Backspace = 8, Return = 13, Escape = 27, Space = 32 }

    public static class Input
    {
        public static Vector3 mousePosition;
        internal static bool mouseHeld, mouseDown;
        internal static readonly HashSet<KeyCode> keysUp = new HashSet<KeyCode>();
        /// <summary>
        /// Only the left button (0) can ever be down in this stub; Unity also reports the right and
        /// middle buttons.
        /// </summary>
        public static bool GetMouseButtonDown(int button) { return button == 0 && mouseDown; }
        public static bool GetKeyUp(KeyCode key) { return keysUp.Contains(key); }
    }

    public static class Application
    {
        public static int targetFrameRate;
        public static void Quit() { Host.Quit(); }
        /// <summary>
        /// Only prints the address, where Unity opens it in the browser or the app that handles it.
        /// </summary>
        public static void OpenURL(string url) { Console.WriteLine("[OpenURL] " + url); }
    }

    public static class Debug
    {
        /// <summary>
        /// Log and LogWarning print only when Host.Verbose is set, whereas Unity always records
        /// them.
        /// </summary>
        public static void Log(object message) { if (Host.Verbose) Console.Error.WriteLine(message); }
        public static void LogWarning(object message) { if (Host.Verbose) Console.Error.WriteLine("Warning: " + message); }
        public static void LogError(object message) { Console.Error.WriteLine("Error: " + message); }
    }

    public class Camera : Behaviour
    {
        public float fieldOfView = 60;
        public Rect rect = new Rect(0, 0, 1, 1);

        /// <summary>The active camera tagged MainCamera.</summary>
        public static Camera main
        {
            get
            {
                foreach (GameObject go in Host.Objects())
                    if (go.tag == "MainCamera" && go.activeInHierarchy && go.GetComponent<Camera>() is Camera c && c.enabled)
                        return c;
                return null;
            }
        }

        public Rect pixelRect { get { return new Rect(rect.x * Screen.width, rect.y * Screen.height, rect.width * Screen.width, rect.height * Screen.height); } }
        public float aspect { get { Rect r = pixelRect; return r.width / r.height; } }
        float TanHalf { get { return (float)Math.Tan(fieldOfView * Mathf.Deg2Rad / 2); } }

        public Vector3 WorldToViewportPoint(Vector3 p)
        {
            Vector3 local = Quaternion.Inverse(transform.rotation) * (p - transform.position);
            float h = local.z * TanHalf;
            return new Vector3((local.x / (h * aspect) + 1) / 2, (local.y / h + 1) / 2, local.z);
        }

        public Vector3 ViewportToWorldPoint(Vector3 v)
        {
            float h = v.z * TanHalf;
            Vector3 local = new Vector3((v.x * 2 - 1) * h * aspect, (v.y * 2 - 1) * h, v.z);
            return transform.position + transform.rotation * local;
        }

        public Vector3 WorldToScreenPoint(Vector3 p)
        {
            Vector3 v = WorldToViewportPoint(p);
            Rect r = pixelRect;
            return new Vector3(r.x + v.x * r.width, r.y + v.y * r.height, v.z);
        }

        public Vector3 ScreenToViewportPoint(Vector3 s)
        {
            Rect r = pixelRect;
            return new Vector3((s.x - r.x) / r.width, (s.y - r.y) / r.height, s.z);
        }

        public Vector3 ScreenToWorldPoint(Vector3 s) { return ViewportToWorldPoint(ScreenToViewportPoint(s)); }

        public Ray ScreenPointToRay(Vector3 s)
        {
            Vector3 v = ScreenToViewportPoint(s);
            v.z = 1;
            return new Ray(transform.position, ViewportToWorldPoint(v) - transform.position);
        }
    }

    public class Collider : Component
    {
        public bool enabled = true;
        /// <summary>
        /// The base shape never reports a hit, so only BoxCollider can be hit in this stub; in
        /// Unity, Physics.Raycast hits every collider shape.
        /// </summary>
        internal virtual bool Raycast(Ray ray, out float distance) { distance = 0; return false; }
    }

    /// <summary>A box in the object's local space.</summary>
    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;

        public Vector3 WorldCenter { get { return transform.TransformPoint(center); } }

        internal override bool Raycast(Ray ray, out float distance)
        {
            Vector3 o = transform.InverseTransformPoint(ray.origin) - center;
            Vector3 d = transform.InverseTransformPoint(ray.origin + ray.direction) - center - o;
            float near = float.NegativeInfinity, far = float.PositiveInfinity;
            float[] os = { o.x, o.y, o.z }, ds = { d.x, d.y, d.z }, hs = { size.x / 2, size.y / 2, size.z / 2 };
            distance = 0;
            for (int i = 0; i < 3; i++)
            {
                if (Math.Abs(ds[i]) < 1e-9f)
                {
                    if (Math.Abs(os[i]) > hs[i])
                        return false;
                    continue;
                }
                float t1 = (-hs[i] - os[i]) / ds[i], t2 = (hs[i] - os[i]) / ds[i];
                near = Math.Max(near, Math.Min(t1, t2));
                far = Math.Min(far, Math.Max(t1, t2));
            }
            if (near > far || far < 0)
                return false;
            distance = Math.Max(near, 0);
            return true;
        }
    }

    public static class Physics
    {
        /// <summary>
        /// The default mask of -1 takes in layer 2 as well, whereas Unity's default mask leaves out
        /// the Ignore Raycast layer.
        /// </summary>
        public static bool Raycast(Ray ray, out RaycastHit hit, float maxDistance = float.PositiveInfinity, int layerMask = -1)
        {
            hit = default(RaycastHit);
            bool found = false;
            foreach (GameObject go in Host.Objects())
            {
                if (!go.activeInHierarchy || ((1 << go.layer) & layerMask) == 0)
                    continue;
                foreach (Component c in go.components)
                {
                    if (c is Collider col && col.enabled && col.Raycast(ray, out float d) && d <= maxDistance && (!found || d < hit.distance))
                    {
                        found = true;
                        hit = new RaycastHit { point = ray.GetPoint(d), distance = d, collider = col };
                    }
                }
            }
            return found;
        }
    }

    public class Sprite : Object { }
    public class Canvas : Behaviour { }
    public class GridLayout : Behaviour { }

    public class Renderer : Component
    {
        public bool enabled = true;
    }

    public class MeshRenderer : Renderer { }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;
    }

    public class ParticleSystem : Component
    {
        public bool isPlaying;
        public void Play() { isPlaying = true; }
        public void Stop() { isPlaying = false; }
    }

    public class Animator : Behaviour
    {
        readonly Dictionary<string, object> parameters = new Dictionary<string, object>();
        public void SetBool(string name, bool value) { parameters[name] = value; }
        public bool GetBool(string name) { return parameters.TryGetValue(name, out object v) && (bool)v; }
        /// <summary>
        /// A trigger stays true until something sets it again, since no transition consumes it as
        /// Unity's Animator does.
        /// </summary>
        public void SetTrigger(string name) { parameters[name] = true; }
    }

    public static class Gizmos
    {
        public static Color color;
        public static void DrawSphere(Vector3 center, float radius) { }
    }

    public class AudioClip : Object { }

    public static class AudioListener
    {
        public static bool pause;
    }

    /// <summary>Play prints the clip it plays, unless all audio is paused.</summary>
    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool loop;
        public float volume = 1, pitch = 1;
        public Audio.AudioMixerGroup outputAudioMixerGroup;

        public void Play()
        {
            if (!AudioListener.pause && clip != null)
                Console.WriteLine("[Audio] " + clip.name);
        }
    }
}

namespace UnityEngine.Audio
{
    public class AudioMixerGroup : Object { }
}
