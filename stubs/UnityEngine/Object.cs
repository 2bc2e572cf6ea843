// Stand-in for the Unity engine, not Unity's code: one world of game objects and their components, as the scripts call them.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        public string name { get; set; }

        /// <summary>
        /// True for any non-null reference here; in Unity a destroyed object also tests false.
        /// </summary>
        public static implicit operator bool(Object o) => o != null;

        public static T FindObjectOfType<T>() where T : Object => FindObjectsOfType<T>().FirstOrDefault();

        public static T[] FindObjectsOfType<T>() where T : Object => GameObject.activeComponents.OfType<T>().ToArray();
    }

    public class GameObject : Object
    {
        internal static readonly List<GameObject> all = new List<GameObject>();
        readonly List<Component> components = new List<Component>();

        public GameObject(string name)
        {
            this.name = name;
            transform = AddComponent<Transform>();
            all.Add(this);
        }

        public Transform transform { get; }

        public bool activeSelf { get; private set; } = true;

        bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        internal static IEnumerable<Component> activeComponents => all.Where(g => g.activeInHierarchy).SelectMany(g => g.components);

        public T AddComponent<T>() where T : Component, new()
        {
            var component = new T { gameObject = this };
            components.Add(component);
            return component;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        public void SetActive(bool value) => activeSelf = value;

        /// <summary>
        /// Matches the exact name only; Unity's GameObject.Find also takes a slash-separated path.
        /// </summary>
        public static GameObject Find(string name) => all.FirstOrDefault(g => g.activeInHierarchy && g.name == name);

        // How the host runs Awake, Start, Update and OnValidate, public or private.
        public void SendMessage(string methodName)
        {
            // An unmatched name does nothing here; Unity's default SendMessage logs an error when
            // no component receives it.
            foreach (var component in components.ToList())
                component.GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null)?.Invoke(component, null);
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }

        public Transform transform => gameObject.transform;

        public T GetComponent<T>() => gameObject.GetComponent<T>();

        public T GetComponentInChildren<T>()
        {
            var found = GetComponent<T>();
            foreach (var child in transform.children.Where(c => c.gameObject.activeSelf))
                if (found == null) found = child.GetComponentInChildren<T>();
            return found;
        }
    }

    public class Behaviour : Component { }

    public class MonoBehaviour : Behaviour { }

    public class Transform : Component
    {
        internal readonly List<Transform> children = new List<Transform>();
        internal Transform parent;

        public void SetParent(Transform parent)
        {
            this.parent?.children.Remove(this);
            this.parent = parent;
            parent?.children.Add(this);
        }

        public Transform Find(string path)
        {
            var found = this;
            foreach (var part in path.Split('/'))
                found = found?.children.FirstOrDefault(c => c.gameObject.name == part);
            return found;
        }
    }
}
