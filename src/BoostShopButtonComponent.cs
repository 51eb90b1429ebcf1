using UnityEngine;

/// <summary>
/// Component for boost shop buttons that manages buy/locked content switching
/// and supports blocking purchases when the boost is already active.
/// </summary>
public class BoostShopButtonComponent : MonoBehaviour
{
    [SerializeField]
    private PurchaseButton purchaseButton;

    [SerializeField]
    private GameObject buyContent;

    [SerializeField]
    private GameObject lockedContent;

    public PurchaseButton PurchaseButton => purchaseButton;

    /// <summary>
    /// Sets the button state based on whether the boost is currently active.
    /// </summary>
    /// <param name="isActive">True if the boost is active (shows locked content), false otherwise</param>
    public void SetBoostActive(bool isActive)
    {
        // Show/hide content
        buyContent.SetActive(!isActive);
        lockedContent.SetActive(isActive);

        // Lock/unlock button
        purchaseButton.SetPurchaseLocked(isActive);
    }
}
