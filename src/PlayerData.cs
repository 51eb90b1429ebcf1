/*
 * Holds the player's save data in a ScriptableObject. Read-only properties pass straight through
 * to the SaveFilePayload fields. Each setter writes its part and raises an event: dedicated ones
 * cover level, experience, bits, clicks and stream category, and the shared OnUpdateData covers
 * equipment levels, appearances, boosts, sponsors, presets and whole-payload replacement.
 * Collections are arrays, so adding an entry copies everything into a new array one longer, and
 * removals rebuild the array through a list.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "PlayerData", menuName = "Scriptable Objects/PlayerData")]
public class PlayerData : ScriptableObject
{

    public event Action OnLevelChanged;
    public event Action OnExperiencePointsChanged;
    public event Action OnStreamCategoryChanged;
    public event Action OnBitsChanged;
    public event Action OnClicksChanged;
    /// <summary>
    /// General change signal; SetSaveFilePayload raises only this one, so listeners of the specific
    /// events are not told when the whole payload is replaced.
    /// </summary>
    public event Action OnUpdateData;

    /// <summary>
    /// Backing payload that every property and method below reads or writes; it is serialized with
    /// the asset.
    /// </summary>
    [SerializeField] private SaveFilePayload saveFile;
    public int Level => saveFile.level;
    public float ExperiencePoints => saveFile.experiencePoints;
    public float Bits => saveFile.bits;
    public int Clicks => saveFile.clicks;
    public string ActiveStreamCategory => saveFile.activeStreamCategory;
    /// <summary>
    /// Array properties hand out the stored arrays themselves, so changing an element through them
    /// alters saved data without raising any event.
    /// </summary>
    public string[] UnlockedStreamCategories => saveFile.unlockedStreamCategories;
    public int MonitorLevel => saveFile.monitorLevel;
    public int KeyboardLevel => saveFile.keyboardLevel;

    public int MouseLevel => saveFile.mouseLevel;

    public int MicrophoneLevel => saveFile.microphoneLevel;

    public int HeadsetLevel => saveFile.headsetLevel;
    public int CameraLevel => saveFile.cameraLevel;
    public SavedAppearance[] ActiveAppearance => saveFile.activeAppearance;

    public SponsorRelationship[] SponsorRelationships  => saveFile.sponsorRelationships; 
    
    public Boost[] ActiveBoosts => saveFile.activeBoosts;


    /// <summary>
    /// Entries are keyed by appearance type plus slot index; the first match is replaced in place,
    /// otherwise the entry is appended. With two entries and a new key, the array grows to three.
    /// </summary>
    public void UpdateActiveAppearance(SavedAppearance updatedAppearance)
    {
        // Ensure the activeAppearance array exists
        if (saveFile.activeAppearance == null)
        {
            // An empty array lets the search and the copy below run without null checks.
            saveFile.activeAppearance = new SavedAppearance[0];
        }
        
        // Try to find an existing entry for this appearance type and slot index
        for (int i = 0; i < saveFile.activeAppearance.Length; i++)
        {
            if (saveFile.activeAppearance[i].appearanceType == updatedAppearance.appearanceType &&
                saveFile.activeAppearance[i].slotIndex == updatedAppearance.slotIndex)
            {
                // Update the existing entry
                saveFile.activeAppearance[i] = updatedAppearance;
                OnUpdateData?.Invoke();
                
                Debug.Log($"Updated appearance in PlayerData: {updatedAppearance.appearanceType} - {updatedAppearance.appearanceName}");
                return;
            }
        }
        
        // If we didn't find an existing entry, add a new one
        SavedAppearance[] updatedAppearances = new SavedAppearance[saveFile.activeAppearance.Length + 1];
        // No match: copy into an array one longer and put the new entry last.
        for (int i = 0; i < saveFile.activeAppearance.Length; i++)
        {
            updatedAppearances[i] = saveFile.activeAppearance[i];
        }
        updatedAppearances[saveFile.activeAppearance.Length] = updatedAppearance;
        saveFile.activeAppearance = updatedAppearances;
        
        OnUpdateData?.Invoke();
        Debug.Log($"Added new appearance to PlayerData: {updatedAppearance.appearanceType} - {updatedAppearance.appearanceName}");
    }
    
    /// <summary>
    /// Batch updates multiple activeAppearance entries in a single operation.
    /// This avoids multiple array allocations and OnUpdateData event firings.
    /// </summary>
    public void BatchUpdateActiveAppearances(System.Collections.Generic.List<SavedAppearance> updatedAppearances)
    {
        // A null or empty batch only logs a warning and raises no event.
        if (updatedAppearances == null || updatedAppearances.Count == 0)
        {
            Debug.LogWarning("No appearances to batch update");
            return;
        }
        
        // Ensure the activeAppearance array exists
        if (saveFile.activeAppearance == null)
        {
            saveFile.activeAppearance = new SavedAppearance[0];
        }
        
        // Create a list from existing appearances
        var appearanceList = new System.Collections.Generic.List<SavedAppearance>(saveFile.activeAppearance);
        
        // Update or add each appearance
        foreach (var updatedAppearance in updatedAppearances)
        {
            // Because each new entry joins the working list, a later item in the same batch with
            // the same type and slot replaces an earlier one.
            bool found = false;
            
            // Try to find existing entry
            for (int i = 0; i < appearanceList.Count; i++)
            {
                if (appearanceList[i].appearanceType == updatedAppearance.appearanceType &&
                    appearanceList[i].slotIndex == updatedAppearance.slotIndex)
                {
                    // Update existing entry
                    appearanceList[i] = updatedAppearance;
                    found = true;
                    break;
                }
            }
            
            // If not found, add new entry
            if (!found)
            {
                appearanceList.Add(updatedAppearance);
            }
        }
        
        // Convert back to array
        saveFile.activeAppearance = appearanceList.ToArray();
        
        // One event for the whole batch; the log counts the items passed in, including ones that
        // replaced existing entries.
        OnUpdateData?.Invoke();
        Debug.Log($"Batch updated {updatedAppearances.Count} appearances in PlayerData");
    }
    public void SetSaveFilePayload(SaveFilePayload newPayload)
    {
       // Stores what SaveFilePayload.Clone returns rather than newPayload itself, then raises
       // OnUpdateData.
       saveFile = SaveFilePayload.Clone(newPayload);

        OnUpdateData?.Invoke();
    }

    public SaveFilePayload GetSaveFilePayload()
    {
        // Returns the held payload as is, without the Clone step used when setting it.
        return saveFile;
    }
    
    public void SetActiveStreamCategory(string categoryName)
    {
        // Raises the event on every call, even when the category is unchanged.
        saveFile.activeStreamCategory = categoryName;
        
        OnStreamCategoryChanged?.Invoke();
    }

    public void SetLevel(int newLevel)
    {
        // Same level: nothing is stored and no event fires.
        if (newLevel == saveFile.level)
        {
            return;
        }
        
        saveFile.level = newLevel;

        OnLevelChanged?.Invoke();
    }
    
    
    public void SetExperiencePoints(float newExperiencePoints)
    {
        // Stores and raises the event unconditionally.
        saveFile.experiencePoints = newExperiencePoints;
        
        OnExperiencePointsChanged?.Invoke();
    }

    public void SetBits(float newBits)
    {
        // Differences under 0.01 are ignored: from 10, a call with 10.005 keeps 10 and raises
        // nothing, while 10.02 is stored and announced.
        if (Mathf.Abs(newBits - saveFile.bits) < 0.01f)
        {
            return;
        }
        
        saveFile.bits = newBits;
        
        OnBitsChanged?.Invoke();
    }
    
    public void SetClicks(int newClicks)
    {
        saveFile.clicks = newClicks;
        
        OnClicksChanged?.Invoke();
    }

    public void AddUnlockedStreamCategory(string categoryName)
    {
        // Appends without a duplicate check and raises no event; the list constructor expects the
        // current array to be non-null.
        var list = new List<string>(UnlockedStreamCategories);
        list.Add(categoryName);

        saveFile.unlockedStreamCategories = list.ToArray();
    }

    public void SetMonitorLevel(int value)
    {
        // The equipment level setters store any value without range checks and always raise
        // OnUpdateData.
        saveFile.monitorLevel = value;
        
        OnUpdateData?.Invoke();
    }

    public void SetKeyboardLevel(int value)
    {
        saveFile.keyboardLevel = value;
        
        OnUpdateData?.Invoke();
    }

    public void SetMouseLevel(int value)
    {
        saveFile.mouseLevel = value;
        
        OnUpdateData?.Invoke();
    }
    
    public void SetHeadsetLevel(int value)
    {
        saveFile.headsetLevel = value;
        
        OnUpdateData?.Invoke();
    }
    
    public void SetMicrophoneLevel(int value)
    {
        saveFile.microphoneLevel = value;
        
        OnUpdateData?.Invoke();
    }
    
    public void SetCameraLevel(int value)
    {
        saveFile.cameraLevel = value;
        
        OnUpdateData?.Invoke();
    }
    
    
    public bool IsBoostActive(BoostType type)
    {
        // An entry of this type counts as active; remaining duration is not checked here.
        if (saveFile.activeBoosts == null) return false;
        
        foreach (var boost in saveFile.activeBoosts)
        {
            if (boost.type == type) return true;
        }
        return false;
    }
    
    /// <summary>
    /// At most one boost per type is kept: a match is overwritten, otherwise the boost is appended.
    /// </summary>
    public void AddBoost(Boost boost)
    {
        // A null array becomes empty so the search and copy below can run.
        if (saveFile.activeBoosts == null)
            saveFile.activeBoosts = Array.Empty<Boost>();
        
        // Replace existing boost of same type
        for (int i = 0; i < saveFile.activeBoosts.Length; i++)
        {
            if (saveFile.activeBoosts[i].type == boost.type)
            {
                saveFile.activeBoosts[i] = boost;
                OnUpdateData?.Invoke();
                return;
            }
        }
        
        // Add new boost
        var newBoosts = new Boost[saveFile.activeBoosts.Length + 1];
        Array.Copy(saveFile.activeBoosts, newBoosts, saveFile.activeBoosts.Length);
        newBoosts[saveFile.activeBoosts.Length] = boost;
        saveFile.activeBoosts = newBoosts;
        
        OnUpdateData?.Invoke();
    }
    
    public void RemoveBoost(BoostType type)
    {
        if (saveFile.activeBoosts == null) return;
        
        var list = new List<Boost>(saveFile.activeBoosts);
        // Removes every entry of the type; OnUpdateData fires even when none matched.
        list.RemoveAll(b => b.type == type);
        saveFile.activeBoosts = list.ToArray();
        
        OnUpdateData?.Invoke();
    }
    
    public void UpdateBoosts(float deltaTime)
    {
        if (saveFile.activeBoosts == null) return;
        
        // Calls UpdateDuration on each boost with the given frame time; entries are not removed
        // and no event is raised here.
        foreach (var boost in saveFile.activeBoosts)
        {
            boost.UpdateDuration(deltaTime);
        }
    }
    
    public void SetAppearanceColourHSV(AppearanceType type, int hue, int saturation, int brightness)
    {
        Debug.Log("Not implemented: SetAppearanceColourHSV for type " + type);
        
    }
    
    public void SetAppearance(Appearance appearance)
    {
        
        Debug.Log("Not implemented: SetAppearance for appearance " + appearance.name);
        
    }
    
    /// <summary>
    /// Gets the appearance data for the specified type
    /// If multiple appearances of the same type exist, returns the first one
    /// </summary>
    public SavedAppearance? GetSavedAppearance(AppearanceType type)
    {
        Debug.Log($"PLAYER DATA: Getting appearance for type: {type}");
        
        if (saveFile.activeAppearance == null)
        {
            Debug.Log("No active appearance found.");
            return null;
        }
        
        // Matches on type alone, so with several slots of one type the lowest-index entry wins;
        // null when the array is missing or nothing matches.
        for (int i = 0; i < saveFile.activeAppearance.Length; i++)
        {
            if (saveFile.activeAppearance[i].appearanceType == type)
            {
                Debug.Log($"PLAYER DATA: Found appearance: {saveFile.activeAppearance[i].appearanceName}");
                return saveFile.activeAppearance[i];
            }
        }
        
        return null;
    }
    
    /// <summary>
    /// Gets all active appearance data, including multiple items of the same type
    /// </summary>
    public SavedAppearance[] GetAllActiveAppearance()
    {
        // A missing array reads as empty; otherwise the stored array itself is returned.
        return saveFile.activeAppearance ?? Array.Empty<SavedAppearance>();
    }
    
    public bool IsAppearanceUnlocked(AppearanceType type, string appearanceName)
    {
        if (saveFile.unlockedAppearances == null)
        {
            return false;
        }
        
        foreach (var unlockedAppearance in saveFile.unlockedAppearances)
        {
            // Both the type and the exact, case-sensitive name must match.
            if (unlockedAppearance.appearanceType == type && unlockedAppearance.appearanceName == appearanceName)
            {
                return true;
            }
        }
        
        return false;
    }

    public void AddUnlockedAppearance(AppearanceType type, string appearanceName)
    {
        if (saveFile.unlockedAppearances == null)
        {
            saveFile.unlockedAppearances = new UnlockedAppearance[0];
        }
        
        // Duplicates log a warning and leave the array unchanged with no event.
        if (IsAppearanceUnlocked(type, appearanceName))
        {
            Debug.LogWarning($"Appearance {appearanceName} for type {type} is already unlocked.");
            return;
        }
        
        var newUnlockedAppearance = new UnlockedAppearance
        {
            appearanceType = type,
            appearanceName = appearanceName
        };
        
        // Grown by copying, as in UpdateActiveAppearance.
        UnlockedAppearance[] updatedAppearances = new UnlockedAppearance[saveFile.unlockedAppearances.Length + 1];
        for (int i = 0; i < saveFile.unlockedAppearances.Length; i++)
        {
            updatedAppearances[i] = saveFile.unlockedAppearances[i];
        }
        updatedAppearances[saveFile.unlockedAppearances.Length] = newUnlockedAppearance;
        saveFile.unlockedAppearances = updatedAppearances;

        OnUpdateData?.Invoke();
        Debug.Log($"Added unlocked appearance: {appearanceName} ({type})");
    }
    
    /// <summary>
    /// Gets the relationship level with a sponsor
    /// </summary>
    /// <param name="sponsorName">The name of the sponsor</param>
    /// <returns>The relationship level or 0 if not found</returns>
    public int GetSponsorLevel(string sponsorName)
    {
        if (string.IsNullOrEmpty(sponsorName))
            return 0;
        
        // A missing array is searched as empty. Array.Find returns the default value when nothing
        // matches, which the next check turns into 0; a sponsor at level 3 yields 3.
        SponsorRelationship relationship = System.Array.Find(saveFile.sponsorRelationships ?? System.Array.Empty<SponsorRelationship>(),
            r => r.name == sponsorName);
        
        if (!relationship.Equals(default(SponsorRelationship)))
            return relationship.level;
        
        return 0;
    }

    /// <summary>
    /// Upgrades the relationship with a sponsor by the specified amount
    /// </summary>
    /// <param name="sponsorName">The name of the sponsor</param>
    /// <param name="progressAmount">The amount to increase the progress by (a full level is 1)</param>
    public void UpgradeSponsorRelationship(string sponsorName, float progressAmount = 0.25f)
    {
        if (string.IsNullOrEmpty(sponsorName))
            return;
        
        // Get or create the sponsor relationships list
        var relationships = new List<SponsorRelationship>(saveFile.sponsorRelationships ?? Array.Empty<SponsorRelationship>());
        
        // Find the relationship or create a new one
        int relationshipIndex = relationships.FindIndex(r => r.name == sponsorName);
        // A first upgrade only creates the entry at level 1 with zero progress; progressAmount is
        // not applied to it.
        if (relationshipIndex == -1)
        {
            relationships.Add(new SponsorRelationship
            {
                name = sponsorName,
                level = 1,  // Default to level 1
                progress = 0 // Default progress is 0
            });
        }
        else
        {
            // Update the relationship
            SponsorRelationship updatedRelationship = relationships[relationshipIndex];
            updatedRelationship.progress += progressAmount;
            // Whole units of progress carry into levels: level 2 at 0.75 plus 0.5 reaches 1.25,
            // leaving level 3 at 0.25, and 2.3 from 0 adds two levels. Negative amounts lower
            // progress but never the level.
            while (updatedRelationship.progress >= 1)
            {
                updatedRelationship.level++;
                updatedRelationship.progress -= 1;
            }
            relationships[relationshipIndex] = updatedRelationship;
        }
        
        // Update the save file
        saveFile.sponsorRelationships = relationships.ToArray();
        
        OnUpdateData?.Invoke();
    }

    /// <summary>
    /// Gets all saved appearance presets for the player
    /// </summary>
    public AppearancePreset[] GetAppearancePresets()
    {
        // A missing array reads as empty.
        return saveFile.appearancePresets ?? Array.Empty<AppearancePreset>();
    }
    
    /// <summary>
    /// Saves a new appearance preset with the given name and appearance configuration
    /// </summary>
    public void SaveAppearancePreset(string presetName, SavedAppearance[] appearances)
    {
        // Ensure the appearance presets array exists
        if (saveFile.appearancePresets == null)
        {
            saveFile.appearancePresets = new AppearancePreset[0];
        }
        
        // Check if a preset with this name already exists
        for (int i = 0; i < saveFile.appearancePresets.Length; i++)
        {
            // Names match exactly; on a match only the appearances are replaced, and the given
            // array is stored as is.
            if (saveFile.appearancePresets[i].presetName == presetName)
            {
                // Update existing preset
                saveFile.appearancePresets[i].appearances = appearances;
                OnUpdateData?.Invoke();
                return;
            }
        }
        
        // Create a new preset
        var newPreset = new AppearancePreset
        {
            presetName = presetName,
            appearances = appearances
        };
        
        // Add the new preset to the array
        var updatedPresets = new AppearancePreset[saveFile.appearancePresets.Length + 1];
        // No match: the preset array grows by one with the new preset last.
        for (int i = 0; i < saveFile.appearancePresets.Length; i++)
        {
            updatedPresets[i] = saveFile.appearancePresets[i];
        }
        updatedPresets[saveFile.appearancePresets.Length] = newPreset;
        saveFile.appearancePresets = updatedPresets;
        
        OnUpdateData?.Invoke();
    }
    
    /// <summary>
    /// Deletes a preset by name
    /// </summary>
    public void DeleteAppearancePreset(string presetName)
    {
        if (saveFile.appearancePresets == null)
        {
            return;
        }
        
        var presetList = new List<AppearancePreset>(saveFile.appearancePresets);
        // Every preset with this name is removed; the event fires even when none matched.
        presetList.RemoveAll(p => p.presetName == presetName);
        saveFile.appearancePresets = presetList.ToArray();
        
        OnUpdateData?.Invoke();
    }
}
