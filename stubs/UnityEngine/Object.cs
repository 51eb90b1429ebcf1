// Stand-in for UnityEngine.Object (engine host, not rebuilt): a name, a destroyed object compares
// equal to null, Destroy at the end of the frame.
namespace UnityEngine
{
    public partial class Object
    {
        internal bool destroyed;

        public string name { get; set; }

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = a is null || a.destroyed;
            bool bNull = b is null || b.destroyed;
            if (aNull || bNull) return aNull && bNull;
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) => !(a == b);

        public static implicit operator bool(Object o) => o != null;

        public override bool Equals(object other) => other is Object o ? this == o : other == null && destroyed;

        public override int GetHashCode() => base.GetHashCode();

        public override string ToString() => name;

        public static void Destroy(Object obj) => EngineHost.Destroy(obj);

        public static T FindObjectOfType<T>() where T : Object
        {
            foreach (var gameObject in EngineHost.GameObjects)
            {
                if (gameObject.activeInHierarchy && gameObject.GetComponent(typeof(T)) is T found) return found;
            }
            return null;
        }

        /// <summary>
        /// sortMode is ignored here, so results come in host order; Unity sorts them by instance ID
        /// when InstanceID is asked for.
        /// </summary>
        public static T[] FindObjectsByType<T>(FindObjectsInactive findObjectsInactive, FindObjectsSortMode sortMode) where T : Object
        {
            var found = new System.Collections.Generic.List<T>();
            foreach (var gameObject in EngineHost.GameObjects)
            {
                if (findObjectsInactive == FindObjectsInactive.Exclude && !gameObject.activeInHierarchy) continue;
                foreach (var component in gameObject.components)
                {
                    if (component is T match && !component.destroyed) found.Add(match);
                }
            }
            return found.ToArray();
        }

        /// <summary>
        /// Empty in this stub; Unity keeps the object alive across scene loads.
        /// </summary>
        public static void DontDestroyOnLoad(Object target)
        {
        }
    }

    public enum FindObjectsInactive
    {
        Exclude,
        Include
    }

    public enum FindObjectsSortMode
    {
        None,
        InstanceID
    }
}
