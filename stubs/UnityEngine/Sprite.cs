// Stand-in for UnityEngine.Sprite (engine host, not rebuilt): a named blank placeholder; nothing is drawn.
namespace UnityEngine
{
    public sealed class Sprite : Object
    {
        public Texture2D texture { get; private set; }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) =>
            new Sprite { texture = texture, name = texture.name };

        /// <summary>A placeholder sprite has no bones.</summary>
        public U2D.SpriteBone[] GetBones() => new U2D.SpriteBone[0];
    }
}
