// Stand-in for Unity's core module (not Unity's code): objects, components, their messages, Instantiate
// and Destroy, written from the calls that the game scripts make and from Unity's documented behaviour.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public enum FindObjectsInactive { Exclude, Include }
    public enum FindObjectsSortMode { None, InstanceID }

    public class Object
    {
        [NonSerialized] internal bool m_Destroyed;
        [NonSerialized] private string m_Name = "";

        public virtual string name { get => m_Name; set => m_Name = value; }

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = a is null || a.m_Destroyed;
            bool bNull = b is null || b.m_Destroyed;
            return aNull || bNull ? aNull && bNull : ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) => !(a == b);

        public override string ToString() => $"{name} ({GetType().FullName})";

        public static GameObject Instantiate(GameObject original) => StandIn.Clone(original, null, false, default, default);
        public static GameObject Instantiate(GameObject original, Transform parent) => StandIn.Clone(original, parent, false, default, default);
        public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation) => StandIn.Clone(original, null, true, position, rotation);
        public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation, Transform parent) => StandIn.Clone(original, parent, true, position, rotation);

        public static void Destroy(Object obj, float t = 0f)
        {
            if (obj != null)
            {
                StandIn.s_PendingDestroys.Add((obj, StandIn.s_Time + t));
            }
        }

        /// <summary>
        /// Unity keeps only root GameObjects, or components on them, across loads, and warns
        /// otherwise. This stub instead marks the root above whatever target it is given.
        /// </summary>
        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target is Component c ? c.gameObject : (GameObject)target;
            go.transform.root.gameObject.m_KeepOnLoad = true;
        }

        public static T FindAnyObjectByType<T>() where T : Object => StandIn.ActiveComponents<T>().FirstOrDefault();

        /// <summary>
        /// Both arguments are ignored here, so inactive objects are never found and the result
        /// comes in object-list order. Unity includes inactive objects for
        /// FindObjectsInactive.Include and sorts by instance ID for FindObjectsSortMode.InstanceID.
        /// </summary>
        public static T[] FindObjectsByType<T>(FindObjectsInactive findObjectsInactive, FindObjectsSortMode sortMode) where T : Object
            => StandIn.ActiveComponents<T>().ToArray();
    }

    public sealed class GameObject : Object
    {
        [NonSerialized] internal readonly List<Component> m_Components = new List<Component>();
        [NonSerialized] internal bool m_ActiveSelf = true;
        [NonSerialized] internal bool m_KeepOnLoad;

        public int layer;
        public string tag = "Untagged";
        public Transform transform { get; }

        public GameObject(string name)
        {
            this.name = name;
            transform = new Transform();
            Attach(transform);
            StandIn.s_Objects.Add(this);
        }

        public bool activeSelf => m_ActiveSelf;

        public bool activeInHierarchy =>
            !m_Destroyed && m_ActiveSelf && (transform.m_Parent is null || transform.m_Parent.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            if (m_ActiveSelf == value)
            {
                return;
            }
            bool wasActive = activeInHierarchy;
            m_ActiveSelf = value;
            if (!wasActive && activeInHierarchy)
            {
                StandIn.Wake(this);
            }
            else if (wasActive && !activeInHierarchy)
            {
                StandIn.Sleep(this);
            }
        }

        internal void Attach(Component component)
        {
            component.m_GameObject = this;
            m_Components.Add(component);
        }

        public T AddComponent<T>() where T : Component
        {
            var component = (T)StandIn.Create(typeof(T));
            Attach(component);
            if (activeInHierarchy)
            {
                StandIn.WakeComponent(component);
            }
            return component;
        }

        public T GetComponent<T>() => m_Components.OfType<T>().FirstOrDefault();

        public T GetComponentInChildren<T>() => GetComponentsInChildren<T>().FirstOrDefault();

        public T[] GetComponentsInChildren<T>() =>
            StandIn.Hierarchy(this).Where(go => go.activeInHierarchy).SelectMany(go => go.m_Components.OfType<T>()).ToArray();
    }

    public class Component : Object
    {
        [NonSerialized] internal GameObject m_GameObject;

        public GameObject gameObject => m_GameObject;
        public Transform transform => m_GameObject.transform;
        public override string name { get => m_GameObject.name; set => m_GameObject.name = value; }

        public T GetComponent<T>() => m_GameObject.GetComponent<T>();
        public T GetComponentInChildren<T>() => m_GameObject.GetComponentInChildren<T>();
        public T[] GetComponentsInChildren<T>() => m_GameObject.GetComponentsInChildren<T>();
    }

    public class Behaviour : Component
    {
        [SerializeField] private bool m_Enabled = true;
        [NonSerialized] internal bool m_Awoken;
        [NonSerialized] internal bool m_OnEnableCalled;
        [NonSerialized] internal bool m_Started;

        public bool enabled
        {
            get => m_Enabled;
            set
            {
                if (m_Enabled != value)
                {
                    m_Enabled = value;
                    StandIn.Refresh(this);
                }
            }
        }

        public bool isActiveAndEnabled => m_Enabled && !m_Destroyed && gameObject.activeInHierarchy;
    }

    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (!gameObject.activeInHierarchy)
            {
                Debug.LogError($"Coroutine couldn't be started because the game object '{name}' is inactive!");
                return null;
            }
            var coroutine = new Coroutine { m_Owner = this };
            coroutine.m_Stack.Push(routine);
            StandIn.s_Coroutines.Add(coroutine);
            StandIn.Run(coroutine);
            return coroutine;
        }

        public void StopAllCoroutines() => StandIn.StopCoroutines(this);
    }

    public class ScriptableObject : Object
    {
        /// <summary>
        /// No messages are sent here, whereas Unity calls the new instance's Awake and OnEnable
        /// during CreateInstance.
        /// </summary>
        public static T CreateInstance<T>() where T : ScriptableObject => (T)StandIn.Create(typeof(T));
    }

    /// <summary>
    /// The host's side of the stand-in, which Unity itself does: the object lists, waking and
    /// sleeping, cloning, the frame and scene loads. The public members are stand-in-only calls.
    /// </summary>
    public static partial class StandIn
    {
        internal static readonly List<GameObject> s_Objects = new List<GameObject>();
        internal static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();
        internal static readonly List<(Object, double)> s_PendingDestroys = new List<(Object, double)>();
        private static readonly Dictionary<(Type, string), MethodInfo> s_Messages = new Dictionary<(Type, string), MethodInfo>();

        /// <summary> Every error and exception logged since the last Reset. </summary>
        public static readonly List<string> Errors = new List<string>();

        internal static IEnumerable<GameObject> Hierarchy(GameObject root)
        {
            yield return root;
            foreach (Transform child in root.transform.m_Children.ToArray())
            {
                foreach (GameObject go in Hierarchy(child.gameObject))
                {
                    yield return go;
                }
            }
        }

        internal static IEnumerable<T> ActiveComponents<T>() =>
            s_Objects.Where(go => go.activeInHierarchy).SelectMany(go => go.m_Components.OfType<T>()).ToArray();

        internal static void Send(Component component, string message)
        {
            Type type = component.GetType();
            if (!s_Messages.TryGetValue((type, message), out MethodInfo method))
            {
                for (Type t = type; method == null && t != typeof(MonoBehaviour) && t != null; t = t.BaseType)
                {
                    method = t.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly,
                        null, Type.EmptyTypes, null);
                }
                s_Messages[(type, message)] = method;
            }
            try
            {
                method?.Invoke(component, null);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
            }
        }

        internal static void WakeComponent(Component component)
        {
            if (component is not Behaviour behaviour || behaviour.m_Destroyed || !behaviour.gameObject.activeInHierarchy)
            {
                return;
            }
            if (!behaviour.m_Awoken)
            {
                behaviour.m_Awoken = true;
                Send(behaviour, "Awake");
            }
            Refresh(behaviour);
        }

        /// <summary> Sends OnEnable or OnDisable where the behaviour's state has changed. </summary>
        internal static void Refresh(Behaviour behaviour)
        {
            bool on = behaviour.m_Awoken && behaviour.isActiveAndEnabled;
            if (on != behaviour.m_OnEnableCalled)
            {
                behaviour.m_OnEnableCalled = on;
                Send(behaviour, on ? "OnEnable" : "OnDisable");
            }
        }

        internal static void Wake(GameObject root)
        {
            foreach (Component component in Hierarchy(root).SelectMany(go => go.m_Components).ToArray())
            {
                WakeComponent(component);
            }
        }

        internal static void Sleep(GameObject root)
        {
            foreach (Component component in Hierarchy(root).SelectMany(go => go.m_Components).ToArray())
            {
                if (component is Behaviour behaviour)
                {
                    Refresh(behaviour);
                }
                if (component is MonoBehaviour mono)
                {
                    StopCoroutines(mono);
                }
            }
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj.m_Destroyed)
            {
                return;
            }
            // A destroyed component only gets the flag here. It stays in its GameObject's
            // component list and receives neither OnDisable nor OnDestroy, whereas Unity sends
            // both and removes it.
            if (obj is not GameObject go)
            {
                obj.m_Destroyed = true;
                return;
            }
            // A destroyed GameObject tree gets OnDisable through Sleep but never OnDestroy, which
            // Unity sends to the tree's behaviours that were awoken.
            go.m_ActiveSelf = false;
            Sleep(go);
            foreach (GameObject part in Hierarchy(go).ToArray())
            {
                part.m_Destroyed = true;
                part.m_Components.ForEach(component => component.m_Destroyed = true);
                s_Objects.Remove(part);
            }
            go.transform.m_Parent?.m_Children.Remove(go.transform);
        }

        /// <summary>
        /// A new component or asset, with its serialized fields non-null as Unity's serializer
        /// leaves them.
        /// </summary>
        internal static object Create(Type type)
        {
            object obj = Activator.CreateInstance(type, true);
            foreach (FieldInfo field in SerializedFields(type))
            {
                if (field.GetValue(obj) == null)
                {
                    field.SetValue(obj, NewValue(field.FieldType));
                }
            }
            return obj;
        }

        private static object NewValue(Type type)
        {
            if (type == typeof(string))
            {
                return string.Empty;
            }
            if (type.IsArray)
            {
                return Array.CreateInstance(type.GetElementType(), 0);
            }
            bool isList = type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>);
            return isList || ((type.Attributes & TypeAttributes.Serializable) != 0 && !typeof(Object).IsAssignableFrom(type) && !typeof(Delegate).IsAssignableFrom(type))
                ? Create(type) : null;
        }

        private static IEnumerable<FieldInfo> SerializedFields(Type type)
        {
            for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
            {
                foreach (FieldInfo field in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (!field.IsInitOnly && !field.IsDefined(typeof(NonSerializedAttribute))
                        && (field.IsPublic || field.IsDefined(typeof(SerializeField)) || t.Assembly == typeof(Object).Assembly))
                    {
                        yield return field;
                    }
                }
            }
        }

        internal static GameObject Clone(GameObject original, Transform parent, bool world, Vector3 position, Quaternion rotation)
        {
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            GameObject copy = CloneTree(original, map);
            copy.name = original.name + "(Clone)";
            if (parent != null)
            {
                copy.transform.SetParent(parent, false);
            }
            if (world)
            {
                copy.transform.position = position;
                copy.transform.rotation = rotation;
            }
            foreach (KeyValuePair<object, object> pair in map)
            {
                if (pair.Key is Component source && source is not Transform)
                {
                    foreach (FieldInfo field in SerializedFields(source.GetType()))
                    {
                        field.SetValue(pair.Value, CopyValue(field.GetValue(source), map));
                    }
                }
            }
            if (copy.activeInHierarchy)
            {
                Wake(copy);
            }
            return copy;
        }

        private static GameObject CloneTree(GameObject source, Dictionary<object, object> map)
        {
            var copy = new GameObject(source.name) { layer = source.layer, tag = source.tag, m_ActiveSelf = source.m_ActiveSelf };
            map[source] = copy;
            map[source.transform] = copy.transform;
            copy.transform.localPosition = source.transform.localPosition;
            copy.transform.localRotation = source.transform.localRotation;
            copy.transform.localScale = source.transform.localScale;
            foreach (Component component in source.m_Components.Where(c => c is not Transform))
            {
                var twin = (Component)Activator.CreateInstance(component.GetType(), true);
                copy.Attach(twin);
                map[component] = twin;
            }
            foreach (Transform child in source.transform.m_Children)
            {
                CloneTree(child.gameObject, map).transform.SetParent(copy.transform, false);
            }
            return copy;
        }

        private static object CopyValue(object value, Dictionary<object, object> map)
        {
            switch (value)
            {
                case null:
                case string:
                    return value;
                case Object obj:
                    return map.TryGetValue(obj, out object twin) ? twin : obj;
                // Plain delegate fields are carried into the clone here, rebound to the twin of
                // their target where that target was cloned. Unity does not serialize such fields,
                // so its clone does not receive them.
                case Delegate action:
                    return action.Target != null && map.TryGetValue(action.Target, out object target)
                        ? Delegate.CreateDelegate(action.GetType(), target, action.Method) : action;
                case Array array:
                    Array arrayCopy = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
                    for (int i = 0; i < array.Length; i++)
                    {
                        arrayCopy.SetValue(CopyValue(array.GetValue(i), map), i);
                    }
                    return arrayCopy;
                case IList list:
                    var listCopy = (IList)Activator.CreateInstance(list.GetType());
                    foreach (object item in list)
                    {
                        listCopy.Add(CopyValue(item, map));
                    }
                    return listCopy;
            }
            Type type = value.GetType();
            // A value of a class without [Serializable] is handed over as the same reference here.
            // Unity does not serialize such fields, so it does not copy them into the clone.
            if (type.IsPrimitive || type.IsEnum || (type.Attributes & TypeAttributes.Serializable) == 0)
            {
                return value;
            }
            object copy = Activator.CreateInstance(type, true);
            foreach (FieldInfo field in SerializedFields(type))
            {
                field.SetValue(copy, CopyValue(field.GetValue(value), map));
            }
            return copy;
        }
    }
}
