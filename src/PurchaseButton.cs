/*
 * A button that holds a currency type and a cost for a purchase, and can be locked. While it is
 * locked it stays non-interactable and SetPurchaseable is ignored. Clearing a lock that was set
 * raises OnPurchaseUnlocked so listeners can re-evaluate it. Each enable invokes OnRequestUpdate
 * so a listener can refresh the cost and the state.
 */
using LanvoNor.UI;
using TMPro;
using UnityEngine;

public class PurchaseButton : BetterButton
{
    [SerializeField] private CurrencyType currencyType;
    [SerializeField] private float cost;
    [SerializeField] private TextMeshProUGUI titleText;
    [SerializeField] private TextMeshProUGUI costText;
    [SerializeField] private bool isPurchaseLocked;

    public UnityEngine.Events.UnityAction<PurchaseButton> OnRequestUpdate;
    public event System.Action<PurchaseButton> OnPurchaseUnlocked;

    public CurrencyType CurrencyType => currencyType;
    public float Cost => cost;
    public bool IsPurchaseLocked => isPurchaseLocked;


    protected override void Awake()
    {
        base.Awake();

        if (isPurchaseLocked)
        {
            interactable = false;
        }
    }

    protected override void OnEnable()
    {
        base.OnEnable();
        OnRequestUpdate?.Invoke(this);
    }

    public void SetCost(float newCost)
    {
        cost = newCost;
        // The shown cost is rounded to a whole number before formatting, so 1234.6 is shown as
        // 1.235K, while the stored cost keeps the fraction.
        SetCostText(NumberFormatter.FormatBigNumber(Mathf.RoundToInt(newCost)));
    }

    public void SetCurrencyType(CurrencyType newCurrencyType)
    {
        if (currencyType == newCurrencyType)
        {
            return;
        }

        currencyType = newCurrencyType;
    }

    public void SetTitleText(string newTitle)
    {
        if (titleText != null)
        {
            titleText.text = newTitle;
        }
    }

    public void SetCostText(string newCostText)
    {
        if (costText == null)
        {
            return;
        }

        costText.text = newCostText;
    }

    public void SetPurchaseable(bool purchasable)
    {
        if (isPurchaseLocked)
        {
            return;
        }

        interactable = purchasable;
    }

    public void SetPurchaseLocked(bool isLocked)
    {
        bool wasLocked = isPurchaseLocked;
        isPurchaseLocked = isLocked;

        if (isPurchaseLocked)
        {
            interactable = false;
            return;
        }

        // Only a change from locked to unlocked raises the event; interactable stays false until
        // someone calls SetPurchaseable.
        if (wasLocked)
        {
            OnPurchaseUnlocked?.Invoke(this);
        }
    }
}
