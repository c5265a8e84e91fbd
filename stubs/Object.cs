// Stand-in for Unity: objects, game objects, components, transforms and the lifecycle messages.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        internal static readonly List<Object> live = new List<Object>();
        internal bool destroyed;
        public string name { get; set; }

        public Object() { live.Add(this); }

        static bool IsNull(Object o) => ReferenceEquals(o, null) || o.destroyed;
        public static bool operator ==(Object a, Object b) => IsNull(a) ? IsNull(b) : !IsNull(b) && ReferenceEquals(a, b);
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => !IsNull(o);
        public override bool Equals(object o) => o is Object u ? this == u : o == null && IsNull(this);
        public override int GetHashCode() => base.GetHashCode();

        /// <summary>
        /// Only game objects are queued here, so destroying a component or any other object does
        /// nothing in this stub, unlike Unity, which removes it at the end of the frame.
        /// </summary>
        public static void Destroy(Object obj) { if (obj is GameObject go) Engine.toDestroy.Add(go); }

        public static T FindObjectOfType<T>() where T : Object => (T)FindObjectOfType(typeof(T));
        public static Object FindObjectOfType(Type type) =>
            live.FirstOrDefault(o => type.IsInstanceOfType(o) && !o.destroyed && o is Component c && c.gameObject.activeInHierarchy);

        /// <summary>
        /// The original must be a GameObject in this stub; passing a component leaves source null
        /// and throws, unlike Unity, which clones the component's game object and returns the
        /// matching component of the clone.
        /// </summary>
        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object
        {
            var source = original as GameObject;
            var map = new Dictionary<object, object>();
            var clone = Clone(source, map);
            foreach (var pair in map.ToList()) if (pair.Key is Component from) CopyFields(from, pair.Value, map);
            clone.name = source.name + "(Clone)";
            clone.transform.SetParent(parent, false);
            if (worldPositionStays) (clone.transform.position, clone.transform.rotation) = (source.transform.position, source.transform.rotation);
            if (clone.activeInHierarchy) clone.Activate();
            return (T)(object)clone;
        }
        public static T Instantiate<T>(T original, Transform parent) where T : Object => Instantiate(original, parent, false);

        static GameObject Clone(GameObject source, Dictionary<object, object> map)
        {
            var go = new GameObject(source.name, source.transform is RectTransform ? new[] { typeof(RectTransform) } : new Type[0]);
            go.activeSelf = source.activeSelf; go.layer = source.layer; go.tag = source.tag;
            map[source] = go; map[source.transform] = go.transform;
            go.transform.localPosition = source.transform.localPosition;
            go.transform.localRotation = source.transform.localRotation;
            if (source.transform is RectTransform r) { var rc = (RectTransform)go.transform; rc.sizeDelta = r.sizeDelta; rc.anchoredPosition = r.anchoredPosition; }
            foreach (var c in source.components.Skip(1))
                map[c] = go.Attach((Component)Activator.CreateInstance(c.GetType(), true));
            foreach (var child in source.transform.children)
                Clone(child.gameObject, map).transform.SetParent(go.transform, false);
            return go;
        }

        /// <summary>
        /// Unlike Unity, a field's type need not be serializable to be taken here: any public or
        /// SerializeField field that is not NonSerialized and not a delegate is copied, including
        /// dictionaries and other types Unity skips.
        /// </summary>
        internal static IEnumerable<FieldInfo> SerializedFields(Type type)
        {
            for (var t = type; t != null && t != typeof(object); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if ((f.IsPublic || f.IsDefined(typeof(SerializeField))) && !f.IsNotSerialized && !typeof(Delegate).IsAssignableFrom(f.FieldType))
                        yield return f;
        }

        static void CopyFields(object from, object to, Dictionary<object, object> map)
        {
            foreach (var f in SerializedFields(from.GetType()))
                if (!typeof(Events.UnityEventBase).IsAssignableFrom(f.FieldType)) f.SetValue(to, CopyValue(f.GetValue(from), map));
        }

        static object CopyValue(object value, Dictionary<object, object> map)
        {
            if (value == null || value is string || value.GetType().IsValueType) return value;
            if (value is Object) return map.TryGetValue(value, out var mapped) ? mapped : value;
            if (value is Array array)
            {
                var copy = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
                for (int i = 0; i < array.Length; i++) copy.SetValue(CopyValue(array.GetValue(i), map), i);
                return copy;
            }
            if (value is IList list)
            {
                var copy = (IList)Activator.CreateInstance(value.GetType());
                foreach (var item in list) copy.Add(CopyValue(item, map));
                return copy;
            }
            var plain = Activator.CreateInstance(value.GetType(), true);
            CopyFields(value, plain, map);
            return plain;
        }
    }

    public class ScriptableObject : Object
    {
        /// <summary>
        /// No Awake or OnEnable is sent to the new instance in this stub, unlike Unity, which calls
        /// both when a ScriptableObject is created.
        /// </summary>
        public static T CreateInstance<T>() where T : ScriptableObject => (T)Activator.CreateInstance(typeof(T), true);
    }

    public class TextAsset : Object
    {
        public string text { get; }
        public TextAsset(string text) { this.text = text; }
    }

    public static class Resources
    {
        public static T[] FindObjectsOfTypeAll<T>() where T : Object => Object.live.OfType<T>().Where(o => !o.destroyed).ToArray();
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        public Transform transform { get; }
        public bool activeSelf { get; internal set; } = true;
        public int layer { get; set; }
        public string tag { get; set; } = "Untagged";

        public GameObject(string name = "New Game Object", params Type[] types)
        {
            this.name = name;
            transform = (Transform)Attach(types.Contains(typeof(RectTransform)) ? new RectTransform() : new Transform());
            foreach (var t in types.Where(t => t != typeof(RectTransform))) AddComponent(t);
        }

        public GameObject gameObject => this;
        public bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        internal Component Attach(Component c) { c.gameObject = this; components.Add(c); return c; }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type type)
        {
            foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
                if (GetComponent(r.m_Type) == null) AddComponent(r.m_Type);
            var c = Attach((Component)Activator.CreateInstance(type, true));
            if (activeInHierarchy) Engine.Awaken(c);
            return c;
        }

        public Component GetComponent(Type type) => components.FirstOrDefault(type.IsInstanceOfType);
        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
        public T[] GetComponents<T>() => components.OfType<T>().ToArray();
        public T GetComponentInChildren<T>() => GetComponentsInChildren<T>(false).FirstOrDefault();
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => Hierarchy(includeInactive).SelectMany(g => g.components.OfType<T>()).ToArray();

        internal IEnumerable<GameObject> Hierarchy(bool includeInactive)
        {
            if (!includeInactive && !activeInHierarchy) yield break;
            yield return this;
            foreach (var child in transform.children.ToList())
                foreach (var g in child.gameObject.Hierarchy(includeInactive)) yield return g;
        }

        public void SetActive(bool value)
        {
            if (activeSelf == value) return;
            if (!value) Deactivate();
            activeSelf = value;
            if (value && activeInHierarchy) Activate();
        }

        internal void Activate() { foreach (var g in Hierarchy(false).ToList()) foreach (var c in g.components.ToList()) Engine.Awaken(c); }
        internal void Deactivate() { foreach (var g in Hierarchy(false).ToList()) Engine.Disable(g); }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public string tag => gameObject.tag;
        public new string name { get => gameObject.name; set => gameObject.name = value; }
        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public Component GetComponent(Type type) => gameObject.GetComponent(type);
        public T GetComponentInChildren<T>() => gameObject.GetComponentInChildren<T>();
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => gameObject.GetComponentsInChildren<T>(includeInactive);
    }

    public class Behaviour : Component
    {
        [SerializeField] bool _enabled = true;
        internal bool awake, started, onEnabled;
        public bool enabled
        {
            get => _enabled;
            set { if (_enabled == value) return; _enabled = value; if (gameObject.activeInHierarchy && awake) { if (value) Engine.Enable(this); else Engine.DisableOne(this); } }
        }
        public bool isActiveAndEnabled => _enabled && gameObject.activeInHierarchy;
    }

    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            var co = new Coroutine { owner = this, routine = routine };
            Engine.coroutines.Add(co);
            // The routine starts here even when the game object is inactive, unlike Unity, which
            // refuses to start a coroutine on an inactive game object and logs an error.
            co.Step();
            return co;
        }
        public void StopCoroutine(IEnumerator routine) { foreach (var c in Engine.coroutines) if (c.routine == routine) c.done = true; }
        public void StopCoroutine(Coroutine routine) { if (routine != null) routine.done = true; }
        public void StopAllCoroutines() { foreach (var c in Engine.coroutines) if (c.owner == this) c.done = true; }
    }

    public sealed class Coroutine
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal float resumeAt;
        internal int resumeFrame;
        internal bool done;

        /// <summary>
        /// Any yielded value other than WaitForSeconds, including a nested Coroutine or
        /// IEnumerator, waits only one frame here, unlike Unity, which waits until a nested
        /// coroutine finishes.
        /// </summary>
        internal void Step()
        {
            try
            {
                if (done || !routine.MoveNext()) { done = true; return; }
                resumeAt = routine.Current is WaitForSeconds w ? Time.time + w.seconds : Time.time;
                resumeFrame = Time.frameCount + 1;
            }
            catch (Exception e) { done = true; Debug.LogException(e); }
        }
    }

    public sealed class WaitForSeconds
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    /// <summary>
    /// This Transform has no scale, so position and rotation never include the parent scaling that
    /// Unity would apply.
    /// </summary>
    public class Transform : Component
    {
        internal readonly List<Transform> children = new List<Transform>();
        public Transform parent { get; private set; }
        public Vector3 localPosition { get; set; }
        public Quaternion localRotation { get; set; } = Quaternion.identity;

        public void SetParent(Transform p, bool worldPositionStays = true)
        {
            var pos = position; var rot = rotation;
            parent?.children.Remove(this);
            parent = p;
            p?.children.Add(this);
            if (worldPositionStays) { position = pos; rotation = rot; }
        }

        public Vector3 position
        {
            get => parent == null ? localPosition : parent.position + parent.rotation * localPosition;
            set => localPosition = parent == null ? value : Quaternion.Inverse(parent.rotation) * (value - parent.position);
        }
        public Quaternion rotation
        {
            get => parent == null ? localRotation : parent.rotation * localRotation;
            set => localRotation = parent == null ? value : Quaternion.Inverse(parent.rotation) * value;
        }
        public Vector3 localEulerAngles { get => localRotation.eulerAngles; set => localRotation = Quaternion.Euler(value); }
        public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }
        public Vector3 forward => rotation * Vector3.forward;

        public void Rotate(Vector3 axis, float angle) => localRotation = localRotation * Quaternion.AngleAxis(angle, axis);
        public void LookAt(Transform target) { if (target) rotation = Quaternion.LookRotation(target.position - position); }
    }

    public class RectTransform : Transform
    {
        public Vector2 sizeDelta { get; set; }
        public Vector2 anchoredPosition { get; set; }
    }

    /// <summary>Finds Unity's messages by name through the base types and runs the lifecycle.</summary>
    internal static class Engine
    {
        internal static readonly List<Behaviour> pendingStart = new List<Behaviour>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<GameObject> toDestroy = new List<GameObject>();
        static readonly Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();

        internal static MethodInfo Message(Type type, string name)
        {
            if (messages.TryGetValue((type, name), out var m)) return m;
            for (var t = type; m == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(x => x.Name == name && x.GetParameters().Length == (name.StartsWith("OnTrigger") ? 1 : 0));
            return messages[(type, name)] = m;
        }

        internal static void Send(Component c, string name, params object[] args)
        {
            if (!(c is MonoBehaviour) || c.destroyed) return;
            var m = Message(c.GetType(), name);
            if (m == null) return;
            try { m.Invoke(c, args); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
        }

        internal static void Awaken(Component c)
        {
            if (!(c is Behaviour b) || b.awake || b.destroyed) return;
            b.awake = true;
            Send(b, "Awake");
            if (b.enabled && b.gameObject.activeInHierarchy) Enable(b);
        }

        internal static void Enable(Behaviour b)
        {
            if (b.onEnabled) return;
            b.onEnabled = true;
            if (!b.started && !pendingStart.Contains(b)) pendingStart.Add(b);
            Send(b, "OnEnable");
        }

        internal static void DisableOne(Behaviour b)
        {
            if (!b.onEnabled) return;
            b.onEnabled = false;
            Send(b, "OnDisable");
        }

        internal static void Disable(GameObject g)
        {
            foreach (var co in coroutines) if (co.owner.gameObject == g) co.done = true;
            foreach (var b in g.components.OfType<Behaviour>()) DisableOne(b);
        }

        internal static void RunStarts()
        {
            Behaviour next;
            while ((next = pendingStart.FirstOrDefault(b => b.destroyed || (b.enabled && b.gameObject.activeInHierarchy))) != null)
            {
                pendingStart.Remove(next);
                if (next.destroyed || next.started) continue;
                next.started = true;
                Send(next, "Start");
            }
        }

        internal static IEnumerable<Behaviour> Running() =>
            Object.live.OfType<Behaviour>().Where(b => b.started && !b.destroyed && b.enabled && b.gameObject.activeInHierarchy).ToList();

        internal static void RunCoroutines()
        {
            foreach (var co in coroutines.ToList())
                if (!co.done && co.resumeAt <= Time.time + 1e-4f && co.resumeFrame <= Time.frameCount) co.Step();
            coroutines.RemoveAll(c => c.done);
        }

        internal static void RunDestroys()
        {
            foreach (var go in toDestroy.ToList())
            {
                if (go.destroyed) continue;
                var all = go.Hierarchy(true).ToList();
                go.Deactivate();
                foreach (var g in all)
                {
                    foreach (var c in g.components) { if (c is Behaviour b && b.awake) Send(c, "OnDestroy"); c.destroyed = true; Object.live.Remove(c); }
                    g.destroyed = true; Object.live.Remove(g);
                }
                go.transform.SetParent(null, false);
            }
            toDestroy.Clear();
        }
    }
}
