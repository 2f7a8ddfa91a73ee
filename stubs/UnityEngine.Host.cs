// Stand-in for the Unity player loop. Not Unity's API: the host side that the console player and the
// tests drive (scenes, frames, mouse, keys, focus, prefs file, ending everything).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Host
    {
        /// <summary>One frame is one fixed step, so each frame runs FixedUpdate once.</summary>
        public const float FrameTime = 0.02f;
        const string KeptScene = "DontDestroyOnLoad";

        public static bool Verbose;
        public static readonly List<Exception> Errors = new List<Exception>();
        internal static bool quitRequested;
        public static bool QuitRequested { get { return quitRequested; } }

        static readonly List<GameObject> objects = new List<GameObject>();
        static readonly List<Behaviour> behaviours = new List<Behaviour>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static List<KeyValuePair<Action, float>> nextFrame = new List<KeyValuePair<Action, float>>();
        static readonly List<KeyValuePair<Object, float>> toDestroy = new List<KeyValuePair<Object, float>>();
        static readonly Dictionary<string, Action> sceneBuilders = new Dictionary<string, Action>();
        internal static readonly HashSet<string> loadedScenes = new HashSet<string>();
        static readonly Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();
        static string buildingScene;
        static int cloning;
        static bool pendingDown, pendingUp;
        static GameObject mouseTarget;

        internal static IEnumerable<GameObject> Objects() { return objects; }

        /// <summary>Root objects of all loaded scenes, in the order they were made.</summary>
        public static GameObject[] Roots() { return objects.FindAll(go => go.transform.parent == null).ToArray(); }

        public static void RegisterScene(string name, Action build) { sceneBuilders[name] = build; }

        /// <summary>Opens the prefs file (created on the first save).</summary>
        public static void SetPrefsFile(string path) { PlayerPrefs.Open(path); }

        /// <summary>Loads the first scene at once, as the player does at launch.</summary>
        public static void Start(string scene) { LoadScene(scene, LoadSceneMode.Single); }

        /// <summary>Runs the action at the start of a later frame: the next one, or the first after the delay.</summary>
        public static void NextFrame(Action action, float delay = 0) { nextFrame.Add(new KeyValuePair<Action, float>(action, Time.time + delay)); }

        public static void Run(float seconds)
        {
            for (int i = (int)Math.Round(seconds / FrameTime); i > 0 && !quitRequested; i--)
                Step();
        }

        public static void MouseDown(Vector2 screenPoint) { Input.mousePosition = screenPoint; pendingDown = true; Step(); }
        public static void MouseMove(Vector2 screenPoint) { Input.mousePosition = screenPoint; Step(); }
        public static void MouseUp() { pendingUp = true; Step(); }

        public static void PressKey(KeyCode key)
        {
            Input.keysUp.Add(key);
            Step();
        }

        public static void Focus(bool focus) { Broadcast("OnApplicationFocus", focus); }
        public static void Pause(bool pause) { Broadcast("OnApplicationPause", pause); }

        public static void Quit()
        {
            // No object is destroyed on quit in this stub, so OnDisable and OnDestroy do not
            // follow OnApplicationQuit as they do when a Unity player quits.
            Broadcast("OnApplicationQuit");
            PlayerPrefs.Save();
            quitRequested = true;
        }

        /// <summary>Ends everything silently, so the next run starts clean.</summary>
        public static void End()
        {
            foreach (GameObject go in objects)
            {
                go.destroyed = true;
                foreach (Component c in go.components)
                    c.destroyed = true;
            }
            objects.Clear();
            behaviours.Clear();
            coroutines.Clear();
            nextFrame.Clear();
            toDestroy.Clear();
            loadedScenes.Clear();
            SceneManager.active = default(Scene);
            DG.Tweening.DOTween.KillAll();
            Cinemachine.CinemachineVirtualCamera.ResetForHost();
            AdinCube.ResetForHost();
            Facebook.Unity.FB.ResetForHost();
            Purchasing.StoreStandIn.ResetForHost();
            EventSystem.current = null;
            AudioListener.pause = false;
            Time.time = Time.deltaTime = Time.unscaledDeltaTime = Time.realtimeSinceStartup = 0;
            Input.mouseHeld = Input.mouseDown = pendingDown = pendingUp = false;
            Input.keysUp.Clear();
            mouseTarget = null;
            Random.rng = new System.Random(1);
            PlayerPrefs.Open(null);
            Errors.Clear();
            quitRequested = false;
        }

        /// <summary>One frame: scene loads and queued answers, Start, FixedUpdate, mouse, Update, coroutines, tweens, LateUpdate, destroys.</summary>
        public static void Step()
        {
            Time.deltaTime = Time.unscaledDeltaTime = FrameTime;
            Time.time += FrameTime;
            Time.realtimeSinceStartup = Time.time;
            List<KeyValuePair<Action, float>> due = nextFrame.FindAll(pair => pair.Value < Time.time);
            nextFrame.RemoveAll(due.Contains);
            foreach (KeyValuePair<Action, float> pair in due)
                Guard(pair.Key);
            StartPending();
            Time.deltaTime = Time.fixedDeltaTime;
            Broadcast("FixedUpdate");
            Time.deltaTime = FrameTime;
            SendMouse();
            Broadcast("Update");
            RunCoroutines();
            Guard(() => DG.Tweening.DOTween.ManualUpdate(FrameTime, FrameTime));
            Broadcast("LateUpdate");
            foreach (KeyValuePair<Object, float> pair in toDestroy.ToArray())
            {
                if (pair.Value <= Time.time)
                {
                    toDestroy.Remove(pair);
                    DestroyNow(pair.Key);
                }
            }
            Input.mouseDown = false;
            Input.keysUp.Clear();
        }

        static void StartPending()
        {
            bool any = true;
            while (any)
            {
                any = false;
                foreach (Behaviour b in behaviours.ToArray())
                {
                    if (!b.started && b.awoken && b.isActiveAndEnabled)
                    {
                        b.started = any = true;
                        Call(b, "Start");
                    }
                }
            }
        }

        static void Broadcast(string message, params object[] args)
        {
            foreach (Behaviour b in behaviours.ToArray())
                if (b.started && b.isActiveAndEnabled)
                    Call(b, message, args);
        }

        /// <summary>
        /// Only OnMouseDown, OnMouseDrag and OnMouseUp are sent here; Unity also sends
        /// OnMouseEnter, OnMouseOver, OnMouseExit and OnMouseUpAsButton.
        /// </summary>
        static void SendMouse()
        {
            if (pendingDown)
            {
                pendingDown = false;
                Input.mouseDown = Input.mouseHeld = true;
                Camera cam = Camera.main;
                mouseTarget = cam != null && Physics.Raycast(cam.ScreenPointToRay(Input.mousePosition), out RaycastHit hit, float.PositiveInfinity, ~(1 << 2)) ? hit.collider.gameObject : null;
                SendTo(mouseTarget, "OnMouseDown");
            }
            else if (Input.mouseHeld)
                SendTo(mouseTarget, "OnMouseDrag");
            if (pendingUp)
            {
                pendingUp = false;
                Input.mouseHeld = false;
                SendTo(mouseTarget, "OnMouseUp");
                mouseTarget = null;
            }
        }

        static void SendTo(GameObject go, string message)
        {
            if (go == null || !go.activeInHierarchy)
                return;
            foreach (Component c in go.components.ToArray())
                if (c is MonoBehaviour b && b.isActiveAndEnabled)
                    Call(b, message);
        }

        /// <summary>Calls a message by name on the runtime type, most derived declaration first, any visibility.</summary>
        static void Call(Behaviour b, string message, params object[] args)
        {
            if (b.destroyed)
                return;
            Type type = b.GetType();
            if (!messages.TryGetValue((type, message), out MethodInfo method))
            {
                for (Type t = type; method == null && t != typeof(Behaviour); t = t.BaseType)
                    foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        if (m.Name == message && m.GetParameters().Length == args.Length)
                            method = m;
                messages[(type, message)] = method;
            }
            if (method != null)
                Guard(() => method.Invoke(b, args));
        }

        /// <summary>An exception is logged and the frame goes on, as in Unity.</summary>
        static void Guard(Action action)
        {
            try
            {
                action();
            }
            catch (Exception e)
            {
                Exception inner = e is TargetInvocationException && e.InnerException != null ? e.InnerException : e;
                Errors.Add(inner);
                Debug.LogError(inner.GetType().Name + ": " + inner.Message + " " + inner.StackTrace?.Split('\n')[0].Trim());
            }
        }

        internal static void Register(GameObject go)
        {
            go.m_Scene = new Scene { m_Name = buildingScene ?? SceneManager.GetActiveScene().name };
            objects.Add(go);
        }

        internal static Component AddComponent(GameObject go, Type type)
        {
            foreach (RequireComponent required in type.GetCustomAttributes(typeof(RequireComponent), true))
                if (go.GetComponent(required.type) == null)
                    AddComponent(go, required.type);
            Component c = (Component)Activator.CreateInstance(type, true);
            c.m_GameObject = go;
            foreach (FieldInfo f in JsonUtility.SerializedFields(type))
            {
                Type ft = f.FieldType;
                if (f.GetValue(c) != null || typeof(Object).IsAssignableFrom(ft))
                    continue;
                if (ft == typeof(string))
                    f.SetValue(c, "");
                else if (ft.IsArray)
                    f.SetValue(c, Array.CreateInstance(ft.GetElementType(), 0));
                else if (JsonUtility.IsList(ft) || (JsonUtility.IsSerializableClass(ft) && !ft.IsValueType))
                    f.SetValue(c, Activator.CreateInstance(ft, true));
            }
            go.components.Add(c);
            if (c is Behaviour b)
            {
                behaviours.Add(b);
                if (go.wasActive && buildingScene == null && cloning == 0)
                    Activate(b);
            }
            return c;
        }

        static void Activate(Behaviour b)
        {
            if (!b.awoken)
            {
                b.awoken = true;
                Call(b, "Awake");
            }
            if (b.enabled && !b.enabledCalled && !b.destroyed && b.gameObject.activeInHierarchy)
            {
                b.enabledCalled = true;
                Call(b, "OnEnable");
            }
        }

        static void Deactivate(Behaviour b)
        {
            if (!b.enabledCalled)
                return;
            b.enabledCalled = false;
            // Coroutines stop here even when only the behaviour is disabled; in Unity they keep
            // running until the GameObject is deactivated or the behaviour is destroyed.
            StopCoroutines(b);
            Call(b, "OnDisable");
        }

        /// <summary>Sends Awake/OnEnable or OnDisable where a change made an object active or inactive.</summary>
        internal static void RefreshActive(GameObject go)
        {
            if (buildingScene != null || cloning > 0 || go.destroyed)
                return;
            bool now = go.activeInHierarchy;
            if (now != go.wasActive)
            {
                go.wasActive = now;
                foreach (Component c in go.components.ToArray())
                    if (c is Behaviour b && !b.destroyed)
                    {
                        if (now)
                            Activate(b);
                        else
                            Deactivate(b);
                    }
            }
            foreach (Transform child in go.transform)
                RefreshActive(child.gameObject);
        }

        internal static void RefreshEnabled(Behaviour b)
        {
            if (!b.gameObject.wasActive)
                return;
            if (b.enabled)
                Activate(b);
            else
                Deactivate(b);
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
                return null;
            }
            Coroutine co = new Coroutine { owner = owner };
            co.stack.Push(routine);
            if (Advance(co))
                coroutines.Add(co);
            return co;
        }

        internal static void StopCoroutines(Behaviour owner) { coroutines.RemoveAll(co => co.owner == (object)owner); }

        /// <summary>Runs a coroutine to its next wait; false once it has ended.</summary>
        static bool Advance(Coroutine co)
        {
            while (co.stack.Count > 0)
            {
                IEnumerator top = co.stack.Peek();
                bool more = false;
                Guard(() => more = top.MoveNext());
                if (!more)
                {
                    co.stack.Pop();
                    continue;
                }
                if (top.Current is IEnumerator nested)
                {
                    co.stack.Push(nested);
                    continue;
                }
                // Any yielded value other than a nested IEnumerator or WaitForSeconds resumes on
                // the next frame in this stub, whereas Unity gives some other yield instructions
                // timing of their own.
                co.resumeAt = top.Current is WaitForSeconds wait ? Time.time + wait.seconds - 1e-4f : Time.time + FrameTime / 2;
                return true;
            }
            return false;
        }

        static void RunCoroutines()
        {
            foreach (Coroutine co in coroutines.ToArray())
            {
                if (!coroutines.Contains(co))
                    continue;
                if (co.owner.destroyed || !co.owner.gameObject.activeInHierarchy)
                    coroutines.Remove(co);
                else if (Time.time >= co.resumeAt && !Advance(co))
                    coroutines.Remove(co);
            }
        }

        internal static GameObject GameObjectOf(Object o) { return o is Component c ? c.gameObject : (GameObject)o; }

        internal static void DestroyLater(Object obj, float t)
        {
            if (obj != null)
                toDestroy.Add(new KeyValuePair<Object, float>(obj, Time.time + t));
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj == null)
                return;
            if (obj is GameObject go)
            {
                foreach (Component c in go.components.ToArray())
                    if (c is Behaviour b && go.wasActive)
                        Deactivate(b);
                foreach (Transform child in go.transform)
                    DestroyNow(child.gameObject);
                foreach (Component c in go.components.ToArray())
                    DestroyNow(c);
                go.transform.m_Parent?.children.Remove(go.transform);
                if (mouseTarget == go)
                    mouseTarget = null;
                go.destroyed = true;
                objects.Remove(go);
                return;
            }
            Component comp = (Component)obj;
            if (comp is Behaviour behaviour)
            {
                Deactivate(behaviour);
                if (behaviour.awoken)
                    Call(behaviour, "OnDestroy");
                behaviours.Remove(behaviour);
            }
            comp.destroyed = true;
            if (!(comp is Transform))
                comp.gameObject.components.Remove(comp);
        }

        internal static void KeepOnLoad(Object obj)
        {
            GameObjectOf(obj).transform.root.gameObject.m_Scene = new Scene { m_Name = KeptScene };
        }

        internal static void LoadScene(string name, LoadSceneMode mode)
        {
            if (mode == LoadSceneMode.Single)
            {
                foreach (GameObject go in objects.ToArray())
                    if (go.transform.parent == null && go.scene.name != KeptScene)
                        DestroyNow(go);
                loadedScenes.Clear();
            }
            loadedScenes.Add(name);
            if (mode == LoadSceneMode.Single || SceneManager.active.name == null)
                SceneManager.active = new Scene { m_Name = name };
            int first = objects.Count;
            buildingScene = name;
            try
            {
                // A name never passed to RegisterScene throws KeyNotFoundException here, where
                // Unity logs an error and loads nothing. In Single mode, the old roots are already
                // destroyed by then and the name is already in loadedScenes.
                sceneBuilders[name]();
            }
            finally
            {
                buildingScene = null;
            }
            foreach (GameObject go in objects.GetRange(first, objects.Count - first))
                if (go.transform.parent == null)
                    RefreshActive(go);
        }

        internal static void UnloadScene(string name)
        {
            foreach (GameObject go in new Scene { m_Name = name }.GetRootGameObjects())
                DestroyNow(go);
            loadedScenes.Remove(name);
        }

        /// <summary>Copies a hierarchy as Unity does: serialized fields copied, references inside it pointed at the copies.</summary>
        internal static Object Clone(Object original, Transform parent, bool worldPositionStays, Vector3 position, Quaternion rotation)
        {
            Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            GameObject copy;
            cloning++;
            try
            {
                copy = CloneObject(GameObjectOf(original), map);
                copy.name += "(Clone)";
                foreach (KeyValuePair<object, object> pair in map)
                    if (pair.Key is Component)
                        CopyFields(pair.Key, pair.Value, map);
                copy.transform.SetParent(parent, false);
                if (worldPositionStays)
                {
                    copy.transform.position = position;
                    copy.transform.rotation = rotation;
                }
            }
            finally
            {
                cloning--;
            }
            RefreshActive(copy);
            return (Object)map[original];
        }

        static GameObject CloneObject(GameObject source, Dictionary<object, object> map)
        {
            GameObject copy = new GameObject(source.name, source.transform.GetType()) { layer = source.layer, tag = source.tag };
            copy.m_Active = source.m_Active;
            map[source] = copy;
            map[source.transform] = copy.transform;
            foreach (Component c in source.components)
                if (!(c is Transform) && !c.destroyed)
                    map[c] = AddComponent(copy, c.GetType());
            foreach (Transform child in source.transform)
            {
                GameObject childCopy = CloneObject(child.gameObject, map);
                childCopy.transform.m_Parent = copy.transform;
                copy.transform.children.Add(childCopy.transform);
            }
            return copy;
        }

        static readonly object Skip = new object();

        static void CopyFields(object source, object target, Dictionary<object, object> map)
        {
            foreach (FieldInfo f in JsonUtility.SerializedFields(source.GetType()))
            {
                object value = CopyValue(f.GetValue(source), f.FieldType, map);
                if (value != Skip)
                    f.SetValue(target, value);
            }
        }

        static object CopyValue(object value, Type type, Dictionary<object, object> map)
        {
            if (value == null)
                return null;
            if (value is Object o)
                return map.TryGetValue(o, out object mapped) ? mapped : o;
            Type vt = value.GetType();
            if (vt.IsValueType || vt == typeof(string))
                return value;
            if (vt.IsArray || JsonUtility.IsList(vt))
            {
                IList source = (IList)value;
                Type element = JsonUtility.ElementType(vt);
                IList list = vt.IsArray ? Array.CreateInstance(element, source.Count) : (IList)Activator.CreateInstance(vt);
                for (int i = 0; i < source.Count; i++)
                {
                    object item = CopyValue(source[i], element, map);
                    if (vt.IsArray)
                        list[i] = item == Skip ? null : item;
                    else
                        list.Add(item == Skip ? null : item);
                }
                return list;
            }
            if (!JsonUtility.IsSerializableClass(vt))
                return Skip;
            object copy = Activator.CreateInstance(vt, true);
            CopyFields(value, copy, map);
            return copy;
        }
    }
}
