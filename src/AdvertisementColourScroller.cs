/*
 * Cycles a character through a list of appearance schemes set in the inspector, applying each one
 * in turn through AppearanceManager without saving. Start first fills empty colour lists in every
 * scheme from the defaults of each item's colourable layers, then applies scheme 0. It then starts
 * a coroutine that, after an initial delay, moves to the next scheme at a fixed interval and wraps
 * back to 0. Applying a scheme turns each of its fifteen slots into a SavedAppearance or a removal
 * request, sends the removals before the configured items, and tints two body sprites from the
 * head's first colour. Colours are stored as Unity Colors and converted to HSV with hue in degrees
 * and saturation and value on a 0–100 scale.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Changes appearance colours in a predefined cycle of appearance setups
/// </summary>
public class AdvertisementColourScroller : MonoBehaviour
{
    [SerializeField] private AppearanceManager appearanceManager;
    [SerializeField] private SpriteRenderer bodyLayer1SpriteRenderer;
    [SerializeField] private SpriteRenderer bodyLayer2SpriteRenderer;
    /// <summary>
    /// Added to the head's skin HSV for the second body layer; hue wraps around 360, while
    /// saturation and value are clamped to 0–100.
    /// </summary>
    [SerializeField] private HSV bodyLayer2HSVOffset;

    /// <summary>
    /// One complete look with one field per slot; in ApplyScheme the three facial features and the
    /// three accessories map to slot indices 0, 1 and 2 of their type.
    /// </summary>
    [System.Serializable]
    public struct AppearanceScheme
    {
        public string schemeName;
        public SlotAppearance head;
        public SlotAppearance frontHair;
        public SlotAppearance backHair;
        public SlotAppearance eyes;
        public SlotAppearance eyebrows;
        public SlotAppearance leftPupil;
        public SlotAppearance rightPupil;
        public SlotAppearance mouth;
        public SlotAppearance facialFeature1;
        public SlotAppearance facialFeature2;
        public SlotAppearance facialFeature3;
        public SlotAppearance outfit;
        public SlotAppearance accessory1;
        public SlotAppearance accessory2;
        public SlotAppearance accessory3;

        /// <summary>
        /// Yields the fifteen slots in declaration order, which is also the order ApplyScheme
        /// processes them.
        /// </summary>
        public System.Collections.Generic.IEnumerable<SlotAppearance> GetAllSlots()
        {
            yield return head;
            yield return frontHair;
            yield return backHair;
            yield return eyes;
            yield return eyebrows;
            yield return leftPupil;
            yield return rightPupil;
            yield return mouth;
            yield return facialFeature1;
            yield return facialFeature2;
            yield return facialFeature3;
            yield return outfit;
            yield return accessory1;
            yield return accessory2;
            yield return accessory3;
        }
    }

    [System.Serializable]
    public struct SlotAppearance
    {
        /// <summary>
        /// An empty slot becomes a removal request for its type and index when the scheme is
        /// applied.
        /// </summary>
        [Tooltip("Leave null to remove this appearance slot")]
        public AppearanceItemData item;

        [HideInInspector] public AppearanceType expectedType;

        /// <summary>
        /// ProcessSlot ignores this value and uses the fixed index passed to it for each slot.
        /// </summary>
        [Tooltip("Slot index for this appearance (0-2 for multi-slot types)")]
        [HideInInspector] public int slotIndex;

        /// <summary>
        /// One entry per colourable layer of the item, in layer order; if left empty, it is filled
        /// from the layer defaults at start.
        /// </summary>
        public LabeledColor[] colors;

        public bool IsEmpty => item == null;
    }

    [System.Serializable]
    public struct LabeledColor
    {
        public string label; // e.g., "Primary", "Secondary", "Glasses"
        public Color color;
    }

    [SerializeField] private AppearanceScheme[] appearanceSchemes;

    [SerializeField] private float initialDelay = 3.0f;
    [SerializeField] private float colorChangeInterval = 1f;

    /// <summary>
    /// Starts at -1 and becomes 0 once Start applies the first scheme, so the coroutine's first
    /// step moves to scheme 1.
    /// </summary>
    private int currentSchemeIndex = -1;

    private void Start()
    {
        // With no schemes, nothing is applied and the coroutine is never started.
        if (appearanceSchemes == null || appearanceSchemes.Length == 0)
        {
            Debug.LogWarning("[AdvertisementColourScroller] No appearance schemes configured");
            return;
        }

        // Must run before the first ApplyScheme, because ProcessSlot skips any item with
        // colourable layers whose colours are still empty.
        InitializeAllSchemesWithDefaultColors();

        Debug.Log("[AdvertisementColourScroller] Initializing with appearance scheme 0");
        ApplyScheme(0);
        currentSchemeIndex = 0;

        StartCoroutine(ColorScrollRoutine());
    }

    private void InitializeAllSchemesWithDefaultColors()
    {
        for (int i = 0; i < appearanceSchemes.Length; i++)
        {
            // AppearanceScheme is a struct, so this is a copy; the ref calls fill the copy, and
            // the assignment at the end writes it back into the array.
            AppearanceScheme scheme = appearanceSchemes[i];

            // Initialize each slot's colors
            InitializeSlotColors(ref scheme.head);
            InitializeSlotColors(ref scheme.frontHair);
            InitializeSlotColors(ref scheme.backHair);
            InitializeSlotColors(ref scheme.eyes);
            InitializeSlotColors(ref scheme.eyebrows);
            InitializeSlotColors(ref scheme.leftPupil);
            InitializeSlotColors(ref scheme.rightPupil);
            InitializeSlotColors(ref scheme.mouth);
            InitializeSlotColors(ref scheme.facialFeature1);
            InitializeSlotColors(ref scheme.facialFeature2);
            InitializeSlotColors(ref scheme.facialFeature3);
            InitializeSlotColors(ref scheme.outfit);
            InitializeSlotColors(ref scheme.accessory1);
            InitializeSlotColors(ref scheme.accessory2);
            InitializeSlotColors(ref scheme.accessory3);

            appearanceSchemes[i] = scheme;
        }
    }

    /// <summary>
    /// Fills a slot's colours only when it has an item with layers and no colours yet. It gives one
    /// LabeledColor per layer with canChangeColor set, labelled by layer name and coloured from the
    /// layer's default HSV; an array already set in the inspector is left untouched.
    /// </summary>
    private void InitializeSlotColors(ref SlotAppearance slot)
    {
        if (slot.IsEmpty)
            return;

        if (slot.item.Appearance.layers == null)
            return;

        // Only initialize if colors array is empty
        if (slot.colors != null && slot.colors.Length > 0)
            return;

        // Count color-changeable layers
        int colorableLayerCount = 0;
        foreach (var layer in slot.item.Appearance.layers)
        {
            if (layer.canChangeColor)
                colorableLayerCount++;
        }

        if (colorableLayerCount == 0)
        {
            slot.colors = new LabeledColor[0];
            return;
        }

        // Create labeled colors array with defaults
        LabeledColor[] labeledColors = new LabeledColor[colorableLayerCount];
        // colorIndex advances only for colourable layers, so the array has no gaps; for example,
        // layers [colourable, fixed, colourable] fill entries 0 and 1.
        int colorIndex = 0;

        foreach (var layer in slot.item.Appearance.layers)
        {
            if (!layer.canChangeColor)
                continue;

            labeledColors[colorIndex] = new LabeledColor
            {
                label = !string.IsNullOrEmpty(layer.layerName) ? layer.layerName : "Unnamed Layer",
                color = HSVToColor(layer.defaultHSV)
            };
            colorIndex++;
        }

        slot.colors = labeledColors;
        Debug.Log($"[AdvertisementColourScroller] Initialized {colorableLayerCount} default colors for {slot.item.Appearance.name}");
    }

    private void ApplyScheme(int schemeIndex)
    {
        // An out-of-range index logs a warning and applies nothing.
        if (schemeIndex < 0 || schemeIndex >= appearanceSchemes.Length)
        {
            Debug.LogWarning($"[AdvertisementColourScroller] Invalid scheme index: {schemeIndex}");
            return;
        }

        AppearanceScheme scheme = appearanceSchemes[schemeIndex];

        List<SavedAppearance> toApply = new List<SavedAppearance>();
        // Removals are collected as type-and-index pairs because an empty slot has no item to take
        // a type from.
        List<(AppearanceType type, int slotIndex)> toRemove = new List<(AppearanceType, int)>();

        // Process each slot
        ProcessSlot(ref scheme.head, AppearanceType.Head, 0, toApply, toRemove);
        ProcessSlot(ref scheme.frontHair, AppearanceType.HairFront, 0, toApply, toRemove);
        ProcessSlot(ref scheme.backHair, AppearanceType.HairBack, 0, toApply, toRemove);
        ProcessSlot(ref scheme.eyes, AppearanceType.Eyes, 0, toApply, toRemove);
        ProcessSlot(ref scheme.eyebrows, AppearanceType.Eyebrows, 0, toApply, toRemove);
        ProcessSlot(ref scheme.leftPupil, AppearanceType.LeftPupil, 0, toApply, toRemove);
        ProcessSlot(ref scheme.rightPupil, AppearanceType.RightPupil, 0, toApply, toRemove);
        ProcessSlot(ref scheme.mouth, AppearanceType.Mouth, 0, toApply, toRemove);
        ProcessSlot(ref scheme.facialFeature1, AppearanceType.FaceFeature, 0, toApply, toRemove);
        // The second and third facial features use slot indices 1 and 2 of the same type; the
        // accessories below follow the same pattern.
        ProcessSlot(ref scheme.facialFeature2, AppearanceType.FaceFeature, 1, toApply, toRemove);
        ProcessSlot(ref scheme.facialFeature3, AppearanceType.FaceFeature, 2, toApply, toRemove);
        ProcessSlot(ref scheme.outfit, AppearanceType.Outfit, 0, toApply, toRemove);
        ProcessSlot(ref scheme.accessory1, AppearanceType.Accessory, 0, toApply, toRemove);
        ProcessSlot(ref scheme.accessory2, AppearanceType.Accessory, 1, toApply, toRemove);
        ProcessSlot(ref scheme.accessory3, AppearanceType.Accessory, 2, toApply, toRemove);

        // Remove empty slots
        foreach (var (type, slotIndex) in toRemove)
        {
            Debug.Log($"[AdvertisementColourScroller] Removing {type} at slot {slotIndex}");
            // A removal is expressed as a save named "None" with no layer colours, sent through
            // the same SetActiveAppearanceNoSave call as normal items.
            SavedAppearance emptySave = new SavedAppearance
            {
                appearanceType = type,
                appearanceName = "None",
                slotIndex = slotIndex,
                layersHSV = new HSV[0]
            };
            appearanceManager.SetActiveAppearanceNoSave(emptySave);
        }

        // Apply configured slots
        foreach (var save in toApply)
        {
            // Configured items are sent only after all removals have been sent.
            appearanceManager.SetActiveAppearanceNoSave(save);
        }

        // Runs after the slots, using the scheme's head colours; an empty head, or one with no
        // colours, leaves the body sprites as they were.
        ApplyBodySkinTintFromHead(scheme.head);
    }

    private void ApplyBodySkinTintFromHead(SlotAppearance headSlot)
    {
        if (headSlot.IsEmpty || headSlot.colors == null || headSlot.colors.Length == 0)
            return;

        // Only the head's first colour is used as the skin tone.
        HSV skinHSV = ColorToHSV(headSlot.colors[0].color);

        if (bodyLayer1SpriteRenderer != null)
        {
            // Dividing by 360 and 100 returns to Unity's 0–1 ranges; for example, hue 180,
            // saturation 50 and value 100 become 0.5, 0.5 and 1.
            bodyLayer1SpriteRenderer.color = Color.HSVToRGB(
                skinHSV.h / 360f,
                skinHSV.s / 100f,
                skinHSV.v / 100f
            );
        }

        if (bodyLayer2SpriteRenderer != null)
        {
            // The C# remainder keeps the sign of the left operand, so a negative result needs 360
            // added. For example, 10 + (-30) gives -20, which becomes 340, while 350 + 20 gives
            // 370 % 360 = 10.
            float h2 = (skinHSV.h + bodyLayer2HSVOffset.h) % 360f;
            if (h2 < 0f) h2 += 360f;

            // Example: a saturation of 90 plus an offset of 20 is clamped to 100.
            float s2 = Mathf.Clamp(skinHSV.s + bodyLayer2HSVOffset.s, 0f, 100f);
            float v2 = Mathf.Clamp(skinHSV.v + bodyLayer2HSVOffset.v, 0f, 100f);

            bodyLayer2SpriteRenderer.color = Color.HSVToRGB(
                h2 / 360f,
                s2 / 100f,
                v2 / 100f
            );
        }
    }

    /// <summary>
    /// Converts one scheme slot into either a removal request for the given type and index, or a
    /// SavedAppearance. The SavedAppearance holds the item's type and name, the slot index passed
    /// by the caller and one HSV per stored colour.
    /// </summary>
    private void ProcessSlot(ref SlotAppearance slot, AppearanceType expectedType, int defaultSlotIndex, List<SavedAppearance> toApply, List<(AppearanceType, int)> toRemove)
    {
        if (slot.IsEmpty)
        {
            // Remove this appearance slot
            toRemove.Add((expectedType, defaultSlotIndex));
            return;
        }

        // Expected colors saved in the database is the same as the number of layers that can change color.
        int expectedColorCount = 0;
        // The colourable layers are counted the same way as in InitializeSlotColors, which lets an
        // item whose colour list was never filled be detected.
        if (slot.item.Appearance.layers != null)
        {
            foreach (var layer in slot.item.Appearance.layers)
            {
                if (layer.canChangeColor)
                    expectedColorCount++;
            }
        }

        if (expectedColorCount > 0)
        {
            // This appearance uses color, so the colors array must have been initialized
            if (slot.colors == null || slot.colors.Length == 0)
            {
                Debug.LogWarning($"[AdvertisementColourScroller] Slot has item but no colors (should have been initialized): {slot.item.Appearance.name}");
                // Nothing is added to either list for this slot, so this call sends nothing for
                // it.
                return;
            }
        }

        // Convert colors to HSV (will be empty array if no color-changeable layers)
        HSV[] layersHSV = new HSV[slot.colors?.Length ?? 0];
        for (int i = 0; i < slot.colors.Length; i++)
        {
            layersHSV[i] = ColorToHSV(slot.colors[i].color);
        }

        // The type comes from the item itself, while removals use the type passed in by
        // ApplyScheme.
        SavedAppearance save = new SavedAppearance
        {
            appearanceType = slot.item.Appearance.type,
            appearanceName = slot.item.Appearance.name,
            slotIndex = defaultSlotIndex,
            layersHSV = layersHSV
        };

        toApply.Add(save);
    }

    /// <summary>
    /// Checks the schemes array on every step and stops if it is empty.
    /// </summary>
    private IEnumerator ColorScrollRoutine()
    {
        yield return new WaitForSeconds(initialDelay);

        while (true)
        {
            if (appearanceSchemes == null || appearanceSchemes.Length == 0)
                yield break;

            // Example: three schemes give 1, 2, 0, 1 and so on; with a single scheme the index
            // stays 0 and the same scheme is reapplied each interval.
            int nextSchemeIndex = (currentSchemeIndex + 1) % appearanceSchemes.Length;

            Debug.Log($"[AdvertisementColourScroller] Swapping to scheme {nextSchemeIndex}");
            ApplyScheme(nextSchemeIndex);
            currentSchemeIndex = nextSchemeIndex;

            yield return new WaitForSeconds(colorChangeInterval);
        }
    }

    private Color HSVToColor(HSV hsv)
    {
        return Color.HSVToRGB(hsv.h / 360f, hsv.s / 100f, hsv.v / 100f);
    }

    /// <summary>
    /// Unity returns hue, saturation and value in 0–1; scaling to degrees and 0–100 matches the HSV
    /// format that HSVToColor reads from the layer defaults.
    /// </summary>
    private HSV ColorToHSV(Color color)
    {
        Color.RGBToHSV(color, out float h, out float s, out float v);
        return new HSV
        {
            h = h * 360f,
            s = s * 100f,
            v = v * 100f
        };
    }
}
