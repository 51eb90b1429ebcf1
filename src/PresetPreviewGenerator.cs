/*
 * Renders preset previews offscreen and stores them as PNG files in a PresetPreviews folder under
 * the persistent data path. A generation loads each of the preset's appearances into a dedicated
 * renderer, waits one frame and captures the preview camera into a texture. It then loads a "None"
 * entry into every slot the preset used, writes the PNG and hands the texture to the callback.
 * Saving, loading and deleting all derive the file from the same sanitised name.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.IO;

/// <summary>
/// Handles generating and managing preview images for appearance presets.
/// </summary>
[System.Serializable]
public class PresetPreviewGenerator
{
    [SerializeField] private Camera presetCamera;
    [SerializeField] private SetAppearanceSprites presetAppearanceRenderer; // Reference to PresetAppearanceRenderer
    [SerializeField] private int previewWidth = 256;
    [SerializeField] private int previewHeight = 256;

    private static string PreviewFolderPath => Path.Combine(Application.persistentDataPath, "PresetPreviews");

    public void Initialize(AppearanceManager appearanceManager)
    {
        // Ensure preview folder exists
        if (!Directory.Exists(PreviewFolderPath))
        {
            Directory.CreateDirectory(PreviewFolderPath);
        }

        // Initialize the preset appearance renderer
        if (presetAppearanceRenderer != null)
        {
            presetAppearanceRenderer.Initialise(appearanceManager);
        }
    }

    /// <summary>
    /// Invalid file name characters become underscores, so "A/B" maps to A_B.png; names that differ
    /// only in such characters, like "A/B" and "A_B", share one file.
    /// </summary>
    public string GetPreviewPath(string presetName)
    {
        string sanitizedName = SanitizeFileName(presetName);
        return Path.Combine(PreviewFolderPath, $"{sanitizedName}.png");
    }

    public IEnumerator GeneratePreviewAsync(AppearancePreset preset, System.Action<Texture2D> onComplete)
    {
        // The early exits still call the callback with null, so a waiting coroutine gets a result.
        if (preset == null || preset.appearances == null || preset.appearances.Length == 0)
        {
            Debug.LogWarning("GeneratePreviewAsync: Preset is null or has no appearances");
            onComplete?.Invoke(null);
            yield break;
        }

        if (presetAppearanceRenderer == null)
        {
            Debug.LogError("PresetAppearanceRenderer is not assigned!");
            onComplete?.Invoke(null);
            yield break;
        }

        Debug.Log($"Starting preview generation for preset: {preset.presetName}");

        // Load the appearance for preview
        foreach (var appearance in preset.appearances)
        {
            presetAppearanceRenderer.LoadAppearance(appearance);
        }
        
        // Waiting one frame lets the renderer apply the loaded appearances before the camera
        // renders them.
        yield return null; // Ensure all spawns complete

        Texture2D previewTexture = CapturePreview();
        
        // Clear the spawned appearances
        CleanupSpawnedAppearances(preset);
        // A null capture is not written to disk but is still passed to the callback.
        SavePreviewToDisk(preset.presetName, previewTexture);
        onComplete?.Invoke(previewTexture);
    }
    
    private void CleanupSpawnedAppearances(AppearancePreset preset)
    {
        if (presetAppearanceRenderer == null || preset == null || preset.appearances == null)
        {
            return;
        }
        
        // Create "None" versions of the preset appearances and load them to restore default
        foreach (var appearance in preset.appearances)
        {
            // Each entry keeps the original type and slot index, with the name "None" and no HSV
            // layers.
            var noneSave = new SavedAppearance
            {
                appearanceName = "None",
                appearanceType = appearance.appearanceType,
                slotIndex = appearance.slotIndex,
                layersHSV = new HSV[0]
            };
            presetAppearanceRenderer.LoadAppearance(noneSave);
        }
    }

    public Texture2D LoadPreviewFromDisk(string presetName)
    {
        string path = GetPreviewPath(presetName);
        if (!File.Exists(path))
            return null;

        byte[] fileData = File.ReadAllBytes(path);
        // The 2x2 size is a placeholder that LoadImage replaces with the image's real size; if
        // LoadImage fails, the method returns null.
        Texture2D texture = new Texture2D(2, 2);
        if (texture.LoadImage(fileData))
        {
            return texture;
        }
        return null;
    }

    private void SavePreviewToDisk(string presetName, Texture2D texture)
    {
        if (texture == null) return;

        string path = GetPreviewPath(presetName);
        byte[] pngData = texture.EncodeToPNG();
        // Overwrites any earlier preview stored under the same sanitised name.
        File.WriteAllBytes(path, pngData);
        Debug.Log($"Saved preset preview to: {path}");
    }

    private Texture2D CapturePreview()
    {
        if (presetCamera == null)
        {
            Debug.LogError("Preset camera is not assigned!");
            return null;
        }

        // The camera is enabled only for the capture and is switched off again at the end.
        presetCamera.enabled = true;

        RenderTexture previousRT = RenderTexture.active;
        RenderTexture renderTexture = new RenderTexture(previewWidth, previewHeight, 24);
        presetCamera.targetTexture = renderTexture;
        presetCamera.Render();

        // ReadPixels copies from the active render texture, so this target is made active first
        // and the previous one is restored afterwards.
        RenderTexture.active = renderTexture;

        // RGB24 has no alpha channel, so transparent areas of the render are stored as opaque.
        Texture2D snapshot = new Texture2D(previewWidth, previewHeight, TextureFormat.RGB24, false);
        snapshot.ReadPixels(new Rect(0, 0, previewWidth, previewHeight), 0, 0);
        snapshot.Apply();

        presetCamera.targetTexture = null;
        RenderTexture.active = previousRT;
        // The temporary render texture is destroyed once its pixels have been copied into the
        // snapshot.
        Object.Destroy(renderTexture);

        presetCamera.enabled = false;

        return snapshot;
    }

    private string SanitizeFileName(string fileName)
    {
        char[] invalidChars = Path.GetInvalidFileNameChars();
        string sanitized = fileName;

        foreach (char c in invalidChars)
        {
            sanitized = sanitized.Replace(c, '_');
        }

        return sanitized;
    }

    public void DeletePreview(string presetName)
    {
        string path = GetPreviewPath(presetName);
        // Missing files are skipped without a log.
        if (File.Exists(path))
        {
            File.Delete(path);
            Debug.Log($"Deleted preset preview: {path}");
        }
    }
}
