/*
 * Keeps the runtime PlayerData asset in step with the encrypted save file. Awake loads the file,
 * and when the file is missing or unreadable it falls back to a clone of the default asset and
 * writes that out. While the component is enabled, each OnUpdateData event saves again, and so
 * does moving to the background. On quit it saves first and then resets the asset's payload to the
 * defaults.
 */
using System;
using System.IO;
using UnityEngine;

/// <summary>
/// Handles loading save data (creating the file with defaults when missing) and
/// reverting PlayerData to its default asset before the game quits.
/// </summary>
public class PlayerDataManager : MonoBehaviour
{
    [Header("Runtime Data")]
    [SerializeField]
    private PlayerData playerData;
    [Header("Default Data")]
    [SerializeField]
    private PlayerData defaultPlayerData;

    /// <summary>
    /// Set on quit so that change events or pauses after the reset to defaults do not write those
    /// defaults over the real save.
    /// </summary>
    private bool isQuitting;

    private void Awake()
    {
        LoadSave();
    }

    private void OnEnable()
    {
        if (playerData != null)
        {
            playerData.OnUpdateData += OnPlayerDataChanged;
        }
    }

    private void OnDisable()
    {
        if (playerData != null)
        {
            playerData.OnUpdateData -= OnPlayerDataChanged;
        }
    }

    private void OnPlayerDataChanged()
    {
        if (isQuitting)
        {
            return;
        }

        SaveManager.Save(playerData);
    }

    private void LoadSave()
    {
        if (!File.Exists(SaveManager.SavePath))
        {
            Debug.LogWarning("[PlayerDataManager] No save file found to load.");
            ApplyDefaultSave();
            SaveManager.Save(playerData);
            return;
        }

        try
        {
            // Turning a false result into an exception lets both failure kinds share one fallback,
            // which overwrites the unreadable file with defaults.
            if (!SaveManager.Load(playerData)) throw new InvalidDataException("The save file could not be loaded.");
        }
        catch (Exception ex)
        {
            Debug.LogError($"[PlayerDataManager] Failed to load save file: {ex}");
            ApplyDefaultSave();
            SaveManager.Save(playerData);
        }
    }

    private void ApplyDefaultSave()
    {
        if (defaultPlayerData == null)
        {
            Debug.LogError("[PlayerDataManager] Default PlayerData is not assigned.");
            return;
        }

        // The clone is shallow, so its arrays remain shared with the default asset.
        playerData.SetSaveFilePayload(SaveFilePayload.Clone(defaultPlayerData.GetSaveFilePayload()));

        Debug.Log("[PlayerDataManager] Applied default PlayerData.");
    }

    private void OnApplicationQuit()
    {
        isQuitting = true;

        // Keep the latest state on disk before reverting the in-memory instance to default.
        SaveManager.Save(playerData);

        if (defaultPlayerData != null)
        {
            playerData.SetSaveFilePayload(SaveFilePayload.Clone(defaultPlayerData.GetSaveFilePayload()));
            Debug.Log("[PlayerDataManager] Reset playerData to default on quit to preserve source asset.");
        }
    }
    private void OnApplicationPause(bool pauseStatus)
    {
        // called when app goes to background or foreground
        if (pauseStatus && !isQuitting)
        {
            SaveManager.Save(playerData);
        }
    }

    // Resets the save to the default data
    private void ResetData()
    {
        SaveManager.ResetSave(playerData, defaultPlayerData);
    }
}
