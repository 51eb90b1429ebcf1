/*
 * Builds and maintains a skinned 2D character from appearance data. For each appearance event from
 * the AppearanceManager, it either spawns one GameObject per appearance layer under the root bone,
 * recolours the layers already spawned, or destroys them. Spawned objects are tracked per (type,
 * slot) in appearanceMapping, whose entries also hold the sorting layer name used when spawning.
 * Layers flagged as masks get a SpriteMask limited to the target type's sorting range. activeMasks
 * and previousMasks record which types each slot masks, so unloading and respawning can show or
 * hide those targets. Initialise must run first, because it subscribes the handlers, seeds the
 * mapping and caches the bone hierarchy that SpriteSkin binding reads.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.U2D;
using UnityEngine.U2D.Animation;

/// <summary>
/// Being a serialisable plain class, its fields are set through the inspector of the object that
/// holds it, and it does nothing until Initialise is called.
/// </summary>
[System.Serializable]
public class SetAppearanceSprites
{
    /// <summary>
    /// Parent of every spawned sprite object, root bone handed to each SpriteSkin, and the start of
    /// the depth-first walk that fills boneCache; when null, no bone cache is built.
    /// </summary>
    [SerializeField]
    private Transform rootBone;

    /// <summary>
    /// Unity layer name, converted with LayerMask.NameToLayer for each spawned object, so it has to
    /// exist in the project's layer settings.
    /// </summary>
    [SerializeField]
    private string characterObjectLayerName;

    /// <summary>
    /// Optional; when null, the spawned SpriteRenderers keep the material they get on creation.
    /// </summary>
    [SerializeField]
    private Material defaultSpriteMaterial;

    /// <summary>
    /// Sorting layer names per appearance type. They are copied into the mapping entries when
    /// Initialise runs and are also returned by GetDefaultLayerNameForType, so each must match a
    /// sorting layer defined in the project.
    /// </summary>
    [SerializeField]
    private string headLayerName = "Head";
    [SerializeField]
    private string hairFrontLayerName = "Hair_Front";
    [SerializeField]
    private string hairBackLayerName = "Hair_Back";
    [SerializeField]
    private string eyesLayerName = "Eyes";
    [SerializeField]
    private string pupilsLayerName = "Pupils";
    [SerializeField]
    private string leftPupilLayerName = "Left_Pupil";
    [SerializeField]
    private string rightPupilLayerName = "Right_Pupil";
    [SerializeField]
    private string eyebrowsLayerName = "Eyebrows";
    [SerializeField]
    private string mouthLayerName = "Mouth";
    [SerializeField]
    private string outfitFrontLayerName = "Outfit_Front";
    [SerializeField]
    private string outfitBackLayerName = "Outfit_Back";
    [SerializeField]
    private string accessoryLayerName = "Accessory";
    [SerializeField]
    private string faceFeatureLayerName = "Face_Feature";
    [SerializeField]
    private string behindHeadLayerName = "Behind_Head";
    [SerializeField]
    private string behindHairBackLayerName = "Behind_Hair_Back";
    [SerializeField]
    private string behindHairFrontLayerName = "Behind_Hair_Front";

    /// <summary>
    /// Spawned-object record per (type, slot). Initialise seeds sixteen keys: slot 0 for ten
    /// single-slot types, plus slots 0 to 2 for FaceFeature and Accessory. Other keys are added by
    /// SpawnAppearanceLayers on first use. Entries are reset on unload, never removed.
    /// </summary>
    private Dictionary<(AppearanceType, int), SpawnedAppearanceLayerCache> appearanceMapping = new Dictionary<(AppearanceType, int), SpawnedAppearanceLayerCache>();
    /// <summary>
    /// For each "Type.Name" key, holds the indices of the colour-changeable layers, in order. A map
    /// is built on the first request for its key and is not removed here, so later requests reuse
    /// it.
    /// </summary>
    private Dictionary<string, int[]> changeableColorMapCache = new Dictionary<string, int[]>();
    /// <summary>
    /// For each spawned (type, slot), holds the distinct types its mask layers target; an empty
    /// list is stored when it has none. UnloadAppearance removes the entry.
    /// </summary>
    private Dictionary<(AppearanceType, int), List<AppearanceType>> activeMasks = new Dictionary<(AppearanceType, int), List<AppearanceType>>();

    /// <summary>
    /// Snapshot of a slot's activeMasks list, taken at unload. The next spawn for the same key
    /// compares against it in CheckAndHandleOrphanedMaskedTypes and then removes it. A slot
    /// unloaded to "None" keeps its snapshot until something is spawned there again.
    /// </summary>
    private Dictionary<(AppearanceType, int), List<AppearanceType>> previousMasks = new Dictionary<(AppearanceType, int), List<AppearanceType>>();

    /// <summary>
    /// This is a struct, so TryGetValue hands back a copy, and field changes only stick once the
    /// copy is written back to appearanceMapping, as SpawnAppearanceLayers and UnloadAppearance do.
    /// layerName is the sorting layer for sprites that do not override it. appearanceName is empty
    /// when nothing is spawned. spawnedObjects follows the order of the appearance's layers.
    /// </summary>
    private struct SpawnedAppearanceLayerCache
    {
        public string layerName;
        public string appearanceName;
        public int slotIndex;
        public List<GameObject> spawnedObjects;

        public SpawnedAppearanceLayerCache(string layerName, string appearanceName, int slotIndex, List<GameObject> spawnedObjects)
        {
            this.layerName = layerName;
            this.appearanceName = appearanceName;
            this.slotIndex = slotIndex;
            this.spawnedObjects = spawnedObjects;
        }
    }

    /// <summary>
    /// Maps bone names to transforms for everything under rootBone. It stays null when rootBone is
    /// unset, and then GetBoneTransformsForSprite returns null for every sprite.
    /// </summary>
    private Dictionary<string, Transform> boneCache;
    private AppearanceManager appearanceManager;

    /// <summary>
    /// Call this once: each call adds both handlers to the manager's events again and reseeds
    /// appearanceMapping with empty entries.
    /// </summary>
    public void Initialise(AppearanceManager _appearanceManager)
    {
        appearanceManager = _appearanceManager;

        appearanceManager.OnUpdateActiveAppearance += LoadAppearance;
        appearanceManager.OnUpdateColors += OnUpdateColors;
        InitializeAppearanceMapping();

        // Without a root bone, boneCache stays null, so each spawned SpriteSkin is left disabled
        // and its sprite renders unskinned.
        if (rootBone != null)
        {
            boneCache = new Dictionary<string, Transform>();
            CacheBoneHierarchy(rootBone);
        }
    }

    /// <summary>
    /// Seeds one entry per slot the class handles, pairing each key with its configured sorting
    /// layer name, an empty appearance name and an empty object list. FaceFeature and Accessory
    /// share one sorting layer name across their three slots and are told apart by sorting order
    /// instead.
    /// </summary>
    private void InitializeAppearanceMapping()
    {
        appearanceMapping[(AppearanceType.Head, 0)] = new SpawnedAppearanceLayerCache(headLayerName, "", 0, new List<GameObject>());
        appearanceMapping[(AppearanceType.HairFront, 0)] = new SpawnedAppearanceLayerCache(hairFrontLayerName, "", 0, new List<GameObject>());
        appearanceMapping[(AppearanceType.HairBack, 0)] = new SpawnedAppearanceLayerCache(hairBackLayerName, "", 0, new List<GameObject>());
        appearanceMapping[(AppearanceType.Eyes, 0)] = new SpawnedAppearanceLayerCache(eyesLayerName, "", 0, new List<GameObject>());
        appearanceMapping[(AppearanceType.Pupils, 0)] = new SpawnedAppearanceLayerCache(pupilsLayerName, "", 0, new List<GameObject>());
        appearanceMapping[(AppearanceType.LeftPupil, 0)] = new SpawnedAppearanceLayerCache(leftPupilLayerName, "", 0, new List<GameObject>());
        appearanceMapping[(AppearanceType.RightPupil, 0)] = new SpawnedAppearanceLayerCache(rightPupilLayerName, "", 0, new List<GameObject>());
        appearanceMapping[(AppearanceType.Eyebrows, 0)] = new SpawnedAppearanceLayerCache(eyebrowsLayerName, "", 0, new List<GameObject>());
        appearanceMapping[(AppearanceType.Mouth, 0)] = new SpawnedAppearanceLayerCache(mouthLayerName, "", 0, new List<GameObject>());
        appearanceMapping[(AppearanceType.Outfit, 0)] = new SpawnedAppearanceLayerCache(outfitFrontLayerName, "", 0, new List<GameObject>());
        appearanceMapping[(AppearanceType.FaceFeature, 0)] = new SpawnedAppearanceLayerCache(faceFeatureLayerName, "", 0, new List<GameObject>());
        appearanceMapping[(AppearanceType.FaceFeature, 1)] = new SpawnedAppearanceLayerCache(faceFeatureLayerName, "", 1, new List<GameObject>());
        appearanceMapping[(AppearanceType.FaceFeature, 2)] = new SpawnedAppearanceLayerCache(faceFeatureLayerName, "", 2, new List<GameObject>());
        appearanceMapping[(AppearanceType.Accessory, 0)] = new SpawnedAppearanceLayerCache(accessoryLayerName, "", 0, new List<GameObject>());
        appearanceMapping[(AppearanceType.Accessory, 1)] = new SpawnedAppearanceLayerCache(accessoryLayerName, "", 1, new List<GameObject>());
        appearanceMapping[(AppearanceType.Accessory, 2)] = new SpawnedAppearanceLayerCache(accessoryLayerName, "", 2, new List<GameObject>());
    }

    /// <summary>
    /// Handles one saved slot from the manager. The name "None" unloads the slot, and an unknown
    /// "Type.Name" key is ignored. Otherwise the layers are respawned when the slot has no entry,
    /// holds a different appearance or has nothing spawned. In the remaining case, only the colours
    /// of the existing renderers are rewritten, without destroying or rebuilding objects.
    /// </summary>
    public void LoadAppearance(SavedAppearance savedAppearance)
    {
        AppearanceType type = savedAppearance.appearanceType;
        int slotIndex = savedAppearance.slotIndex;

        // This check comes before the slot clamping below, so a clear for an out-of-range
        // accessory or face-feature slot uses the raw index and finds no mapping entry.
        if (savedAppearance.appearanceName == "None")
        {
            ClearAppearanceSprites(type, slotIndex);
            return;
        }


        // Only Accessory and FaceFeature have slots 1 and 2, and an index outside 0..2 falls back
        // to slot 0. For example, slot 5 replaces whatever is in slot 0. Other types keep the
        // index as given.
        if (type == AppearanceType.Accessory)
        {
            if (slotIndex < 0 || slotIndex > 2)
            {
                slotIndex = 0;
            }
        }

        if (type == AppearanceType.FaceFeature)
        {
            if (slotIndex < 0 || slotIndex > 2)
            {
                slotIndex = 0;
            }
        }

        // The key is the enum name, a dot and the appearance name, the same format the manager's
        // appearanceDict and the colour-map cache use.
        string dictKey = $"{type}.{savedAppearance.appearanceName}";
        Appearance? appearanceNullable = GetAppearanceFromDict(dictKey);

        if (!appearanceNullable.HasValue)
        {
            return;
        }

        HSV[] layersHSV = savedAppearance.layersHSV;
        var key = (type, slotIndex);

        // A key outside the seeded set, such as a non-zero slot for a single-slot type, has no
        // entry yet. SpawnAppearanceLayers then creates one with the type's default sorting layer.
        if (!appearanceMapping.TryGetValue(key, out var spawnedCache))
        {
            SpawnAppearanceLayers(appearanceNullable.Value, layersHSV, slotIndex);
            // Each respawn path ends by cycling every enabled SpriteSkin in the mapping, not only
            // the new ones.
            RebindAllSprites();
            return;
        }

        // Unloading first destroys the old objects and snapshots their masks into previousMasks.
        // The spawn then compares against that snapshot to show or hide the types the old
        // appearance masked.
        if (spawnedCache.appearanceName != appearanceNullable.Value.name)
        {
            UnloadAppearance(type, slotIndex);
            SpawnAppearanceLayers(appearanceNullable.Value, layersHSV, slotIndex);
            RebindAllSprites();
            return;
        }

        // Covers an entry whose stored name matches but whose list is empty, for instance an
        // appearance with no layers.
        if (spawnedCache.spawnedObjects.Count == 0)
        {
            SpawnAppearanceLayers(appearanceNullable.Value, layersHSV, slotIndex);
            RebindAllSprites();
            return;
        }

        // Recolour path: the same appearance is already spawned, so colours are recomputed in
        // layer order and written to the existing renderers. hsvIndex has to start at 0 and be
        // shared across the whole loop, because CalculateLayerColor consumes one HSV entry per
        // colour-changeable layer.
        AppearanceLayer[] layers = appearanceNullable.Value.layers;

        int hsvIndex = 0;
        string dictKeyForMap = $"{type}.{appearanceNullable.Value.name}";
        int[] colorMap = GetOrBuildChangeableColorIndexMap(dictKeyForMap, layers);

        // The loop is bounded by both counts, so extra layers or extra objects are ignored instead
        // of being indexed out of range.
        for (int i = 0; i < layers.Length && i < spawnedCache.spawnedObjects.Count; i++)
        {
            GameObject spriteObj = spawnedCache.spawnedObjects[i];
            if (spriteObj == null)
            {
                continue;
            }

            SpriteRenderer spriteRenderer = spriteObj.GetComponent<SpriteRenderer>();
            if (spriteRenderer == null)
            {
                continue;
            }

            Color col = CalculateLayerColor(layers[i], layers, layersHSV, ref hsvIndex, colorMap);

            // A mask layer that should not be seen is made fully transparent instead of disabled,
            // so its renderer stays in place as the mask's source.
            if (layers[i].createsMask && !layers[i].isMaskVisible)
            {
                col.a = 0;
            }

            spriteRenderer.color = col;
        }
    }

    /// <summary>
    /// Recolours the slot the manager reports as active for this type, using the given HSV array
    /// instead of saved values. It returns without effect when that slot has no entry, has nothing
    /// spawned, or its appearance name no longer resolves. It never spawns, so colours sent before
    /// a load change nothing.
    /// </summary>
    private void OnUpdateColors(AppearanceType type, HSV[] colors)
    {
        // The slot comes from the manager's ActiveSlotIndex, not from the event arguments.
        int slotIndex = appearanceManager.ActiveSlotIndex;
        var key = (type, slotIndex);

        if (!appearanceMapping.TryGetValue(key, out var spawnedCache))
        {
            return;
        }

        if (spawnedCache.spawnedObjects.Count == 0)
        {
            return;
        }

        string dictKey = $"{type}.{spawnedCache.appearanceName}";
        Appearance? appearanceNullable = GetAppearanceFromDict(dictKey);

        if (!appearanceNullable.HasValue)
        {
            return;
        }

        AppearanceLayer[] layers = appearanceNullable.Value.layers;

        // Uses the same "Type.Name" key format as LoadAppearance and SpawnAppearanceLayers, so all
        // three share one cached map per appearance.
        int[] colorMap = GetOrBuildChangeableColorIndexMap(dictKey, layers);

        int hsvIndex = 0;

        for (int i = 0; i < layers.Length && i < spawnedCache.spawnedObjects.Count; i++)
        {
            GameObject spriteObj = spawnedCache.spawnedObjects[i];

            if (spriteObj == null)
            {
                continue;
            }

            SpriteRenderer spriteRenderer = spriteObj.GetComponent<SpriteRenderer>();

            if (spriteRenderer == null)
            {
                continue;
            }

            Color col = CalculateLayerColor(layers[i], layers, colors, ref hsvIndex, colorMap);

            if (layers[i].createsMask && !layers[i].isMaskVisible)
            {
                col.a = 0;
            }

            spriteRenderer.color = col;
        }
    }

    /// <summary>
    /// Wraps the manager's dictionary lookup so that a missing key becomes null instead of a
    /// default Appearance value.
    /// </summary>
    private Appearance? GetAppearanceFromDict(string dictKey)
    {
        if (appearanceManager.appearanceDict.TryGetValue(dictKey, out Appearance val))
        {
            return val;
        }

        return null;
    }

    /// <summary>
    /// Lists, in order, the indices of layers whose colour can change; position k in the result is
    /// the layer that receives the k-th HSV entry. Example: canChangeColor flags [true, false,
    /// true, false] give [0, 2], so layer 2 takes layersHSV[1].
    /// </summary>
    private int[] BuildChangeableColorIndexMap(AppearanceLayer[] layers)
    {
        List<int> map = new List<int>();

        for (int i = 0; i < layers.Length; i++)
        {
            if (layers[i].canChangeColor)
            {
                map.Add(i);
            }
        }

        return map.ToArray();
    }

    /// <summary>
    /// Memoises the map per key. The layers argument is only read on a miss, so a later call with
    /// different layers under the same key gets the first map.
    /// </summary>
    private int[] GetOrBuildChangeableColorIndexMap(string dictKey, AppearanceLayer[] layers)
    {
        if (changeableColorMapCache.TryGetValue(dictKey, out int[] cached))
        {
            return cached;
        }

        int[] map = BuildChangeableColorIndexMap(layers);
        changeableColorMapCache[dictKey] = map;
        return map;
    }

    /// <summary>
    /// Returns white for a layer that is neither colour-changeable nor auto-offset, so its sprite
    /// keeps its own colours. HSV values use degrees 0 to 360 and percentages 0 to 100, scaled to
    /// the 0 to 1 range Color.HSVToRGB expects. For example, h 180, s 50, v 100 become 0.5, 0.5, 1.
    /// </summary>
    private Color CalculateLayerColor(AppearanceLayer layer, AppearanceLayer[] allLayers, HSV[] layersHSV, ref int hsvIndex, int[] changeableColorMap)
    {
        Color col = Color.white;

        if (layer.canChangeColor)
        {
            // Running out of entries is not an error: with two HSV values and three changeable
            // layers, the third layer uses its own defaultHSV.
            HSV hsv = hsvIndex < layersHSV.Length ? layersHSV[hsvIndex] : layer.defaultHSV;
            col = Color.HSVToRGB(hsv.h / 360.0f, hsv.s / 100.0f, hsv.v / 100.0f);
            hsvIndex++;
        }
        else if (layer.autoOffsetHSV)
        {
            // baseLayerIndex counts colour-changeable layers, not raw layer indices. It is mapped
            // through changeableColorMap to find the source layer, and the same number indexes
            // layersHSV directly. Example: map [0, 2] and baseLayerIndex 1 give source layer 2 and
            // base colour layersHSV[1]. Auto-offset layers read an HSV entry but do not advance
            // hsvIndex.
            int desiredIndex = layer.baseLayerIndex;
            int resolvedSourceLayerIndex = -1;

            if (desiredIndex >= 0 && desiredIndex < changeableColorMap.Length)
            {
                resolvedSourceLayerIndex = changeableColorMap[desiredIndex];
            }

            HSV baseHSV;

            // The base colour falls back in this order: the supplied HSV for that changeable slot,
            // then the source layer's defaultHSV, then this layer's own defaultHSV when the index
            // fits neither.
            if (desiredIndex >= 0 && desiredIndex < layersHSV.Length)
            {
                baseHSV = layersHSV[desiredIndex];
            }
            else if (resolvedSourceLayerIndex >= 0 && resolvedSourceLayerIndex < allLayers.Length)
            {
                baseHSV = allLayers[resolvedSourceLayerIndex].defaultHSV;
            }
            else
            {
                baseHSV = layer.defaultHSV;
            }

            // The C# % operator keeps the sign of the dividend, so a negative hue is wrapped back
            // up. Base 10 plus offset -30 gives -20, then 340; base 350 plus 20 gives 370 % 360 =
            // 10.
            float newHue = (baseHSV.h + layer.offsetHSV.h) % 360.0f;

            if (newHue < 0.0f)
            {
                newHue += 360.0f;
            }

            // Saturation and value are clamped instead of wrapped: 90 plus 20 gives 100, and 10
            // minus 30 gives 0.
            float newSat = Mathf.Clamp(baseHSV.s + layer.offsetHSV.s, 0.0f, 100.0f);
            float newVal = Mathf.Clamp(baseHSV.v + layer.offsetHSV.v, 0.0f, 100.0f);

            col = Color.HSVToRGB(newHue / 360.0f, newSat / 100.0f, newVal / 100.0f);
        }

        return col;
    }

    /// <summary>
    /// Creates one GameObject per layer under rootBone, with a SpriteRenderer and a SpriteSkin, and
    /// colours and sorts each one. It then records the objects in the (type, slot) entry and sets
    /// up masking both ways: existing masks aimed at this type are applied to it, and its own mask
    /// layers are applied to their targets. It neither unloads the slot's previous objects nor
    /// rebinds skins; LoadAppearance does both around this call.
    /// </summary>
    private void SpawnAppearanceLayers(Appearance appearance, HSV[] layersHSV, int slotIndex = 0)
    {
        AppearanceLayer[] layers = appearance.layers;
        List<GameObject> spawnedObjects = new List<GameObject>();

        int hsvIndex = 0;
        var key = (appearance.type, slotIndex);

        string dictKey = $"{appearance.type}.{appearance.name}";
        int[] colorMap = GetOrBuildChangeableColorIndexMap(dictKey, layers);

        for (int i = 0; i < layers.Length; i++)
        {
            Sprite sprite = layers[i].sprite;

            GameObject spriteObj = new GameObject(sprite.name);
            spriteObj.transform.SetParent(rootBone);
            spriteObj.layer = LayerMask.NameToLayer(characterObjectLayerName);

            SpriteRenderer spriteRenderer = spriteObj.AddComponent<SpriteRenderer>();
            spriteRenderer.sprite = sprite;

            if (defaultSpriteMaterial != null)
            {
                spriteRenderer.material = defaultSpriteMaterial;
            }

            string sortingLayerName;

            // The sorting layer is chosen in this order: the layer's own override, then the slot
            // entry's layerName, then the type's default name.
            if (layers[i].overrideSortLayer)
            {
                sortingLayerName = layers[i].sortingLayerName;
            }
            else if (appearanceMapping.TryGetValue(key, out var cachedLayer))
            {
                sortingLayerName = cachedLayer.layerName;
            }
            else
            {
                sortingLayerName = GetDefaultLayerNameForType(appearance.type);
            }

            spriteRenderer.sortingLayerName = sortingLayerName;
            // The sorting order is the type and slot base plus the layer's index, so layers stack
            // in array order inside the type's block. For example, layer 3 of an accessory in slot
            // 1 gets 11000 + 100 + 3 = 11103.
            spriteRenderer.sortingOrder = GetSortingOrderOffset(appearance.type, slotIndex) + i;

            Color col = CalculateLayerColor(layers[i], layers, layersHSV, ref hsvIndex, colorMap);

            if (layers[i].createsMask && !layers[i].isMaskVisible)
            {
                col.a = 0;
            }

            spriteRenderer.color = col;

            // Add SpriteSkin to the new sprite
            SpriteSkin spriteSkin = spriteObj.AddComponent<SpriteSkin>();
            spriteSkin.enabled = false; // Disable initially for proper setup
            spriteSkin.SetRootBone(rootBone);

            // Get bone transforms and set them
            Transform[] boneTransforms = GetBoneTransformsForSprite(sprite);
            // The skin is only enabled when every bone the sprite names was found; otherwise it
            // stays disabled.
            if (boneTransforms != null && boneTransforms.Length > 0)
            {
                spriteSkin.SetBoneTransforms(boneTransforms);
                spriteSkin.enabled = true; // Re-enable after bones are set
            }

            spawnedObjects.Add(spriteObj);
        }

        // Update or create cache entry
        if (appearanceMapping.TryGetValue(key, out var existingCache))
        {
            // The entry's layerName is left as it was, so a seeded slot keeps its configured
            // sorting layer while the object list and name are replaced.
            existingCache.spawnedObjects = spawnedObjects;
            existingCache.appearanceName = appearance.name;
            existingCache.slotIndex = slotIndex;
            appearanceMapping[key] = existingCache;
        }
        else
        {
            string defaultLayerName = GetDefaultLayerNameForType(appearance.type);
            appearanceMapping[key] = new SpawnedAppearanceLayerCache(defaultLayerName, appearance.name, slotIndex, spawnedObjects);
        }

        // Check if there are any existing masks that should affect this appearance type
        ApplyExistingMasksToAppearance(appearance.type);

        // Both mask passes run after the entry above is written, because they find renderers
        // through appearanceMapping. This pass records each target type once, even when several
        // layers mask the same type, though each such layer gets its own SpriteMask.
        List<AppearanceType> maskedTypes = new List<AppearanceType>();
        for (int i = 0; i < layers.Length && i < spawnedObjects.Count; i++)
        {
            if (layers[i].createsMask)
            {
                GameObject spriteObj = spawnedObjects[i];
                if (spriteObj != null)
                {
                    SpriteRenderer spriteRenderer = spriteObj.GetComponent<SpriteRenderer>();
                    if (spriteRenderer != null)
                    {
                        AppearanceType targetType = layers[i].maskedAppearanceType;
                        // Targets that spawn later are picked up by
                        // ApplyExistingMasksToAppearance, through the activeMasks entry written
                        // below.
                        ApplyMaskToAppearanceType(spriteRenderer, targetType);
                        if (!maskedTypes.Contains(targetType))
                        {
                            maskedTypes.Add(targetType);
                        }
                    }
                }
            }
        }

        // Update active masks tracking
        activeMasks[key] = maskedTypes;

        // Check if any previously masked appearance types are no longer being masked
        CheckAndHandleOrphanedMaskedTypes(key, maskedTypes);
    }

    // Method to check for orphaned masked appearance types
    private void CheckAndHandleOrphanedMaskedTypes((AppearanceType, int) cacheKey, List<AppearanceType> currentMaskedTypes)
    {
        // Check if we had previous mask info for this cache key
        if (!previousMasks.TryGetValue(cacheKey, out List<AppearanceType> previousTypes))
        {
            // Only a spawn that follows an unload of the same key has a snapshot. A first spawn
            // leaves the shown and hidden state as it is.
            return; // No previous masks to check
        }

        // Find appearance types that were masked before but are no longer
        foreach (var previousType in previousTypes)
        {
            // This is a type the old appearance masked but the new one does not. It is kept as is
            // while another slot still masks it; otherwise it is shown, or hidden for the pupil
            // types that ShouldBeVisibleWhenUnmasked rules out.
            if (!currentMaskedTypes.Contains(previousType))
            {
                if (IsStillMaskedByOtherAppearances(previousType))
                {
                    Debug.Log($"[SetAppearanceSprites] {cacheKey.Item1} no longer masks {previousType}, but other masks still exist. Keeping current state.");
                }
                else if (ShouldBeVisibleWhenUnmasked(previousType))
                {
                    Debug.Log($"[SetAppearanceSprites] {cacheKey.Item1} no longer masks {previousType} and no other masks exist. Showing {previousType}.");
                    ShowAppearanceType(previousType);
                }
                else
                {
                    Debug.Log($"[SetAppearanceSprites] {cacheKey.Item1} no longer masks {previousType} (e.g., eyes closed). Hiding {previousType}.");
                    HideAppearanceType(previousType);
                }
            }
        }

        // Types masked by this slot are re-enabled, since its unload or an earlier orphan pass may
        // have hidden them.
        foreach (var currentType in currentMaskedTypes)
        {
            Debug.Log($"[SetAppearanceSprites] {cacheKey.Item1} now masks {currentType} (restored mask source). Showing {currentType}.");
            ShowAppearanceType(currentType);
        }

        // Removing the snapshot means each unload is compared against at most one following spawn.
        previousMasks.Remove(cacheKey);
    }

    /// <summary>
    /// Hides every spawned object of the type in slots 0 to 2 by disabling renderers. Objects and
    /// mask settings are left intact, so ShowAppearanceType can restore them.
    /// </summary>
    private void HideAppearanceType(AppearanceType targetType)
    {
        // Special handle for generic "Pupils" type since it actually means both Left/Right
        if (targetType == AppearanceType.Pupils)
        {
            HideSingleAppearanceType(AppearanceType.LeftPupil);
            HideSingleAppearanceType(AppearanceType.RightPupil);
            return;
        }

        HideSingleAppearanceType(targetType);
    }

    private void HideSingleAppearanceType(AppearanceType targetType)
    {
        // Hide all appearance types of this type (all slots)
        for (int slot = 0; slot <= 2; slot++)
        {
            var key = (targetType, slot);
            // Slots without an entry are skipped, so a single-slot type normally touches only slot
            // 0.
            if (appearanceMapping.TryGetValue(key, out var cache))
            {
                foreach (GameObject spriteObj in cache.spawnedObjects)
                {
                    if (spriteObj != null)
                    {
                        SpriteRenderer spriteRenderer = spriteObj.GetComponent<SpriteRenderer>();
                        if (spriteRenderer != null)
                        {
                            spriteRenderer.enabled = false;
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Mirrors HideAppearanceType: it re-enables renderers for the type in slots 0 to 2 and expands
    /// Pupils to both pupil types.
    /// </summary>
    private void ShowAppearanceType(AppearanceType targetType)
    {
        // Special handle for generic "Pupils" type since it actually means both Left/Right
        if (targetType == AppearanceType.Pupils)
        {
            ShowSingleAppearanceType(AppearanceType.LeftPupil);
            ShowSingleAppearanceType(AppearanceType.RightPupil);
            return;
        }
        
        ShowSingleAppearanceType(targetType);
    }

    private void ShowSingleAppearanceType(AppearanceType targetType)
    {
        // Show all appearance types of this type (all slots)
        for (int slot = 0; slot <= 2; slot++)
        {
            var key = (targetType, slot);
            if (appearanceMapping.TryGetValue(key, out var cache))
            {
                foreach (GameObject spriteObj in cache.spawnedObjects)
                {
                    if (spriteObj != null)
                    {
                        SpriteRenderer spriteRenderer = spriteObj.GetComponent<SpriteRenderer>();
                        if (spriteRenderer != null)
                        {
                            spriteRenderer.enabled = true;
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Destroys the slot's objects and resets its entry after first undoing the masks this slot
    /// applied. The mask clean-up comes first because ClearMasksForAppearanceType resets the
    /// targets' maskInteraction and decides their visibility. The snapshot lets the next spawn of
    /// this key restore them. Called on an empty or unknown key, it does nothing.
    /// </summary>
    private void UnloadAppearance(AppearanceType appearanceType, int slotIndex = 0)
    {
        var key = (appearanceType, slotIndex);

        // Clean up active masks - but store the masked types first
        if (activeMasks.TryGetValue(key, out List<AppearanceType> maskedTypes))
        {
            // Store the masked types before clearing them
            previousMasks[key] = new List<AppearanceType>(maskedTypes);
            // Removed before the clears run, so IsStillMaskedByOtherAppearances finds only other
            // sources and a type no longer masked is shown or hidden at once.
            activeMasks.Remove(key);

            // Clear masks from the appearance types this appearance was masking
            foreach (AppearanceType maskedType in maskedTypes)
            {
                ClearMasksForAppearanceType(maskedType);
            }
        }

        if (appearanceMapping.TryGetValue(key, out var cache))
        {
            foreach (GameObject spriteObj in cache.spawnedObjects)
            {
                // Object.Destroy takes effect at the end of the frame, but the list is replaced
                // below, so any later lookup sees zero objects straight away.
                Object.Destroy(spriteObj);
            }
            cache.spawnedObjects = new List<GameObject>();
            cache.appearanceName = "";
            appearanceMapping[key] = cache;
        }
    }

    /// <summary>
    /// Unloads all three accessory slots one by one, so each slot's masks are undone before its
    /// objects go.
    /// </summary>
    public void ClearAllAccessories()
    {
        UnloadAppearance(AppearanceType.Accessory, 0);
        UnloadAppearance(AppearanceType.Accessory, 1);
        UnloadAppearance(AppearanceType.Accessory, 2);
    }

    /// <summary>
    /// Same as ClearAllAccessories, but for the three face-feature slots.
    /// </summary>
    public void ClearAllFaceFeatures()
    {
        UnloadAppearance(AppearanceType.FaceFeature, 0);
        UnloadAppearance(AppearanceType.FaceFeature, 1);
        UnloadAppearance(AppearanceType.FaceFeature, 2);
    }

    /// <summary>
    /// Only called for the name "None". The entry stays in appearanceMapping with an empty list, so
    /// a later load respawns into the same sorting layer.
    /// </summary>
    private void ClearAppearanceSprites(AppearanceType type, int slotIndex)
    {
        UnloadAppearance(type, slotIndex);
    }

    /// <summary>
    /// Each type gets a block of 1000 sorting orders, which SpawnAppearanceLayers adds to the layer
    /// index. The mask ranges cover base - 1 to base + 999. FaceFeature and Accessory add 100 per
    /// slot, so FaceFeature slot 2 starts at 10200, and each slot holds up to 100 layers before
    /// reaching the next slot's orders. Types not listed get 0.
    /// </summary>
    private int GetSortingOrderOffset(AppearanceType type, int slotIndex)
    {
        int baseOffset = 0;

        // Ordered sorting offsets (matches visual priority)
        // If you ever need accessories above face features, or accessories above eyes, or any slot change wherein they are able to have their order overlap. Edit things here!
        switch (type)
        {
            case AppearanceType.Head: baseOffset = 0; break;
            case AppearanceType.HairBack: baseOffset = 1000; break;
            case AppearanceType.HairFront: baseOffset = 2000; break;
            case AppearanceType.Eyes: baseOffset = 3000; break;
            case AppearanceType.Pupils: baseOffset = 4000; break;
            case AppearanceType.LeftPupil: baseOffset = 5000; break;
            case AppearanceType.RightPupil: baseOffset = 6000; break;
            case AppearanceType.Eyebrows: baseOffset = 7000; break;
            case AppearanceType.Mouth: baseOffset = 8000; break;
            case AppearanceType.Outfit: baseOffset = 9000; break;
            case AppearanceType.FaceFeature: baseOffset = 10000 + (slotIndex * 100); break;
            case AppearanceType.Accessory: baseOffset = 11000 + (slotIndex * 100); break;
            default: baseOffset = 0; break;
        }

        return baseOffset;
    }

    /// <summary>
    /// Maps each bone the sprite's skinning data names to the cached transform with that name,
    /// keeping the sprite's bone order, which SetBoneTransforms relies on. One missing name aborts
    /// with an error log and null. A sprite with no bones also yields null, and either way the
    /// caller leaves the SpriteSkin disabled.
    /// </summary>
    private Transform[] GetBoneTransformsForSprite(Sprite sprite)
    {
        if (sprite == null || boneCache == null)
        {
            return null;
        }

        SpriteBone[] bones = sprite.GetBones();
        if (bones == null || bones.Length == 0)
        {
            return null;
        }

        Transform[] boneTransforms = new Transform[bones.Length];

        for (int i = 0; i < bones.Length; i++)
        {
            string boneName = bones[i].name;

            if (boneCache.TryGetValue(boneName, out Transform boneTransform))
            {
                boneTransforms[i] = boneTransform;
            }
            else
            {
                Debug.LogError("Bone '" + boneName + "' not found in cache for sprite '" + sprite.name + "'!");
                return null;
            }
        }

        return boneTransforms;
    }

    /// <summary>
    /// Walks depth-first, filling boneCache by name. When two transforms share a name, the first
    /// one visited wins, so bones need unique names to bind predictably.
    /// </summary>
    private void CacheBoneHierarchy(Transform bone)
    {
        if (bone == null)
        {
            return;
        }

        if (!boneCache.ContainsKey(bone.name))
        {
            boneCache[bone.name] = bone;
        }

        for (int i = 0; i < bone.childCount; i++)
        {
            CacheBoneHierarchy(bone.GetChild(i));
        }
    }

    /// <summary>
    /// Switches every enabled SpriteSkin off and straight back on, across all slots, which puts it
    /// through its disable and enable handling again after new objects appear. Disabled skins,
    /// whose bones were not found, are left as they are.
    /// </summary>
    private void RebindAllSprites()
    {
        foreach (var kvp in appearanceMapping)
        {
            foreach (GameObject spriteObj in kvp.Value.spawnedObjects)
            {
                if (spriteObj == null)
                {
                    continue;
                }

                SpriteSkin spriteSkin = spriteObj.GetComponent<SpriteSkin>();
                if (spriteSkin != null && spriteSkin.enabled)
                {
                    spriteSkin.enabled = false;
                    spriteSkin.enabled = true;
                }
            }
        }
    }

    /// <summary>
    /// Runs for a type that has just spawned. Any slot whose active masks include that type, or
    /// Pupils for a left or right pupil, sets VisibleInsideMask on all slots of the new type. Only
    /// the interaction flag is set here; the SpriteMask and its range were set when the mask source
    /// spawned.
    /// </summary>
    private void ApplyExistingMasksToAppearance(AppearanceType newlySpawnedType)
    {
        // Check all active masks to see if any of them should mask this newly spawned type
        foreach (var maskEntry in activeMasks)
        {
            var maskedTypes = maskEntry.Value;

            // Check if any existing mask is targeting this newly spawned type
            bool shouldMaskThisType = false;

            // Handle special cases: LeftPupil/RightPupil map to Pupils
            if (newlySpawnedType == AppearanceType.LeftPupil || newlySpawnedType == AppearanceType.RightPupil)
            {
                shouldMaskThisType = maskedTypes.Contains(AppearanceType.Pupils);
            }
            else
            {
                shouldMaskThisType = maskedTypes.Contains(newlySpawnedType);
            }

            if (shouldMaskThisType)
            {
                // Apply masking to the newly spawned appearance type
                ApplyMaskInteractionToType(newlySpawnedType);
            }
        }
    }

    /// <summary>
    /// Gives the mask layer a SpriteMask shaped by its own renderer and limited to the target's
    /// sorting range, then makes the targets visible only inside it. Pupils is the one target
    /// spread over two types, so its range runs from the left pupil's block to the right pupil's
    /// block.
    /// </summary>
    private void ApplyMaskToAppearanceType(SpriteRenderer maskSourceRenderer, AppearanceType targetType)
    {
        if (targetType == AppearanceType.Pupils)
        {
            SpriteMask maskComponent = maskSourceRenderer.GetComponent<SpriteMask>();
            if (maskComponent == null)
            {
                maskComponent = maskSourceRenderer.gameObject.AddComponent<SpriteMask>();
                maskComponent.maskSource = SpriteMask.MaskSource.SupportedRenderers;
            }

            // Get rendering layers for both Left and Right pupils
            int leftPupilSortingLayerID = SortingLayer.NameToID(GetSortingLayerNameForType(AppearanceType.LeftPupil, 0));
            int rightPupilSortingLayerID = SortingLayer.NameToID(GetSortingLayerNameForType(AppearanceType.RightPupil, 0));
            // One mask range covers both pupils: from just below LeftPupil (4999) on its layer to
            // the top of RightPupil's block (6999) on the right pupil's layer.
            int leftPupilSortingOrder = GetSortingOrderOffset(AppearanceType.LeftPupil, 0) - 1; // One sorting order behind left pupil
            int rightPupilSortingOrder = GetSortingOrderOffset(AppearanceType.RightPupil, 0) + 999; // Top of the right pupil's sorting range

            // A custom range limits the mask to renderers whose sorting position lies between the
            // back and front bounds, so it does not cut other parts of the character.
            maskComponent.isCustomRangeActive = true;

            // Set the unified mask range from just behind left pupil to the top of the right pupil's range
            maskComponent.frontSortingLayerID = rightPupilSortingLayerID;
            maskComponent.frontSortingOrder = rightPupilSortingOrder;
            maskComponent.backSortingLayerID = leftPupilSortingLayerID;
            maskComponent.backSortingOrder = leftPupilSortingOrder;

            // Apply mask to both specific pupil types
            ApplyMaskInteractionToType(AppearanceType.LeftPupil);
            ApplyMaskInteractionToType(AppearanceType.RightPupil);

            return;
        }

        // Normal behavior for other appearance types
        ApplyMaskToSingleAppearanceType(maskSourceRenderer, targetType);
    }

    /// <summary>
    /// Sets VisibleInsideMask on every spawned renderer of the type in slots 0 to 2, without
    /// touching any SpriteMask.
    /// </summary>
    private void ApplyMaskInteractionToType(AppearanceType targetType)
    {
        for (int slot = 0; slot <= 2; slot++)
        {
            var key = (targetType, slot);
            if (appearanceMapping.TryGetValue(key, out var targetCache))
            {
                foreach (GameObject targetSprite in targetCache.spawnedObjects)
                {
                    if (targetSprite != null)
                    {
                        SpriteRenderer targetRenderer = targetSprite.GetComponent<SpriteRenderer>();
                        if (targetRenderer != null)
                        {
                            targetRenderer.maskInteraction = SpriteMaskInteraction.VisibleInsideMask;
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Reuses an existing SpriteMask on the source, so a second call overwrites the range. The
    /// range spans the target's whole order block on its slot 0 sorting layer. For Eyes, with base
    /// 3000, the mask affects orders 2999 to 3999. For FaceFeature, 9999 to 10999 also covers slots
    /// 1 and 2, which start at 10100 and 10200.
    /// </summary>
    private void ApplyMaskToSingleAppearanceType(SpriteRenderer maskSourceRenderer, AppearanceType targetType)
    {
        // Get or add SpriteMask to the mask source
        SpriteMask maskComponent = maskSourceRenderer.GetComponent<SpriteMask>();
        if (maskComponent == null)
        {
            maskComponent = maskSourceRenderer.gameObject.AddComponent<SpriteMask>();
            maskComponent.maskSource = SpriteMask.MaskSource.SupportedRenderers;
        }

        int targetSortingLayerID = SortingLayer.NameToID(GetSortingLayerNameForType(targetType, 0));
        maskComponent.isCustomRangeActive = true;

        // Calculate behind/front values for masking range
        int targetSortingOrder = GetSortingOrderOffset(targetType, 0);
        maskComponent.frontSortingLayerID = targetSortingLayerID;
        maskComponent.frontSortingOrder = targetSortingOrder + 999;
        maskComponent.backSortingLayerID = targetSortingLayerID;
        maskComponent.backSortingOrder = targetSortingOrder - 1;

        // Apply to cached targets
        for (int slot = 0; slot <= 2; slot++)
        {
            var key = (targetType, slot);
            if (appearanceMapping.TryGetValue(key, out var targetCache))
            {
                foreach (GameObject targetSprite in targetCache.spawnedObjects)
                {
                    if (targetSprite != null)
                    {
                        SpriteRenderer targetRenderer = targetSprite.GetComponent<SpriteRenderer>();
                        if (targetRenderer != null)
                        {
                            targetRenderer.maskInteraction = SpriteMaskInteraction.VisibleInsideMask;
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Prefers the sorting layer stored on the (type, slot) entry and falls back to the inspector
    /// name for the type when no entry exists.
    /// </summary>
    private string GetSortingLayerNameForType(AppearanceType type, int slotIndex)
    {
        var key = (type, slotIndex);
        if (appearanceMapping.TryGetValue(key, out var cache))
        {
            return cache.layerName;
        }
        return GetDefaultLayerNameForType(type);
    }

    /// <summary>
    /// Types outside the switch get "Default", Unity's built-in sorting layer name.
    /// </summary>
    private string GetDefaultLayerNameForType(AppearanceType type)
    {
        switch (type)
        {
            case AppearanceType.HairFront: return hairFrontLayerName;
            case AppearanceType.HairBack: return hairBackLayerName;
            case AppearanceType.Head: return headLayerName;
            case AppearanceType.Eyes: return eyesLayerName;
            case AppearanceType.Pupils: return pupilsLayerName;
            case AppearanceType.LeftPupil: return leftPupilLayerName;
            case AppearanceType.RightPupil: return rightPupilLayerName;
            case AppearanceType.Eyebrows: return eyebrowsLayerName;
            case AppearanceType.Mouth: return mouthLayerName;
            case AppearanceType.Outfit: return outfitFrontLayerName;
            case AppearanceType.FaceFeature: return faceFeatureLayerName;
            case AppearanceType.Accessory: return accessoryLayerName;
            default: return "Default";
        }
    }

    /// <summary>
    /// Undoes masking on a target type when its mask source unloads. Pupils expands to both pupil
    /// types, matching how ApplyMaskToAppearanceType applied it.
    /// </summary>
    private void ClearMasksForAppearanceType(AppearanceType targetType)
    {
        if (targetType == AppearanceType.Pupils)
        {
            ClearMasksForSingleAppearanceType(AppearanceType.LeftPupil);
            ClearMasksForSingleAppearanceType(AppearanceType.RightPupil);
            return;
        }

        ClearMasksForSingleAppearanceType(targetType);
    }

    /// <summary>
    /// Resets maskInteraction to None for every object of the type. It then sets visibility only
    /// when no remaining activeMasks entry targets the type, which leaves pupils hidden and other
    /// types shown.
    /// </summary>
    private void ClearMasksForSingleAppearanceType(AppearanceType targetType)
    {
        // Reset masking for all cached appearances of this type
        for (int slot = 0; slot <= 2; slot++)
        {
            var key = (targetType, slot);
            if (appearanceMapping.TryGetValue(key, out var targetCache))
            {
                foreach (GameObject targetSprite in targetCache.spawnedObjects)
                {
                    if (targetSprite != null)
                    {
                        SpriteRenderer targetRenderer = targetSprite.GetComponent<SpriteRenderer>();
                        if (targetRenderer != null)
                        {
                            targetRenderer.maskInteraction = SpriteMaskInteraction.None;

                            if (!IsStillMaskedByOtherAppearances(targetType))
                            {
                                bool shouldBeVisible = ShouldBeVisibleWhenUnmasked(targetType);
                                targetRenderer.enabled = shouldBeVisible;
                            }
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Decides a type's visibility once its last mask source is gone; both the unload path and the
    /// orphan check use it.
    /// </summary>
    private bool ShouldBeVisibleWhenUnmasked(AppearanceType type)
    {
        // Appearance types that should NOT be visible when they become unmasked
        // For example, pupils should not be visible when the eyes mask is gone (eyes closed)
        switch (type)
        {
            case AppearanceType.Pupils:
            case AppearanceType.LeftPupil:
            case AppearanceType.RightPupil:
                return false; // Pupils are masked by eyes, and should not be visible when eyes mask is gone
            default:
                return true; // Most other appearance types should be visible when unmasked
        }
    }

    // Check if any appearance is still masking this type
    private bool IsStillMaskedByOtherAppearances(AppearanceType targetType)
    {
        // Scans every slot's active mask list. A Pupils entry counts for the left and right pupil
        // types, but a LeftPupil or RightPupil entry does not count when Pupils itself is asked
        // about.
        foreach (var maskEntry in activeMasks)
        {
            var maskedTypes = maskEntry.Value;

            // Direct match
            if (maskedTypes.Contains(targetType))
            {
                return true;
            }

            // Special case: if we're checking LeftPupil/RightPupil, also check for Pupils mask
            if (targetType == AppearanceType.LeftPupil || targetType == AppearanceType.RightPupil)
            {
                if (maskedTypes.Contains(AppearanceType.Pupils))
                {
                    return true;
                }
            }
        }
        return false;
    }

    // Public method to allow external unloading (for accessories/face features)
    public void UnloadAppearancePublic(AppearanceType type, int slotIndex)
    {
        // Unlike LoadAppearance, this does not clamp the slot index, so an out-of-range slot finds
        // no entry and nothing happens.
        UnloadAppearance(type, slotIndex);
    }

    // Public method to allow external spawning (for accessories/face features)
    public void SpawnAppearanceLayersPublic(Appearance appearance, HSV[] layersHSV, int slotIndex)
    {
        // Spawns without unloading the slot first and without rebinding skins. To replace an
        // appearance, unload before and call RebindAllSpritesPublic after, as LoadAppearance does.
        SpawnAppearanceLayers(appearance, layersHSV, slotIndex);
    }

    // Public method to allow external rebinding
    public void RebindAllSpritesPublic()
    {
        RebindAllSprites();
    }
}
