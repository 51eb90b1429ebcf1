// Stand-in for UnityEngine.Sprite (engine host, not rebuilt): a named blank placeholder; nothing is drawn.
namespace UnityEngine
{
    public sealed class Sprite : Object
    {
        /// <summary>A placeholder sprite has no bones.</summary>
        public U2D.SpriteBone[] GetBones() => new U2D.SpriteBone[0];
    }
}
