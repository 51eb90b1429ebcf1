using UnityEngine;
using UnityEngine.Events;
using PrimeTween;

// Main orchestrator that delegates to specialist components
[RequireComponent(typeof(AppearanceManager))]
public class CustomiseAppearance : MonoBehaviour
{
    /// <summary>
    /// Runs the appearance delegates. Their setup order in Awake matters.
    /// </summary>
    private AppearanceManager appearanceManager;
    
    [SerializeField] private UIMenu appearanceItemsMenu;
    [SerializeField] private CustomiseColour customiseColour;

    // Delegated responsibilities
    [SerializeField] private CacheAppearances cacheAppearances;
    [SerializeField] private LoadSavedAppearance loadSavedAppearance;
    [SerializeField] private SpawnAppearanceOptions spawnAppearanceOptions;
    [SerializeField] private ApplyAppearanceMode applyAppearanceMode;
    [SerializeField] private ApplyAppearance applyAppearance;
    [SerializeField] private SaveAppearance saveAppearance;
    [SerializeField] private BuyAppearance buyAppearance;
    [SerializeField] private SetAppearanceSprites setAppearanceSprites;
    [SerializeField] private ApplyStateBasedAppearance applyStateBasedAppearance;

    // Initialise and cache appearances on Awake
    private void Awake()
    {
        // Caching runs before the other delegates because they and the mood overrides read the
        // dictionaries it fills.
        appearanceManager = GetComponent<AppearanceManager>();

        // Cache all appearances first
        cacheAppearances.Initialise(appearanceManager);

        // Initialise deletage Components
        loadSavedAppearance.Initialise(appearanceManager);
        spawnAppearanceOptions.Initialise(appearanceManager);
        applyAppearance.Initialise(appearanceManager);
        saveAppearance.Initialise(appearanceManager);
        buyAppearance.Initialise(appearanceManager);
        setAppearanceSprites.Initialise(appearanceManager);
        applyAppearanceMode.Initialise(appearanceManager);
        // This snapshots the equipped entries from PlayerData before Start loads them into the
        // manager.
        applyStateBasedAppearance.Initialise(appearanceManager, appearanceManager.PlayerData, setAppearanceSprites);

        // Setup appearance item references between components
        SetupAppearanceItemReferences();
    }

    // Setup references between appearance item components
    private void SetupAppearanceItemReferences()
    {
        // Share cached appearance items with ApplyAppearance and BuyAppearance
        applyAppearance.SetAppearanceItemComponents(spawnAppearanceOptions.CachedAppearanceItems);
        // Both share the array cached by spawnAppearanceOptions, so this must follow its
        // Initialise.
        buyAppearance.SetAppearanceItemComponents(spawnAppearanceOptions.CachedAppearanceItems);

        // Share appearance items menu with ApplyAppearance
        applyAppearance.SetAppearanceMenu(appearanceItemsMenu);

        // Share SaveAppearance between delegates
        applyAppearance.SetSaveAppearance(saveAppearance);
        // The same SaveAppearance instance is shared, so suppression during load reaches the
        // saving listener.
        loadSavedAppearance.SetSaveAppearance(saveAppearance);

        if (customiseColour != null)
        {
            // Colours are saved whenever the items menu closes. The same method is unbound in
            // OnDestroy.
            appearanceItemsMenu.BindOnMenuClosed(customiseColour.SaveCurrentColours);
        }
    }

    // Initialise with saved appearance in Start
    private void Start()
    {
        // Unity runs Start after every Awake, so saved looks are applied once all delegates are
        // initialised.
        loadSavedAppearance.Load();
    }
    
    // Called by CharacterAnimationManager to change mood
    public void SetMood(Mood mood)
    {
        applyStateBasedAppearance?.SetMood(mood);
    }
    
    // Accessor to allow components to reach the sprite setter
    public SetAppearanceSprites GetSetAppearanceSprites()
    {
        return setAppearanceSprites;
    }

    // Cleanup subscriptions
    private void OnDestroy()
    {
        spawnAppearanceOptions?.Cleanup();
        applyStateBasedAppearance?.Cleanup();

        if (customiseColour != null)
        {
            appearanceItemsMenu.UnbindOnMenuClosed(customiseColour.SaveCurrentColours);
        }
    }
}
