/*
 * Runs the boost section of the shop, with three purchase buttons that each spend bits and ask
 * BoostManager to apply one boost. The arrays are parallel by index, so button i buys
 * boostTypes[i] at boostCosts[i], in the order Overclock, Viewbot, Agent. Costs are read from the
 * boost config when the component wakes. BoostManager's applied and expired events then refresh
 * the active state of the matching button.
 */
using UnityEngine;
using UnityEngine.Events;

public class ShopBoost : MonoBehaviour
{
    [SerializeField] private BoostManager BoostManager;
    /// <summary>
    /// Must be ordered like boostTypes, since each button is paired with a type by position.
    /// </summary>
    [SerializeField] private BoostShopButtonComponent[] boostShopButtons;
    
    private BoostType[] boostTypes = { BoostType.Overclock, BoostType.Viewbot, BoostType.Agent };
    /// <summary>
    /// Holds the closure bound to each button, indexed like boostTypes.
    /// </summary>
    private UnityAction[] purchaseActions = new UnityAction[3];
    private int[] boostCosts = new int[3];

    private PlayerData playerData => GameManager.PlayerData;
    private GameConfigBoost gameConfigBoost => GameManager.GameConfigBoost;

    private void Awake()
    {
        RecordBoostCosts();
        ConfigurePurchaseButtons();

        BoostManager.OnBoostApplied += UpdateButtonStates;
        BoostManager.OnBoostExpired += UpdateButtonStates;
    }

    private void OnDestroy()
    {
        BoostManager.OnBoostApplied -= UpdateButtonStates;
        BoostManager.OnBoostExpired -= UpdateButtonStates;
    }

    private void RecordBoostCosts()
    {
        boostCosts[0] = gameConfigBoost.OverclockBoostCost;
        boostCosts[1] = gameConfigBoost.ViewbotBoostCost;
        boostCosts[2] = gameConfigBoost.AgentBoostCost;
    }

    private void ConfigurePurchaseButtons()
    {
        for (int i = 0; i < boostShopButtons.Length; i++)
        {
            // A fresh copy per iteration, so each closure captures its own index instead of the
            // loop variable's final value.
            int index = i;
            purchaseActions[index] = () => PurchaseBoost(boostTypes[index]);
            boostShopButtons[index].PurchaseButton.BindOnPress(purchaseActions[index]);
            boostShopButtons[index].PurchaseButton.SetCost(boostCosts[index]);
            // When a button reports that its purchase is unlocked, it is marked purchaseable.
            boostShopButtons[index].PurchaseButton.OnPurchaseUnlocked += button => button.SetPurchaseable(true);
        }
    }

    private void PurchaseBoost(BoostType boostType)
    {
        Debug.Log($"Attempting to purchase boost: {boostType}");
        
        // The cost is read from config again instead of from boostCosts. The boost is applied only
        // if SpendBits reports that the bits were spent.
        if (Currency.SpendBits(GetBoostCost(boostType)))
        {
            BoostManager.ApplyBoost(boostType);
            Debug.Log($"Purchased boost: {boostType}");
        }
        else
        {
            Debug.Log($"Not enough bits to purchase boost: {boostType}");
        }
    }

    private int GetBoostCost(BoostType boostType)
    {
        // Types not listed cost 0.
        return boostType switch
        {
            BoostType.Overclock => gameConfigBoost.OverclockBoostCost,
            BoostType.Viewbot => gameConfigBoost.ViewbotBoostCost,
            BoostType.Agent => gameConfigBoost.AgentBoostCost,
            _ => 0
        };
    }

    private void UpdateButtonStates(Boost boost)
    {
        // Finds the button whose position matches the boost's type and shows whether the boost is
        // now active. A type missing from boostTypes changes no button.
        for (int i = 0; i < boostTypes.Length; i++)
        {
            if (boostTypes[i] == boost.type)
            {
                boostShopButtons[i].SetBoostActive(boost.IsActive());
                break;
            }
        }
    }
}
