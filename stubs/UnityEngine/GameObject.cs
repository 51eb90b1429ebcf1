// Stand-in for UnityEngine.GameObject (engine host, not rebuilt): a hierarchy of components that
// runs their lifecycle when it becomes active.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        private bool active = true;

        public GameObject(string name = "GameObject", params Type[] components)
        {
            this.name = name;
            AddComponent<Transform>();
            EngineHost.Register(this);
            foreach (var type in components) AddComponent(type);
        }

        public Transform transform => (Transform)components[0];
        public bool activeSelf => active;
        public int layer { get; set; }
        /// <summary>
        /// Any string is accepted here, while Unity throws when a tag that is not defined in the
        /// project is set.
        /// </summary>
        public string tag { get; set; } = "Untagged";
        public bool activeInHierarchy => active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            if (value == active) return;
            bool was = activeInHierarchy;
            active = value;
            if (was != activeInHierarchy) EngineHost.ActiveChanged(this, activeInHierarchy);
        }

        /// <summary>
        /// An undefined tag just finds nothing here, while Unity throws.
        /// </summary>
        public static GameObject[] FindGameObjectsWithTag(string tag) =>
            System.Linq.Enumerable.ToArray(System.Linq.Enumerable.Where(EngineHost.GameObjects, g => g.tag == tag && g.activeInHierarchy));

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            if (type == typeof(RectTransform) && components[0].GetType() == typeof(Transform))
            {
                // A RectTransform takes the place of the plain Transform, as in Unity.
                var rectTransform = new RectTransform { gameObject = this, name = name };
                rectTransform.TakeOver(transform);
                components[0].destroyed = true;
                components[0] = rectTransform;
                return rectTransform;
            }
            foreach (RequireComponent required in type.GetCustomAttributes(typeof(RequireComponent), true))
            {
                // Only m_Type0 is added here, while Unity also adds the second and third types
                // that a RequireComponent names.
                if (GetComponent(required.m_Type0) == null) AddComponent(required.m_Type0);
            }
            var component = (Component)Activator.CreateInstance(type);
            component.gameObject = this;
            component.name = name;
            components.Add(component);
            EngineHost.Added(component);
            return component;
        }

        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));

        public T GetComponentInParent<T>()
        {
            for (var t = transform; t != null; t = t.parent)
            {
                if (t.gameObject.activeInHierarchy && t.gameObject.GetComponent(typeof(T)) is T found) return found;
            }
            return default;
        }

        public Component GetComponent(Type type) => components.Find(c => !c.destroyed && type.IsInstanceOfType(c));
    }
}
