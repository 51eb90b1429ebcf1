using UnityEngine;
using UnityEngine.UI;
using TMPro;

/// <summary>
/// Category button component for the new category overlay system.
/// Replaces the complex StreamCategoryButtonSetup with a simple, lightweight design.
/// </summary>
public class CategoryButtonComponent : MonoBehaviour
{
    [SerializeField]
    private PurchaseButton purchaseButton;

    [SerializeField]
    private GameObject costContent;

    [SerializeField]
    private GameObject progressContent;

    [SerializeField]
    private TextMeshProUGUI progressText;

    [SerializeField]
    private Image iconImage;

    public PurchaseButton PurchaseButton => purchaseButton;

    public GameObject CostContent => costContent;

    /// <summary>
    /// Configure button for a purchasable category
    /// </summary>
    public void Configure(Sprite icon, int cost)
    {
        iconImage.sprite = icon;
        costContent.SetActive(true);
        progressContent.SetActive(false);
        purchaseButton.SetCost(cost);
    }

    /// <summary>
    /// Show progress for a category that's currently being unlocked
    /// </summary>
    public void SetProgress(int progress)
    {
        // Cost content stays as it was. For example, 3 shows "3/10", and values above 10 are not
        // clamped.
        progressContent.SetActive(true);
        progressText.text = $"{progress}/10";
    }
}
