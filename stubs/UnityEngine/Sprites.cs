// Stand-in for the engine's 2D sprite parts (renderer, not rebuilt): SpriteRenderer and SpriteMask
// keep the state the game sets and draw nothing; sorting layers and object layers take any name.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum SpriteMaskInteraction
    {
        None,
        VisibleInsideMask,
        VisibleOutsideMask
    }

    public class Material : Object
    {
        private readonly Dictionary<string, float> floats = new Dictionary<string, float>();

        public Material(Material source)
        {
            name = source?.name;
            if (source != null) floats = new Dictionary<string, float>(source.floats);
        }

        public void SetFloat(string propertyName, float value) => floats[propertyName] = value;
    }

    public abstract class Renderer : Component
    {
        public bool enabled { get; set; } = true;
        public Material material { get; set; }
        public string sortingLayerName { get; set; } = "Default";
        public int sortingOrder { get; set; }
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
        public SpriteMaskInteraction maskInteraction { get; set; }
    }

    public class SpriteMask : Behaviour
    {
        public enum MaskSource
        {
            Sprite,
            SupportedRenderers
        }

        public MaskSource maskSource { get; set; }
        public bool isCustomRangeActive { get; set; }
        public int frontSortingLayerID { get; set; }
        public int frontSortingOrder { get; set; }
        public int backSortingLayerID { get; set; }
        public int backSortingOrder { get; set; }
    }

    public static class SortingLayer
    {
        private static readonly List<string> names = new List<string> { "Default" };

        /// <summary>
        /// Any name is added here and gets its list position as the ID; Unity gives IDs only to
        /// sorting layers defined in the project.
        /// </summary>
        public static int NameToID(string name)
        {
            if (!names.Contains(name)) names.Add(name);
            return names.IndexOf(name);
        }
    }

    public static class LayerMask
    {
        private static readonly List<string> names = new List<string> { "Default" };

        /// <summary>
        /// Any new name gets the next layer number in this stub; Unity returns -1 for a layer name
        /// not defined in the project.
        /// </summary>
        public static int NameToLayer(string layerName)
        {
            if (string.IsNullOrEmpty(layerName)) return -1;
            if (!names.Contains(layerName)) names.Add(layerName);
            return names.IndexOf(layerName);
        }
    }
}

namespace UnityEngine.U2D
{
    public struct SpriteBone
    {
        public string name { get; set; }
    }
}

namespace UnityEngine.U2D.Animation
{
    /// <summary>Binds a sprite to bones; nothing is deformed.</summary>
    public class SpriteSkin : Behaviour
    {
        public Transform rootBone { get; private set; }
        public Transform[] boneTransforms { get; private set; }

        public void SetRootBone(Transform rootBone) => this.rootBone = rootBone;

        public void SetBoneTransforms(Transform[] boneTransforms) => this.boneTransforms = boneTransforms;
    }
}
