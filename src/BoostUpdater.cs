using UnityEngine;

/// <summary>
/// Updates all active boost timers from PlayerData.
/// Boosts are owned by PlayerData, this just drives the countdown.
/// </summary>
public class BoostUpdater : MonoBehaviour
{
    private PlayerData playerData => GameManager.PlayerData;

    private void Update()
    {
        // Update all active boosts in PlayerData
        playerData.UpdateBoosts(Time.deltaTime);
    }
}
