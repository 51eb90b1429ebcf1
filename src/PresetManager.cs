/*
 * Builds the preset picker UI and routes its buttons to the loader, saver and deleter helpers.
 * Tiles are laid out two per row, one per stored preset plus a trailing empty slot, and the whole
 * grid is rebuilt after every save or delete. Preview images come from an in-memory cache keyed by
 * preset name, then from PNG files on disk, and otherwise from a queue that a coroutine started in
 * Start works through one request at a time.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

/// <summary>
/// Main manager for the preset system. Orchestrates preset operations and UI.
/// Delegates responsibilities to specialized components for better maintainability.
/// </summary>
public class PresetManager : MonoBehaviour
{
    [SerializeField] private RectTransform presetContainer;
    [SerializeField] private PresetItemComponent presetItemPrefab;
    [SerializeField] private GameObject presetRowPrefab;
    [SerializeField] private Camera presetCamera;
    [SerializeField] private GameObject presetRootBone;

    [SerializeField] private PresetLoader presetLoader;
    [SerializeField] private PresetSaver presetSaver;
    [SerializeField] private PresetDeleter presetDeleter;
    [SerializeField] private PresetPreviewGenerator previewGenerator;

    [SerializeField] private PlayerData playerData;
    [SerializeField] private AppearanceManager appearanceManager;

    private List<GameObject> spawnedRows = new();
    private List<PresetItemComponent> spawnedItems = new();
    private Dictionary<string, Texture2D> previewCache = new();
    /// <summary>
    /// Requests are handled in order; those queued by SavePreset carry a null item and only fill
    /// the cache and disk.
    /// </summary>
    private Queue<PreviewGenerationRequest> previewQueue = new();
    /// <summary>
    /// Guard that stops the processor from starting a second generation while one is still running.
    /// </summary>
    private bool isGeneratingPreview = false;

    void Start()
    {
        previewGenerator.Initialize(appearanceManager);
        SpawnPresetItems();
        StartCoroutine(ProcessPreviewQueue());
    }

    private IEnumerator ProcessPreviewQueue()
    {
        while (true)
        {
            // At most one request is taken per pass, with a frame yielded between passes. If a
            // rebuild destroys a tile while its request waits, Unity's null check treats that tile
            // as null, so its image is not set, but the texture is still cached.
            if (previewQueue.Count > 0 && !isGeneratingPreview)
            {
                isGeneratingPreview = true;
                var request = previewQueue.Dequeue();
                yield return GeneratePreviewForItem(request.item, request.preset);
                isGeneratingPreview = false;
            }
            yield return null;
        }
    }

    private void SpawnPresetItems()
    {
        ClearAllSpawnedItems();

        var appearancePresets = playerData.GetAppearancePresets();
        // One extra slot for saving a new preset is always added, even at the preset limit. For
        // example, three presets give four tiles: row one holds presets 0 and 1, and row two holds
        // preset 2 and the empty slot.
        int totalItems = appearancePresets.Length + 1;
        int itemsInCurrentRow = 0;
        Transform currentRowTransform = null;

        for (int i = 0; i < totalItems; i++)
        {
            currentRowTransform = GetOrCreateRow(ref itemsInCurrentRow, currentRowTransform);

            bool isEmptySlot = i >= appearancePresets.Length;
            var preset = isEmptySlot ? null : appearancePresets[i];
            var item = Instantiate(presetItemPrefab, currentRowTransform);
            spawnedItems.Add(item);

            SetupItemUI(item, preset, isEmptySlot);
            BindItemButtons(item, preset, isEmptySlot);

            if (!isEmptySlot)
            {
                LoadPreviewForItem(item, preset);
            }

            itemsInCurrentRow++;
            if (itemsInCurrentRow >= 2)
            {
                itemsInCurrentRow = 0;
            }
        }

        // Forces the layout to rebuild now, so the new rows are sized and placed in this frame.
        RefreshLayout();
    }

    /// <summary>
    /// Lookup order is cache, then disk, then generation; a texture read from disk is cached so
    /// later rebuilds skip the file read.
    /// </summary>
    private void LoadPreviewForItem(PresetItemComponent item, AppearancePreset preset)
    {
        if (previewCache.TryGetValue(preset.presetName, out Texture2D cachedTexture))
        {
            SetPreviewImage(item, cachedTexture);
            return;
        }

        var diskTexture = previewGenerator.LoadPreviewFromDisk(preset.presetName);
        if (diskTexture != null)
        {
            previewCache[preset.presetName] = diskTexture;
            SetPreviewImage(item, diskTexture);
            return;
        }

        previewQueue.Enqueue(new PreviewGenerationRequest { preset = preset, item = item });
    }

    private IEnumerator GeneratePreviewForItem(PresetItemComponent item, AppearancePreset preset)
    {
        yield return GenerateAndCachePreview(preset, item);
    }

    private void SetPreviewImage(PresetItemComponent item, Texture2D texture)
    {
        if (item.PreviewImage == null || texture == null)
            return;

        // Each call wraps the texture in a new sprite that covers the whole image with a centred
        // pivot.
        var sprite = Sprite.Create(
            texture,
            new Rect(0, 0, texture.width, texture.height),
            new Vector2(0.5f, 0.5f)
        );

        item.PreviewImage.sprite = sprite;
    }

    private void RefreshLayout()
    {
        Canvas.ForceUpdateCanvases();
        LayoutRebuilder.ForceRebuildLayoutImmediate(presetContainer);
    }

    /// <summary>
    /// Creates a row only when the counter is zero and otherwise reuses the current one; the caller
    /// resets the counter after two tiles.
    /// </summary>
    private Transform GetOrCreateRow(ref int itemsInCurrentRow, Transform currentRowTransform)
    {
        if (itemsInCurrentRow == 0)
        {
            var row = Instantiate(presetRowPrefab, presetContainer);
            spawnedRows.Add(row);
            return row.transform;
        }
        return currentRowTransform;
    }

    private void SetupItemUI(PresetItemComponent item, AppearancePreset preset, bool isEmptySlot)
    {
        if (item.NameText != null)
        {
            // Empty slots show only the save button, because there is no preset to load or delete.
            item.NameText.text = isEmptySlot ? "Empty Slot" : preset.presetName;
        }

        if (item.LoadButton != null)
        {
            item.LoadButton.gameObject.SetActive(!isEmptySlot);
        }

        if (item.DeleteButton != null)
        {
            item.DeleteButton.gameObject.SetActive(!isEmptySlot);
        }

        if (item.SaveButton != null)
        {
            item.SaveButton.gameObject.SetActive(true);
        }
    }

    private void BindItemButtons(PresetItemComponent item, AppearancePreset preset, bool isEmptySlot)
    {
        if (item.SaveButton != null)
        {
            item.SaveButton.onClick.RemoveAllListeners();
            // On an existing tile, Save overwrites that preset. On the empty slot the name is
            // built at click time from the current date and time, so two clicks within one second
            // produce the same name and the second overwrites the first.
            string presetName = preset != null ? preset.presetName : null;
            item.SaveButton.onClick.AddListener(() =>
            {
                string nameToSave = presetName ?? $"Preset {DateTime.Now:yyyy-MM-dd HH-mm-ss}";
                SavePreset(nameToSave);
            });
        }

        if (item.LoadButton != null && !isEmptySlot)
        {
            item.LoadButton.onClick.RemoveAllListeners();
            item.LoadButton.onClick.AddListener(() => LoadPreset(preset));
        }

        if (item.DeleteButton != null && !isEmptySlot)
        {
            item.DeleteButton.onClick.RemoveAllListeners();
            string nameToDelete = preset.presetName;
            item.DeleteButton.onClick.AddListener(() => DeletePreset(nameToDelete));
        }
    }

    private void ClearAllSpawnedItems()
    {
        foreach (var item in spawnedItems)
        {
            if (item != null)
                Destroy(item.gameObject);
        }
        spawnedItems.Clear();

        foreach (var row in spawnedRows)
        {
            if (row != null)
                Destroy(row);
        }
        spawnedRows.Clear();
    }

    public void LoadPreset(AppearancePreset preset)
    {
        presetLoader.Load(preset, playerData, appearanceManager);
    }

    public void SavePreset(string presetName)
    {
        // Only new names count against the limit: with a limit of 5 and five presets stored,
        // saving under an existing name still succeeds as an overwrite.
        int maxPresets = GameManager.GameConfigPreset.MaxPresets;
        var appearancePresets = playerData.GetAppearancePresets();

        bool presetExists = false;
        foreach (var preset in appearancePresets)
        {
            if (preset.presetName == presetName)
            {
                presetExists = true;
                break;
            }
        }

        if (!presetExists && appearancePresets.Length >= maxPresets)
        {
            Debug.LogWarning($"Cannot save preset: Maximum limit of {maxPresets} presets reached!");
            return;
        }

        presetSaver.Save(presetName, playerData, appearanceManager);
        
        // Find the saved preset and queue preview generation
        var savedPresets = playerData.GetAppearancePresets();
        // Looks the preset up again after saving, so the queued request holds the instance now
        // stored in the player data.
        AppearancePreset savedPreset = null;
        foreach (var preset in savedPresets)
        {
            if (preset.presetName == presetName)
            {
                savedPreset = preset;
                break;
            }
        }

        if (savedPreset != null)
        {
            // Because the old file and cache entry are removed below, the rebuilt tile finds no
            // preview and queues a second request for the same preset, which runs after this one.
            previewQueue.Enqueue(new PreviewGenerationRequest { preset = savedPreset, item = null });

            // An overwritten preset's old preview is dropped from disk and the cache, so its
            // rebuilt row does not show it and queues its own request.
            previewGenerator.DeletePreview(presetName);
            if (previewCache.TryGetValue(presetName, out Texture2D oldPreview))
            {
                Destroy(oldPreview);
                previewCache.Remove(presetName);
            }
        }

        SpawnPresetItems();
    }

    /// <summary>
    /// The callback runs once generation ends; a null texture leaves both the cache and the tile
    /// unchanged.
    /// </summary>
    private IEnumerator GenerateAndCachePreview(AppearancePreset preset, PresetItemComponent item)
    {
        yield return previewGenerator.GeneratePreviewAsync(preset, (texture) =>
        {
            if (texture != null)
            {
                if (previewCache.ContainsKey(preset.presetName))
                {
                    // The replaced texture is not freed by the dictionary, so it is destroyed here.
                    Destroy(previewCache[preset.presetName]);
                    previewCache[preset.presetName] = texture;
                }
                else
                {
                    previewCache.Add(preset.presetName, texture);
                }

                if (item != null)
                {
                    SetPreviewImage(item, texture);
                }
            }
        });
    }

    public void DeletePreset(string presetName)
    {
        // The disk preview and cache entry are removed even when the deleter rejects the name, and
        // the grid is then rebuilt from the player data.
        presetDeleter.Delete(presetName, playerData);
        previewGenerator.DeletePreview(presetName);
        
        // Remove from memory cache
        if (previewCache.ContainsKey(presetName))
        {
            if (previewCache[presetName] != null)
                Destroy(previewCache[presetName]);
            previewCache.Remove(presetName);
        }
        
        SpawnPresetItems();
    }

    /// <summary>
    /// One queued unit of work: the preset to render and the tile to show it on, which may be null.
    /// </summary>
    private struct PreviewGenerationRequest
    {
        public AppearancePreset preset;
        public PresetItemComponent item;
    }
}
