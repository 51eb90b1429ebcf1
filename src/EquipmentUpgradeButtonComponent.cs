using UnityEngine;

/// <summary>
/// One equipment slot in the shop: its purchase button, its tooltip and the content shown for the
/// normal, maxed and demo-maxed states.
/// </summary>
public class EquipmentUpgradeButtonComponent : MonoBehaviour
{
    [SerializeField]
    private PurchaseButton purchaseButton;

    [SerializeField]
    private Tooltip tooltip;

    [SerializeField]
    private GameObject normalContent;

    [SerializeField]
    private GameObject maxedContent;

    [SerializeField]
    private GameObject demoMaxedContent;

    public PurchaseButton PurchaseButton => purchaseButton;
    public Tooltip Tooltip => tooltip;

    public void SetNormal()
    {
        ShowContent(normalContent);
    }

    public void SetMaxed()
    {
        ShowContent(maxedContent);
    }

    public void SetDemoMaxed()
    {
        ShowContent(demoMaxedContent);
    }

    private void ShowContent(GameObject content)
    {
        normalContent.SetActive(content == normalContent);
        maxedContent.SetActive(content == maxedContent);
        demoMaxedContent.SetActive(content == demoMaxedContent);
    }
}
