// Stand-in for UnityEditor.Events.UnityEventTools (engine host, not rebuilt): the inspector's way of
// writing a persistent listener into a scene or prefab, used where player/Scene.cs stands in for them.
using UnityEngine.Events;

namespace UnityEditor.Events
{
    public static class UnityEventTools
    {
        public static void AddPersistentListener(UnityEvent unityEvent, UnityAction call) => unityEvent.AddPersistentListener(call);
    }
}
