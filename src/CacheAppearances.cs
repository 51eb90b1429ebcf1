/*
 * Loads every AppearanceItemData asset from Resources, one folder per AppearanceType value, and
 * fills three lookup tables on the shared AppearanceManager: appearance assets and item data keyed
 * by "Type.name", plus item lists grouped by type. CustomiseAppearance runs Initialise first in
 * Awake, because the other components read these tables.
 */
using System.Collections.Generic;
using System.Text;
using UnityEngine;

[System.Serializable]
public class CacheAppearances
{
    private AppearanceManager appearanceManager;

    // Resource path for appearance assets
    private const string appearancePath = "Appearance/";

    // Initialise the component with the appearance manager
    public void Initialise(AppearanceManager _appearanceManager)
    {
        appearanceManager = _appearanceManager;
        // Each run assigns fresh dictionaries, so any earlier cached entries are discarded rather
        // than merged.
        CacheAllAppearances();
    }

    // Cache all appearance data from Resources folder
    private void CacheAllAppearances()
    {
        // Initialise dictionaries
        appearanceManager.appearanceDict = new Dictionary<string, Appearance>();
        appearanceManager.appearanceTypeDict = new Dictionary<AppearanceType, List<AppearanceItemData>>();
        appearanceManager.appearanceItemDataDict = new Dictionary<string, AppearanceItemData>();

        // Counter for total loaded appearances
        int totalLoaded = 0;
        StringBuilder loadLog = new StringBuilder();
        loadLog.AppendLine("=== Cached Appearances ===");

        // Load all appearances for each type
        foreach (AppearanceType appearanceType in System.Enum.GetValues(typeof(AppearanceType)))
        {
            string typePath = appearancePath + appearanceType.ToString();
            // The folder path is the prefix plus the enum name, so AppearanceType.Accessory loads
            // from "Appearance/Accessory".
            AppearanceItemData[] appearanceItemDataArray = Resources.LoadAll<AppearanceItemData>(typePath);

            if (appearanceItemDataArray != null && appearanceItemDataArray.Length > 0)
            {
                // Initialise list for this type if it doesn't exist
                if (!appearanceManager.appearanceTypeDict.ContainsKey(appearanceType))
                {
                    appearanceManager.appearanceTypeDict[appearanceType] = new List<AppearanceItemData>();
                }

                appearanceManager.appearanceTypeDict[appearanceType].AddRange(appearanceItemDataArray);

                loadLog.AppendLine($"{appearanceType}: {appearanceItemDataArray.Length} items");
                foreach (AppearanceItemData appearanceData in appearanceItemDataArray)
                {
                    // The key uses the asset's own AppearanceType rather than the folder's type,
                    // and matches the "Type.name" format that BuyAppearance and
                    // ApplyStateBasedAppearance rebuild for lookups.
                    string appearanceKey = appearanceData.AppearanceType.ToString() + "." + appearanceData.Appearance.name;
                    // Dictionary.Add throws on a duplicate key, so two assets sharing a type and
                    // appearance name stop caching at that point.
                    appearanceManager.appearanceDict.Add(appearanceKey, appearanceData.Appearance);
                    appearanceManager.appearanceItemDataDict.Add(appearanceKey, appearanceData);
                    totalLoaded++;
                }
            }
        }

        loadLog.AppendLine($"Total: {totalLoaded} appearances cached");
        Debug.Log(loadLog.ToString());
    }
}
