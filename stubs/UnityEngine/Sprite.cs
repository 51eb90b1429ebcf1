// Stand-in for UnityEngine.Sprite (engine host, not rebuilt): a named blank placeholder; nothing is drawn.
namespace UnityEngine
{
    public sealed class Sprite : Object
    {
    }
}
