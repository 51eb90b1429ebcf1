/*
 * Checks the player's saved appearance data once at scene start and repairs it against a default
 * payload and the AppearanceManager's lookup tables. VerifySaveData reads both payloads and runs
 * the active-appearance check, then the unlocked-appearance check. Each check edits the player
 * payload object in place and reports whether it changed anything. Entries are validated by
 * building a "Type.Name" key and looking it up in appearanceDict: invalid active entries are
 * swapped for the default entry with the same type and slot, while invalid unlocked entries are
 * dropped. The payload is written back through SetSaveFilePayload only when at least one check
 * reports a change.
 */
using System.Collections.Generic;
using UnityEngine;

public class SaveVerifier : MonoBehaviour
{
    /// <summary>
    /// The live save being checked and, when needed, rewritten.
    /// </summary>
    [SerializeField] private PlayerData playerData;
    /// <summary>
    /// Source of fallback active appearances; its payload is only read here.
    /// </summary>
    [SerializeField] private PlayerData defaultPlayerData;
    /// <summary>
    /// Supplies appearanceDict, whose keys take the form Type.Name, and appearanceItemDataDict,
    /// whose items may be flagged as unlocked by default.
    /// </summary>
    [SerializeField] private AppearanceManager appearanceManager;

    private void Start()
    {
        VerifySaveData();
    }

    /// <summary>
    /// Verifies player save data against default data and ensures consistency
    /// Checks active appearances (equipment, face features) and unlocked items
    /// </summary>
    private void VerifySaveData()
    {
        // Set when either check changes the payload; it decides whether anything is saved back.
        bool isDataModified = false;

        // Any missing reference stops verification before any payload is read or changed.
        if (playerData == null || defaultPlayerData == null)
        {
            Debug.LogError("SaveVerifier: PlayerData or DefaultPlayerData is not assigned!");
            return;
        }

        if (appearanceManager == null)
        {
            Debug.LogError("SaveVerifier: AppearanceManager not found!");
            return;
        }

        // The check methods assign fields on this payload object directly, so saveFile already
        // holds the corrected data when it is passed back below.
        SaveFilePayload saveFile = playerData.GetSaveFilePayload();
        SaveFilePayload defaultSaveFile = defaultPlayerData.GetSaveFilePayload();

        if (saveFile == null)
        {
            Debug.LogError("SaveVerifier: Player save file is null!");
            return;
        }

        if (defaultSaveFile == null)
        {
            Debug.LogError("SaveVerifier: Default save file is null!");
            return;
        }

        // Verify active appearances
        if (VerifyActiveAppearances(saveFile, defaultSaveFile))
        {
            isDataModified = true;
        }

        // Verify unlocked appearances  
        if (VerifyUnlockedAppearances(saveFile, defaultSaveFile))
        {
            isDataModified = true;
        }

        // Save corrected data
        if (isDataModified)
        {
            playerData.SetSaveFilePayload(saveFile);
            Debug.Log("SaveVerifier: Save data has been verified and corrected.");
        }
        else
        {
            Debug.Log("SaveVerifier: Save data is valid.");
        }
    }

    /// <summary>
    /// Verifies active appearances - equipment, face features, and accessories
    /// Face features and accessories may be "None", other types may not
    /// If invalid, replaces with the default appearance for the same type and slot
    /// </summary>
    private bool VerifyActiveAppearances(SaveFilePayload saveFile, SaveFilePayload defaultSaveFile)
    {
        // Check if activeAppearance is null or empty
        if (saveFile.activeAppearance == null || saveFile.activeAppearance.Length == 0)
        {
            Debug.LogWarning("SaveVerifier: No active appearances found, using defaults.");
            // An empty or missing list is replaced wholesale by the default list, and both the
            // per-entry pass and the missing-slot pass are skipped.
            saveFile.activeAppearance = defaultSaveFile.activeAppearance;
            return true;
        }

        bool hasModifications = false;
        // Built up entry by entry, it replaces the saved array only if something changed, so a
        // valid save keeps its existing array.
        List<SavedAppearance> correctedAppearances = new List<SavedAppearance>();

        foreach (SavedAppearance savedAppearance in saveFile.activeAppearance)
        {
            // Allow "None" for face features and accessories
            if (savedAppearance.appearanceName == "None")
            {
                // "None" skips the lookup only for these two types. For any other type it falls
                // through to the dictionary check below as the key "Type.None".
                if (savedAppearance.appearanceType == AppearanceType.FaceFeature ||
                    savedAppearance.appearanceType == AppearanceType.Accessory)
                {
                    correctedAppearances.Add(savedAppearance);
                    continue;
                }
            }

            // Check if appearance exists in appearanceDict
            string key = $"{savedAppearance.appearanceType}.{savedAppearance.appearanceName}";
            
            // An item named Hat of type Accessory gives the key "Accessory.Hat". If appearanceDict
            // is null, every entry fails this test and is treated as invalid.
            if (appearanceManager.appearanceDict != null && appearanceManager.appearanceDict.ContainsKey(key))
            {
                correctedAppearances.Add(savedAppearance);
            }
            else
            {
                // The replacement is the first default with the same type and slot index, whatever
                // its name. With no such default the entry is dropped, which still counts as a
                // change.
                Debug.LogWarning($"SaveVerifier: Active appearance '{savedAppearance.appearanceName}' of type '{savedAppearance.appearanceType}' is invalid. Replacing with default.");
                
                // Find default appearance for this type and slot
                SavedAppearance? defaultAppearance = FindDefaultAppearance(defaultSaveFile, savedAppearance.appearanceType, savedAppearance.slotIndex);
                
                if (defaultAppearance.HasValue)
                {
                    correctedAppearances.Add(defaultAppearance.Value);
                    hasModifications = true;
                }
                else
                {
                    Debug.LogWarning($"SaveVerifier: No default appearance found for type '{savedAppearance.appearanceType}' slot {savedAppearance.slotIndex}. Skipping.");
                    hasModifications = true;
                }
            }
        }

        // Check if we have all required slots, add missing defaults
        if (defaultSaveFile.activeAppearance != null)
        {
            // Every (type, slot) pair in the defaults must exist in the result. Matching ignores
            // names, so a valid saved item in a default slot is kept. If the defaults cover slots
            // 0 and 1 of a type and the result only has slot 0, the default for slot 1 is
            // appended.
            foreach (SavedAppearance defaultAppearance in defaultSaveFile.activeAppearance)
            {
                bool hasMatchingSlot = false;
                foreach (SavedAppearance correctedAppearance in correctedAppearances)
                {
                    if (correctedAppearance.appearanceType == defaultAppearance.appearanceType && 
                        correctedAppearance.slotIndex == defaultAppearance.slotIndex)
                    {
                        hasMatchingSlot = true;
                        break;
                    }
                }

                if (!hasMatchingSlot)
                {
                    Debug.Log($"SaveVerifier: Adding missing default appearance for type '{defaultAppearance.appearanceType}' slot {defaultAppearance.slotIndex}");
                    correctedAppearances.Add(defaultAppearance);
                    hasModifications = true;
                }
            }
        }

        if (hasModifications)
        {
            saveFile.activeAppearance = correctedAppearances.ToArray();
        }

        return hasModifications;
    }

    /// <summary>
    /// Verifies unlocked appearances against appearanceDict
    /// Removes invalid appearances from unlocked appearances
    /// </summary>
    private bool VerifyUnlockedAppearances(SaveFilePayload saveFile, SaveFilePayload defaultSaveFile)
    {
        // A null list becomes empty so the loops below can run. This alone does not count as a
        // change, so the empty array is only saved if another change is also made.
        if (saveFile.unlockedAppearances == null)
        {
            saveFile.unlockedAppearances = new UnlockedAppearance[0];
        }

        bool hasModifications = false;
        List<UnlockedAppearance> correctedUnlockedAppearances = new List<UnlockedAppearance>();

        foreach (UnlockedAppearance unlockedAppearance in saveFile.unlockedAppearances)
        {
            // Check if appearance exists in appearanceDict
            string key = $"{unlockedAppearance.appearanceType}.{unlockedAppearance.appearanceName}";
            
            // Uses the same Type.Name key as active entries, but failing entries are removed
            // rather than replaced. A null appearanceDict removes them all.
            if (appearanceManager.appearanceDict != null && appearanceManager.appearanceDict.ContainsKey(key))
            {
                correctedUnlockedAppearances.Add(unlockedAppearance);
            }
            else
            {
                Debug.LogWarning($"SaveVerifier: Unlocked appearance '{unlockedAppearance.appearanceName}' of type '{unlockedAppearance.appearanceType}' is invalid. Removing.");
                hasModifications = true;
            }
        }

        // Add default unlocked appearances if they're missing
        if (appearanceManager.appearanceItemDataDict != null)
        {
            foreach (var itemData in appearanceManager.appearanceItemDataDict)
            {
                AppearanceItemData appearanceItemData = itemData.Value;
                
                // Every item flagged as unlocked by default must be in the list. Presence is
                // judged by type and name, so an existing entry is not added twice. For example, a
                // save holding an invalid Hat and lacking a default-unlocked item loses the Hat,
                // gains that item and reports a change.
                if (appearanceItemData.IsDefaultUnlocked)
                {
                    UnlockedAppearance requiredAppearance = new UnlockedAppearance
                    {
                        appearanceType = appearanceItemData.AppearanceType,
                        appearanceName = appearanceItemData.ItemName
                    };

                    bool isAlreadyUnlocked = false;
                    foreach (UnlockedAppearance existing in correctedUnlockedAppearances)
                    {
                        if (existing.appearanceType == requiredAppearance.appearanceType && 
                            existing.appearanceName == requiredAppearance.appearanceName)
                        {
                            isAlreadyUnlocked = true;
                            break;
                        }
                    }

                    if (!isAlreadyUnlocked)
                    {
                        Debug.Log($"SaveVerifier: Adding default unlocked appearance '{requiredAppearance.appearanceName}' of type '{requiredAppearance.appearanceType}'");
                        correctedUnlockedAppearances.Add(requiredAppearance);
                        hasModifications = true;
                    }
                }
            }
        }

        if (hasModifications)
        {
            saveFile.unlockedAppearances = correctedUnlockedAppearances.ToArray();
        }

        return hasModifications;
    }

    /// <summary>
    /// Finds default appearance for specific type and slot
    /// </summary>
    private SavedAppearance? FindDefaultAppearance(SaveFilePayload defaultSaveFile, AppearanceType type, int slotIndex)
    {
        // Returns null when the default payload has no active list or no entry matches both type
        // and slot; otherwise returns the first match in array order.
        if (defaultSaveFile.activeAppearance == null)
            return null;

        foreach (SavedAppearance appearance in defaultSaveFile.activeAppearance)
        {
            if (appearance.appearanceType == type && appearance.slotIndex == slotIndex)
            {
                return appearance;
            }
        }

        return null;
    }
}
