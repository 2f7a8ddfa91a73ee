// Stand-in for Unity's UI, UnityEvent, EventSystem and SceneManager: values are held, nothing is drawn;
// a button's click and persistent listeners work as the inspector wires them.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.EventSystems;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    /// <summary>A listener set in the inspector: a target object and the name of a method without arguments.</summary>
    [Serializable]
    public class PersistentCall
    {
        public Object target;
        public string methodName;
    }

    [Serializable]
    public class UnityEvent
    {
        [SerializeField] List<PersistentCall> m_PersistentCalls = new List<PersistentCall>();
        [NonSerialized] List<UnityAction> runtime = new List<UnityAction>();

        public void AddListener(UnityAction call) { Runtime.Add(call); }
        public void RemoveListener(UnityAction call) { Runtime.Remove(call); }
        public void RemoveAllListeners() { Runtime.Clear(); }
        List<UnityAction> Runtime { get { return runtime ?? (runtime = new List<UnityAction>()); } }

        /// <summary>Host API (the inspector's part): wires a persistent listener.</summary>
        public void AddPersistentListener(Object target, string methodName)
        {
            m_PersistentCalls.Add(new PersistentCall { target = target, methodName = methodName });
        }

        /// <summary>Persistent listeners first, then runtime ones.</summary>
        public void Invoke()
        {
            foreach (PersistentCall call in m_PersistentCalls.ToArray())
                if (call.target != null)
                    call.target.GetType().GetMethod(call.methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null).Invoke(call.target, null);
            foreach (UnityAction action in Runtime.ToArray())
                action();
        }
    }
}

namespace UnityEngine.UI
{
    public class Graphic : MonoBehaviour
    {
        public Color color = Color.white;
        public Canvas canvas
        {
            get
            {
                for (Transform t = transform; t != null; t = t.parent)
                    if (t.GetComponent<Canvas>() is Canvas c)
                        return c;
                return null;
            }
        }
    }

    public class Image : Graphic
    {
        public Sprite sprite, overrideSprite;
        /// <summary>
        /// This is a plain field with no clamping; Unity's fillAmount setter clamps the value to
        /// the range 0 to 1.
        /// </summary>
        public float fillAmount = 1;
    }

    public class Text : Graphic
    {
        /// <summary>
        /// A plain field can hold null here; Unity's Text setter stores an empty string when given
        /// null.
        /// </summary>
        public string text = "";
    }

    [Serializable]
    public struct ColorBlock
    {
        public Color normalColor, disabledColor;
        public static ColorBlock defaultColorBlock { get { return new ColorBlock { normalColor = Color.white, disabledColor = new Color(0.78f, 0.78f, 0.78f, 0.5f) }; } }
    }

    public class Selectable : MonoBehaviour
    {
        public bool interactable = true;
        public ColorBlock colors = ColorBlock.defaultColorBlock;

        /// <summary>Interactable, and no CanvasGroup above it forbids interaction.</summary>
        public bool IsInteractable()
        {
            for (Transform t = transform; t != null; t = t.parent)
            {
                CanvasGroup g = t.GetComponent<CanvasGroup>();
                if (g != null && g.enabled && !g.interactable)
                    return false;
            }
            return interactable;
        }
    }

    public class Button : Selectable
    {
        [Serializable] public class ButtonClickedEvent : Events.UnityEvent { }

        public ButtonClickedEvent onClick = new ButtonClickedEvent();

        /// <summary>Host API: a click counts only while the button is active and interactable.</summary>
        public bool Press()
        {
            if (!isActiveAndEnabled || !IsInteractable())
                return false;
            onClick.Invoke();
            return true;
        }
    }

    public class ScrollRect : MonoBehaviour
    {
        public Vector2 normalizedPosition;
    }

    public class GridLayoutGroup : MonoBehaviour
    {
        public Vector2 cellSize = new Vector2(100, 100);
        public Vector2 spacing;
        public int constraintCount = 1;
    }
}

namespace UnityEngine.EventSystems
{
    public interface IEventSystemHandler { }
    public interface ISelectHandler : IEventSystemHandler { void OnSelect(BaseEventData eventData); }
    public interface IDeselectHandler : IEventSystemHandler { void OnDeselect(BaseEventData eventData); }
    public class BaseEventData { }

    public class EventSystem : MonoBehaviour
    {
        public static EventSystem current;
        public GameObject currentSelectedGameObject;

        void OnEnable() { current = this; }

        /// <summary>Sends OnDeselect to the old selection and OnSelect to the new one.</summary>
        public void SetSelectedGameObject(GameObject selected)
        {
            if (selected == currentSelectedGameObject)
                return;
            GameObject old = currentSelectedGameObject;
            currentSelectedGameObject = selected;
            if (old != null)
                foreach (Component c in old.components.ToArray())
                    (c as IDeselectHandler)?.OnDeselect(new BaseEventData());
            if (selected != null)
                foreach (Component c in selected.components.ToArray())
                    (c as ISelectHandler)?.OnSelect(new BaseEventData());
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public struct Scene
    {
        internal string m_Name;
        public string name { get { return m_Name; } }

        public GameObject[] GetRootGameObjects()
        {
            List<GameObject> roots = new List<GameObject>();
            foreach (GameObject go in Host.Objects())
                if (go.transform.parent == null && go.m_Scene.m_Name == m_Name)
                    roots.Add(go);
            return roots.ToArray();
        }
    }

    public static class SceneManager
    {
        internal static Scene active;

        public static Scene GetActiveScene() { return active; }
        public static Scene GetSceneByName(string name) { return new Scene { m_Name = Host.loadedScenes.Contains(name) ? name : null }; }

        /// <summary>Takes effect on the next frame, as in Unity.</summary>
        public static void LoadScene(string name, LoadSceneMode mode = LoadSceneMode.Single)
        {
            Host.NextFrame(() => Host.LoadScene(name, mode));
        }

        /// <summary>Completes on the next frame.</summary>
        public static AsyncOperation LoadSceneAsync(string name, LoadSceneMode mode = LoadSceneMode.Single)
        {
            AsyncOperation op = new AsyncOperation();
            Host.NextFrame(() => { Host.LoadScene(name, mode); op.Complete(); });
            return op;
        }

        public static AsyncOperation UnloadSceneAsync(string name)
        {
            AsyncOperation op = new AsyncOperation();
            Host.NextFrame(() => { Host.UnloadScene(name); op.Complete(); });
            return op;
        }
    }
}

namespace UnityEngine
{
    public class CanvasGroup : Behaviour
    {
        public float alpha = 1;
        public bool interactable = true;
    }

    public class AsyncOperation
    {
        /// <summary>
        /// A handler added after Complete has run is never called here; Unity calls such a handler
        /// at once.
        /// </summary>
        public event Action<AsyncOperation> completed;
        internal void Complete() { completed?.Invoke(this); }
    }
}
