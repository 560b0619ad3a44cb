// Stand-in for Unity's objects: Object, GameObject, Component, Behaviour, MonoBehaviour and Transform,
// with the scene's hierarchy, Find, Instantiate and Destroy. Only the members the game and the player call.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        string objectName;

        public virtual string name { get => objectName; set => objectName = value; }

        // Clones the object, its children and its components' public and [SerializeField] fields into the scene under parent
        public static GameObject Instantiate(GameObject original, Transform parent)
        {
            var clone = Clone(original, parent);
            clone.name = original.name + "(Clone)";
            foreach (var behaviour in Engine.Behaviours(clone)) Engine.Send(behaviour, "Awake");
            return clone;
        }

        static GameObject Clone(GameObject original, Transform parent)
        {
            var clone = new GameObject(original.name) { tag = original.tag };
            clone.transform.parent = parent;
            clone.transform.localPosition = original.transform.localPosition;
            clone.transform.localScale = original.transform.localScale;
            foreach (var component in original.components)
            {
                var copy = clone.Attach(component.GetType());
                for (var type = component.GetType(); type != typeof(Component); type = type.BaseType)
                    foreach (var field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        if (field.IsPublic || field.IsDefined(typeof(SerializeField)))
                            field.SetValue(copy, field.GetValue(component));
            }
            foreach (var child in original.transform.children.ToList()) Clone(child.gameObject, clone.transform);
            return clone;
        }

        /// <summary>
        /// Destruction happens at once here, whereas Unity finishes it after the current frame's
        /// updates. A destroyed object also does not compare equal to null, since == is not
        /// overloaded as it is in Unity.
        /// </summary>
        public static void Destroy(Object target)
        {
            if (target is Component component)
            {
                component.gameObject.components.Remove(component);
                Engine.coroutines.ForEach(c => c.done |= c.owner == component);
            }
            else if (target is GameObject gameObject)
            {
                foreach (var child in gameObject.transform.children.ToList()) Destroy(child.gameObject);
                gameObject.components.ToList().ForEach(Destroy);
                gameObject.transform.parent = null;
                gameObject.destroyed = true;
                Engine.objects.Remove(gameObject);
            }
        }
    }

    public sealed class GameObject : Object
    {
        public string tag = "Untagged";
        public readonly Transform transform;
        internal readonly List<Component> components = new List<Component>();
        internal bool isPrefab, destroyed;

        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            transform = new Transform { gameObject = this };
            Engine.objects.Add(this);
            foreach (var type in components) AddComponent(type);
        }

        internal bool InScene
        {
            get
            {
                var root = transform;
                while (root.parent != null) root = root.parent;
                return !destroyed && !root.gameObject.isPrefab;
            }
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        public T[] GetComponents<T>() => components.OfType<T>().ToArray();

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            var component = Attach(type);
            if (!Engine.loading && InScene && component is MonoBehaviour behaviour) Engine.Send(behaviour, "Awake");
            return component;
        }

        internal Component Attach(Type type)
        {
            var component = (Component)Activator.CreateInstance(type);
            component.gameObject = this;
            components.Add(component);
            return component;
        }

        // Calls the named method on every script of this object, whether private or public; none need have it
        public void SendMessage(string methodName)
        {
            foreach (var behaviour in GetComponents<MonoBehaviour>()) Engine.Send(behaviour, methodName);
        }

        // A name, or a "Parent/Child" path whose last parts name the object and its parents
        public static GameObject Find(string name)
        {
            var path = name.Split('/');
            return Engine.Scene().FirstOrDefault(o => Matches(o.transform, path, path.Length - 1));
        }

        static bool Matches(Transform transform, string[] path, int index) =>
            transform != null && transform.gameObject.name == path[index] && (index == 0 || Matches(transform.parent, path, index - 1));

        public static GameObject[] FindGameObjectsWithTag(string tag) => Engine.Scene().Where(o => o.tag == tag).ToArray();
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }

        public Transform transform => gameObject.transform;

        public override string name { get => gameObject.name; set => gameObject.name = value; }

        public T GetComponent<T>() => gameObject.GetComponent<T>();

        public T[] GetComponents<T>() => gameObject.GetComponents<T>();
    }

    public class Behaviour : Component
    {
        /// <summary>
        /// This is a plain field, so changing it calls no OnEnable or OnDisable, unlike Unity's
        /// property.
        /// </summary>
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool started;

        public Coroutine StartCoroutine(IEnumerator routine) => Engine.StartCoroutine(this, routine);

        public void StopCoroutine(IEnumerator routine) => Engine.coroutines.ForEach(c => c.done |= c.routine == routine);

        public void StopCoroutine(Coroutine routine)
        {
            if (routine != null) routine.done = true;
        }
    }

    public sealed class Coroutine
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal float resumeAt;
        internal bool done;
    }

    public class WaitForSecondsRealtime
    {
        public float waitTime;

        public WaitForSecondsRealtime(float time)
        {
            waitTime = time;
        }
    }

    public class Transform : Component
    {
        public Vector3 localPosition;
        public Vector3 localScale = Vector3.one;
        Transform parentTransform;
        internal readonly List<Transform> children = new List<Transform>();

        // Setting the parent keeps the local position and scale
        public Transform parent
        {
            get => parentTransform;
            // Unity's parent setter keeps the world position instead.
            set
            {
                parentTransform?.children.Remove(this);
                parentTransform = value;
                value?.children.Add(this);
            }
        }

        public int childCount => children.Count;

        public Transform GetChild(int index) => children[index];

        public Vector3 lossyScale => parent == null ? localScale : Vector3.Scale(parent.lossyScale, localScale);

        public Vector3 position
        {
            get => parent == null ? localPosition : parent.position + Vector3.Scale(parent.lossyScale, localPosition);
            set
            {
                if (parent == null) { localPosition = value; return; }
                Vector3 offset = value - parent.position, scale = parent.lossyScale;
                localPosition = new Vector3(offset.x / scale.x, offset.y / scale.y, offset.z / scale.z);
            }
        }
    }
}
