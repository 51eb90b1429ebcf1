/*
 * Holds two inspector-set viewer floats, a base value and a growth rate, both exposed read-only.
 */
using UnityEngine;

[System.Serializable]
public class GameConfigViewers
{
    [SerializeField] private float baseViewers;
    [SerializeField] private float viewersGrowthRate;
    
    public float BaseViewers => baseViewers;
    public float ViewersGrowthRate => viewersGrowthRate;
}
