// Part of the engine stand-in (engine host, not rebuilt): Object.Instantiate copies a GameObject
// hierarchy with every component's serialized fields; references into the copied hierarchy point
// at the copies, and the copy keeps the original's activeSelf. Listeners added at run time and
// fields that are not serialized are not copied, as in Unity; persistent listeners are.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.Events;

namespace UnityEngine
{
    public partial class Object
    {
        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            var source = original as GameObject ?? ((Component)(Object)original).gameObject;
            var map = new Dictionary<Object, Object>();
            var copy = Cloner.CopyHierarchy(source, map, true);
            copy.name = source.name + "(Clone)";
            foreach (var pair in map)
            {
                if (pair.Key is Component component) Cloner.CopyFields(component, (Component)pair.Value, map);
            }
            if (parent != null) copy.transform.SetParentQuiet(parent);
            copy.SetActive(source.activeSelf);
            return (T)map[original];
        }
    }

    internal static class Cloner
    {
        private static readonly HashSet<string> EngineFields = new HashSet<string>
        {
            "destroyed", "awoken", "started", "children", "components", "<gameObject>k__BackingField", "<parent>k__BackingField"
        };

        internal static GameObject CopyHierarchy(GameObject source, Dictionary<Object, Object> map, bool root)
        {
            var copy = new GameObject(source.name);
            if (root || !source.activeSelf) copy.SetActive(false);
            map[source] = copy;
            foreach (var component in source.components)
            {
                if (component != source.components[0]) map[component] = copy.AddComponent(component.GetType());
                else map[component] = component is RectTransform ? copy.AddComponent(typeof(RectTransform)) : copy.transform;
            }
            foreach (var child in source.transform.children)
            {
                CopyHierarchy(child.gameObject, map, false).transform.SetParentQuiet(copy.transform);
            }
            return copy;
        }

        internal static void CopyFields(Component source, Component copy, Dictionary<Object, Object> map)
        {
            for (var type = source.GetType(); type != typeof(Component); type = type.BaseType)
            {
                bool engineType = type.Assembly == typeof(Object).Assembly;
                foreach (var field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (EngineFields.Contains(field.Name) || (!engineType && !Serialized(field))) continue;
                    field.SetValue(copy, Copy(field.GetValue(source), map));
                }
            }
        }

        private static bool Serialized(FieldInfo field) =>
            field.IsPublic ? !field.IsNotSerialized && !field.IsInitOnly : field.IsDefined(typeof(SerializeField), false);

        private static object Copy(object value, Dictionary<Object, Object> map)
        {
            switch (value)
            {
                case null:
                    return null;
                case Object obj:
                    return map.TryGetValue(obj, out var mapped) ? mapped : obj;
                case string _:
                    return value;
                case Delegate _:
                    return null;
                case UnityEvent unityEvent:
                    return unityEvent.CopyPersistent(map);
                case Array array:
                    var newArray = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
                    for (int i = 0; i < array.Length; i++) newArray.SetValue(Copy(array.GetValue(i), map), i);
                    return newArray;
                case IList list when value.GetType().IsGenericType:
                    var newList = (IList)Activator.CreateInstance(value.GetType());
                    foreach (var item in list) newList.Add(Copy(item, map));
                    return newList;
            }
            var type = value.GetType();
            // A value whose type is not marked [Serializable] is returned as it is, so the
            // original and the copy share one instance. Unity does not copy such a field of a
            // script at all; the new component keeps what its own initialisation sets. Unity does
            // copy UnityEvent<T0> events and EventTrigger entries, which are shared here.
            if (type.IsPrimitive || type.IsEnum || !type.IsSerializable) return value;
            object copy = type.IsValueType ? value : System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(type);
            foreach (var field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
            {
                if (!field.IsStatic) field.SetValue(copy, Copy(field.GetValue(value), map));
            }
            return copy;
        }
    }
}
