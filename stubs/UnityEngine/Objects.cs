// Stand-in for Unity's object model (UnityEngine.Object, GameObject, Component, Behaviour,
// MonoBehaviour, Transform): scene objects, their components and the messages Unity sends them
// (Awake, OnEnable, Start, Update, LateUpdate, OnDisable, OnApplicationQuit), found by name as Unity
// does. Host (Host.cs) runs the frames.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute { }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class RequireComponent : Attribute
    {
        public Type m_Type0;
        public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
    }

    public enum Space { World, Self }

    public class Object
    {
        public string name { get; set; }

        public static Object FindObjectOfType(Type type)
        {
            Object[] found = FindObjectsOfType(type);
            return found.Length > 0 ? found[0] : null;
        }

        public static Object[] FindObjectsOfType(Type type)
        {
            List<Object> found = new List<Object>();
            foreach (Component c in GameObject.ActiveComponents())
                if (type.IsInstanceOfType(c))
                    found.Add(c);
            return found.ToArray();
        }

        /// <summary>Copies the original's GameObject (its components and their fields) under parent.</summary>
        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            Component component = original as Component;
            // Only a component is accepted here, unlike Unity, whose Instantiate also takes a
            // GameObject or any other Object.
            if (component == null)
                throw new NotSupportedException("Instantiate takes a component here");
            GameObject copy = Clone(component.gameObject, parent);
            return (T)(Object)copy.GetComponent(original.GetType());
        }

        static GameObject Clone(GameObject original, Transform parent)
        {
            GameObject copy = new GameObject(original.name + "(Clone)", false);
            copy.layer = original.layer;
            Transform t = copy.transform;
            t.localPosition = original.transform.localPosition;
            t.localRotation = original.transform.localRotation;
            t.localScale = original.transform.localScale;
            t.SetParent(parent, false);
            // Child transforms are not cloned, and every instance field of the script, serialized
            // or not, is copied as it stands. Unity instead clones the whole hierarchy and copies
            // serialized data, pointing references inside the clone at the copies.
            foreach (Component c in original.Components)
            {
                if (c is Transform)
                    continue;
                Component clone = copy.AddComponent(c.GetType());
                for (Type type = c.GetType(); type != typeof(Component) && type != typeof(Behaviour) && type != typeof(MonoBehaviour); type = type.BaseType)
                    foreach (FieldInfo f in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        f.SetValue(clone, f.GetValue(c));
            }
            copy.SetActive(original.activeSelf);
            return copy;
        }
    }

    public class GameObject : Object
    {
        static readonly List<GameObject> s_All = new List<GameObject>();

        readonly List<Component> m_Components = new List<Component>();
        bool m_Active;

        public int layer;

        public GameObject() : this("New Game Object") { }

        public GameObject(string name) : this(name, true) { }

        internal GameObject(string name, bool active)
        {
            this.name = name;
            m_Active = active;
            s_All.Add(this);
            transform = new Transform();
            transform.Attach(this);
            m_Components.Add(transform);
        }

        public Transform transform { get; private set; }
        public GameObject gameObject { get { return this; } }
        public bool activeSelf { get { return m_Active; } }

        public bool activeInHierarchy
        {
            get { return m_Active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
        }

        internal IList<Component> Components { get { return m_Components; } }

        internal static List<Component> ActiveComponents()
        {
            List<Component> list = new List<Component>();
            foreach (GameObject g in s_All.ToArray())
                if (g.activeInHierarchy)
                    list.AddRange(g.m_Components);
            return list;
        }

        /// <summary>
        /// The name is matched as a whole, unlike Unity, where a name containing '/' is read as a
        /// path through the hierarchy.
        /// </summary>
        public static GameObject Find(string name)
        {
            foreach (GameObject g in s_All)
                if (g.name == name && g.activeInHierarchy)
                    return g;
            return null;
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        /// <summary>Adds the [RequireComponent] types first; on an active object the new scripts wake at once.</summary>
        public Component AddComponent(Type type)
        {
            foreach (RequireComponent require in type.GetCustomAttributes(typeof(RequireComponent), true))
                if (GetComponent(require.m_Type0) == null)
                    AddComponent(require.m_Type0);
            Component c = (Component)Activator.CreateInstance(type, true);
            c.Attach(this);
            m_Components.Add(c);
            if (activeInHierarchy)
                (c as MonoBehaviour)?.Activate();
            return c;
        }

        public T GetComponent<T>() where T : class { return GetComponent(typeof(T)) as T; }

        public Component GetComponent(Type type)
        {
            foreach (Component c in m_Components)
                if (type.IsInstanceOfType(c))
                    return c;
            return null;
        }

        public void SetActive(bool value)
        {
            if (m_Active == value)
                return;
            bool before = activeInHierarchy;
            m_Active = value;
            if (before != activeInHierarchy)
                HierarchyChanged(activeInHierarchy);
        }

        void HierarchyChanged(bool active)
        {
            foreach (Component c in m_Components.ToArray())
            {
                MonoBehaviour b = c as MonoBehaviour;
                if (b == null)
                    continue;
                if (active)
                    b.Activate();
                else
                    b.Deactivate();
            }
            foreach (Transform child in transform.Children)
                if (child.gameObject.activeSelf)
                    child.gameObject.HierarchyChanged(active);
        }

        /// <summary>Sends a message to every script of every active object, as Unity's player loop does.</summary>
        internal static void Broadcast(string message) { ForEachScript(b => b.Send(message)); }

        /// <summary>Every script of the active objects, skipping those an earlier one deactivated.</summary>
        internal static void ForEachScript(Action<MonoBehaviour> action)
        {
            foreach (Component c in ActiveComponents())
                if (c is MonoBehaviour b && b.gameObject.activeInHierarchy)
                    action(b);
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; private set; }
        public Transform transform { get { return gameObject.transform; } }

        internal void Attach(GameObject owner)
        {
            gameObject = owner;
            // The name is copied once, so a later rename of the GameObject does not reach the
            // component, unlike Unity, where Component.name always reads and writes the
            // GameObject's name.
            name = owner.name;
        }

        public T GetComponent<T>() where T : class { return gameObject.GetComponent<T>(); }
    }

    public class Behaviour : Component { }

    /// <summary>What StartCoroutine returns.</summary>
    public sealed class Coroutine
    {
        internal IEnumerator routine;
        internal int resumeFrame;
    }

    public class MonoBehaviour : Behaviour
    {
        static readonly Dictionary<(Type, string), MethodInfo> s_Messages = new Dictionary<(Type, string), MethodInfo>();

        readonly List<Coroutine> m_Coroutines = new List<Coroutine>();
        bool m_Awake;
        bool m_Started;

        internal void Send(string message)
        {
            Type type = GetType();
            MethodInfo method;
            if (!s_Messages.TryGetValue((type, message), out method))
            {
                for (Type t = type; method == null && t != null; t = t.BaseType)
                    method = t.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                s_Messages[(type, message)] = method;
            }
            if (method == null)
                return;
            try
            {
                method.Invoke(this, null);
            }
            catch (TargetInvocationException e)
            {
                System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw();
            }
        }

        internal void Activate()
        {
            if (!m_Awake)
            {
                m_Awake = true;
                Send("Awake");
            }
            Send("OnEnable");
        }

        internal void Deactivate()
        {
            Send("OnDisable");
            m_Coroutines.Clear();
        }

        internal void StartIfNeeded()
        {
            if (m_Started)
                return;
            m_Started = true;
            Send("Start");
        }

        /// <summary>Runs the routine at once up to its first yield; after that it goes on once a frame.</summary>
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (!gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
                return null;
            }
            Coroutine c = new Coroutine { routine = routine, resumeFrame = Host.frameCount + 1 };
            m_Coroutines.Add(c);
            if (!routine.MoveNext())
                m_Coroutines.Remove(c);
            return c;
        }

        public void StopCoroutine(IEnumerator routine)
        {
            m_Coroutines.RemoveAll(c => c.routine == routine);
        }

        internal void StepCoroutines()
        {
            foreach (Coroutine c in m_Coroutines.ToArray())
            {
                if (!m_Coroutines.Contains(c) || c.resumeFrame > Host.frameCount)
                    continue;
                c.resumeFrame = Host.frameCount + 1;
                // Whatever the routine yields is ignored, so every yield waits exactly one frame.
                // Unity instead honours values such as WaitForSeconds and nested coroutines.
                if (!c.routine.MoveNext())
                    m_Coroutines.Remove(c);
            }
        }
    }

    public class Transform : Component
    {
        readonly List<Transform> m_Children = new List<Transform>();
        Transform m_Parent;

        public Vector3 localPosition = Vector3.zero;
        public Quaternion localRotation = Quaternion.identity;
        public Vector3 localScale = Vector3.one;

        internal Transform() { }

        public Transform parent { get { return m_Parent; } }
        internal IList<Transform> Children { get { return m_Children.ToArray(); } }

        public Vector3 position
        {
            get { return m_Parent == null ? localPosition : m_Parent.TransformPoint(localPosition); }
            set { localPosition = m_Parent == null ? value : m_Parent.InverseTransformPoint(value); }
        }

        public Quaternion rotation
        {
            get { return m_Parent == null ? localRotation : m_Parent.rotation * localRotation; }
            set { localRotation = m_Parent == null ? value : Quaternion.Inverse(m_Parent.rotation) * value; }
        }

        public Vector3 lossyScale
        {
            get { return m_Parent == null ? localScale : Vector3.Scale(m_Parent.lossyScale, localScale); }
        }

        public Vector3 TransformPoint(Vector3 point)
        {
            return position + rotation * Vector3.Scale(lossyScale, point);
        }

        public Vector3 InverseTransformPoint(Vector3 point)
        {
            Vector3 local = Quaternion.Inverse(rotation) * (point - position);
            Vector3 s = lossyScale;
            return new Vector3(local.x / s.x, local.y / s.y, local.z / s.z);
        }

        public void SetParent(Transform parent) { SetParent(parent, true); }

        /// <summary>With worldPositionStays the world position and rotation are kept, else the local ones.</summary>
        public void SetParent(Transform parent, bool worldPositionStays)
        {
            Vector3 p = position;
            Quaternion r = rotation;
            m_Parent?.m_Children.Remove(this);
            // Reparenting here sends no OnEnable or OnDisable, unlike Unity, which sends them when
            // the move changes activeInHierarchy, for instance under an inactive parent.
            m_Parent = parent;
            parent?.m_Children.Add(this);
            if (worldPositionStays)
            {
                position = p;
                rotation = r;
            }
        }

        /// <summary>Turns in world space (the only space the scripts use).</summary>
        public void Rotate(Vector3 eulers, Space relativeTo)
        {
            // relativeTo is ignored, so the turn is always in world space. In Unity, Space.Self
            // multiplies the Euler rotation on the right of the current rotation instead.
            rotation = Quaternion.Euler(eulers) * rotation;
        }
    }
}
