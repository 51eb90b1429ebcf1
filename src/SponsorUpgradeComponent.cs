/*
 * Fills one sponsor slot from outside calls. SetMaxDemoLevel must come before ConfigureSponsor,
 * because the level label reads maxDemoLevel at that moment. One of the upgrade, complete or
 * demo-complete calls then picks which single panel shows and whether the purchase button is
 * locked.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One sponsor slot of the upgrade panel: the sponsor's icon, name, level and progress, its
/// purchase button, and the content shown while it can be upgraded or once it is complete.
/// </summary>
public class SponsorUpgradeComponent : MonoBehaviour
{
    [SerializeField]
    private PurchaseButton purchaseButton;

    [SerializeField]
    private Image iconImage;

    [SerializeField]
    private TextMeshProUGUI nameText;

    [SerializeField]
    private TextMeshProUGUI levelText;

    [SerializeField]
    private Image progressBar;

    [SerializeField]
    private GameObject upgradeContent;

    [SerializeField]
    private GameObject completeContent;

    [SerializeField]
    private GameObject demoCompleteContent;

    /// <summary>
    /// Stays zero until SetMaxDemoLevel runs, so a slot configured earlier shows a label such as
    /// "Lv. 3/0".
    /// </summary>
    private int maxDemoLevel;

    public PurchaseButton PurchaseButton => purchaseButton;

    public void SetMaxDemoLevel(int level)
    {
        maxDemoLevel = level;
    }

    public void ConfigureSponsor(Sponsor sponsor, SponsorRelationship relationship)
    {
        gameObject.SetActive(true);
        iconImage.sprite = sponsor.Icon;
        nameText.text = sponsor.Name;
        levelText.text = $"Lv. {relationship.level}/{maxDemoLevel}";
        // Unity clamps fillAmount to 0..1, so progress is read as a fraction: 0.4 fills 40% of the
        // bar.
        progressBar.fillAmount = relationship.progress;
    }

    public void ConfigureUpgradeCost(int cost)
    {
        ShowContent(upgradeContent);
        // Clears any lock left by a complete display, since the same slot can become upgradeable
        // again.
        purchaseButton.SetPurchaseLocked(false);
        purchaseButton.SetPurchaseable(true);
        purchaseButton.SetCost(cost);
    }

    public void CompleteSponsorDisplay()
    {
        ShowContent(completeContent);
        purchaseButton.SetPurchaseLocked(true);
    }

    public void CompleteDemoDisplay()
    {
        ShowContent(demoCompleteContent);
        purchaseButton.SetPurchaseLocked(true);
    }

    public void DisableSponsorDisplay()
    {
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Exactly one panel stays active when content is one of the three. Any other object hides all
    /// of them.
    /// </summary>
    private void ShowContent(GameObject content)
    {
        upgradeContent.SetActive(content == upgradeContent);
        completeContent.SetActive(content == completeContent);
        demoCompleteContent.SetActive(content == demoCompleteContent);
    }
}
