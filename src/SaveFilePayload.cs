/*
 * Serializable container for player progress, upgrades, appearances, boosts and presets, written
 * to the save file as JSON.
 */
using System;
using UnityEngine;

[Serializable]
public class SaveFilePayload
{
    public int level;
    public float experiencePoints;
    public float bits;
    public int clicks;
    public string activeStreamCategory;
    public string[] unlockedStreamCategories;
    public SponsorRelationship[] sponsorRelationships;
    public int monitorLevel;
    public int keyboardLevel;
    public int mouseLevel;
    public int microphoneLevel;
    public int headsetLevel;
    public int cameraLevel;
    public SavedAppearance[] activeAppearance;
    public UnlockedAppearance[] unlockedAppearances;
    public Boost[] activeBoosts;
    public AppearancePreset[] appearancePresets;

    /// <summary>
    /// Returns null for null input; otherwise it makes a shallow copy. Numbers and strings are
    /// copied, but every array field still points at the source's array, so replacing
    /// activeAppearance[0] through the clone also changes the source. Assigning a new array to a
    /// field of the clone does not affect the source.
    /// </summary>
    public static SaveFilePayload Clone(SaveFilePayload source)
    {
        if (source == null)
        {
            return null;
        }

        return new SaveFilePayload
        {
            level = source.level,
            experiencePoints = source.experiencePoints,
            bits = source.bits,
            clicks = source.clicks,
            activeStreamCategory = source.activeStreamCategory,
            sponsorRelationships = source.sponsorRelationships,
            unlockedStreamCategories = source.unlockedStreamCategories,
            monitorLevel = source.monitorLevel,
            keyboardLevel = source.keyboardLevel,
            mouseLevel = source.mouseLevel,
            microphoneLevel = source.microphoneLevel,
            headsetLevel = source.headsetLevel,
            cameraLevel = source.cameraLevel,
            activeBoosts = source.activeBoosts,
            activeAppearance = source.activeAppearance,
            unlockedAppearances = source.unlockedAppearances,
            appearancePresets = source.appearancePresets
        };
    }
}
