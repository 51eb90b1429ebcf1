/*
 * Writes PlayerData's payload to a single file under the persistent data path and reads it back.
 * Saving serialises the payload to JSON, encrypts it with CryptoUtility and writes the wrapper as
 * JSON text. Loading reverses these steps and replaces the payload only when every step succeeds.
 * Save, Load and DeleteSave log errors instead of throwing them.
 */
using System;
using System.IO;
using System.Text;
using UnityEngine;

public static class SaveManager
{
    static readonly string fileName = "playerdata.sav";
    static readonly string path = Path.Combine(Application.persistentDataPath, fileName);
    public static string SavePath => path;

    public static void Save(PlayerData playerData)
    {
        try
        {
            string json = JsonUtility.ToJson(playerData.GetSaveFilePayload(), true);

            Debug.Log($"[SaveManager] Saving data to: {path}\n{json}");

            // Wrap in encrypted file structure
            var encryptedFile = CryptoUtility.EncryptJson(json);
            string wrapperJson = JsonUtility.ToJson(encryptedFile, true);

            // The whole file is replaced on each save.
            File.WriteAllText(path, wrapperJson, Encoding.UTF8);
            Debug.Log($"[SaveManager] Successfully saved encrypted file");
        }
        catch (Exception e)
        {
            Debug.LogError($"[SaveManager] Save failed: {e}");
        }
    }

    /// <summary>
    /// Returns false for a missing file, an envelope without cipher or IV, a null payload, or any
    /// exception, and playerData is left untouched in each case. An empty hmac passes this check,
    /// but it then fails the length comparison in DecryptToJson, which throws a
    /// CryptographicException and also yields false.
    /// </summary>
    public static bool Load(PlayerData playerData)
    {
        try
        {
            if (!File.Exists(path))
                return false;

            var wrapperJson = File.ReadAllText(path, Encoding.UTF8);

            // Try to parse encrypted wrapper
            var envelope = JsonUtility.FromJson<EncryptedSaveFile>(wrapperJson);
            if (envelope == null || string.IsNullOrEmpty(envelope.cipher) || string.IsNullOrEmpty(envelope.iv))
                return false;

            string json = CryptoUtility.DecryptToJson(envelope);

            var payload = JsonUtility.FromJson<SaveFilePayload>(json);
            if (payload == null)
                return false;

            playerData.SetSaveFilePayload(payload);
            return true;
        }
        catch (System.Security.Cryptography.CryptographicException)
        {
            Debug.LogWarning("[SaveManager] Save file failed integrity check or is corrupted.");
            return false;
        }
        catch (Exception e)
        {
            Debug.LogError($"[SaveManager] Load failed: {e}");
            return false;
        }
    }

    public static void DeleteSave()
    {
        try
        {
            if (File.Exists(path))
            {
                File.Delete(path);
            }
            // Logged even when no file existed.
            Debug.Log("[SaveManager] Save deleted.");
        }
        catch (Exception e)
        {
            Debug.LogError($"[SaveManager] Delete failed: {e}");
        }
    }

    public static void ResetSave(PlayerData playerData, PlayerData defaultPlayerData)
    {
        if (defaultPlayerData == null)
        {
            Debug.LogError("[SaveManager] Default PlayerData is not assigned.");
            return;
        }

        // Applies a shallow clone of the defaults and saves it immediately.
        playerData.SetSaveFilePayload(SaveFilePayload.Clone(defaultPlayerData.GetSaveFilePayload()));
        Save(playerData);

        Debug.Log("[SaveManager] Save reset to default PlayerData.");
    }
}
