/*
 * Serialized data for stream categories: each entry has a name, icon, unlock cost and sponsor
 * list, and the ScriptableObject asset holds the ordered array that other code indexes by
 * position.
 */
using System;
using UnityEngine;

[Serializable]
public struct StreamCategory
{
    [SerializeField] private string name;
    [SerializeField] private Sprite icon;
    [SerializeField] private int unlockCost;
    [SerializeField] private Sponsor[] sponsors;
    
    public string Name => name;
    public Sprite Icon => icon;
    public int UnlockCost => unlockCost;
    public Sponsor[] Sponsors => sponsors;
}

[CreateAssetMenu(fileName = "StreamCategories", menuName = "Scriptable Objects/StreamCategories")]
public class StreamCategories : ScriptableObject
{
    [SerializeField] private StreamCategory[] categories;
    
    public StreamCategory[] Categories => categories;
}
