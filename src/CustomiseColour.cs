/*
 * Holds the scene references and the shared AppliedLayerColours array, and wires six serialized
 * helper objects that reach each other only through this class. Awake hands each helper this
 * instance and subscribes to the customisation events. Start, which runs after every Awake, loads
 * colours, binds the layer and skin buttons and paints the skin button.
 */
using UnityEngine;
using UnityEngine.UI;

public class CustomiseColour : MonoBehaviour
{
  [SerializeField] private AppearanceManager appearanceManager;
  [SerializeField] private ColourButtonComponent[] colourButtons;
  [SerializeField] private ColourButtonComponent skinColourButton;
  [SerializeField] private SpriteRenderer bodyLayer1SpriteRenderer;
  [SerializeField] private SpriteRenderer bodyLayer2SpriteRenderer;
  [SerializeField] private HSV bodyLayer2HSVOffset;

  [Header("Component Scripts")]
  [SerializeField] private LoadAppearanceColours loadAppearanceColours;
  [SerializeField] private ApplyAppearanceColours applyAppearanceColours;
  [SerializeField] private CustomiseAppearanceColours customiseAppearanceColours;
  [SerializeField] private SaveAppearanceColours saveAppearanceColours;
  [SerializeField] private ResetToDefaultColours resetToDefaultColours;
  [SerializeField] private RandomiseAppearanceColours randomiseAppearanceColours;

  public AppearanceManager AppearanceManager => appearanceManager;
  public ColourButtonComponent[] ColourButtons => colourButtons;
  public ColourButtonComponent SkinColourButton => skinColourButton;
  public SpriteRenderer BodyLayer1SpriteRenderer => bodyLayer1SpriteRenderer;
  public SpriteRenderer BodyLayer2SpriteRenderer => bodyLayer2SpriteRenderer;
  public HSV BodyLayer2HSVOffset => bodyLayer2HSVOffset;

  /// <summary>
  /// One HSV per colourable layer of the active appearance, in layer order, or null when there is
  /// none. The property returns this array itself, so CustomiseAppearanceColours edits it in place.
  /// </summary>
  private HSV[] appliedLayerColours;
  public HSV[] AppliedLayerColours => appliedLayerColours;

  public PlayerData PlayerData => GameManager.PlayerData;

  private void Awake()
  {
    // LoadAppearanceColours subscribes to AppearanceManager events during its Initialise.
    loadAppearanceColours.Initialise(this);
    applyAppearanceColours.Initialise(this);
    customiseAppearanceColours.Initialise(this);
    saveAppearanceColours.Initialise(this);
    resetToDefaultColours.Initialise(this);
    randomiseAppearanceColours.Initialise(this);

    customiseAppearanceColours.OnColourApplied += OnColourApplied;
    customiseAppearanceColours.OnColourSaved += OnColourSaved;
  }

  private void Start()
  {
    loadAppearanceColours.LoadColours();
    customiseAppearanceColours.BindAppearanceColourButtons();
    customiseAppearanceColours.BindSkinColourButton(skinColourButton);
    customiseAppearanceColours.LoadSkinButtonColor();
  }

  private void OnColourApplied()
  {
    applyAppearanceColours.ApplyColours();
  }

  private void OnColourSaved()
  {
    saveAppearanceColours.SaveColours();
  }

  /// <summary>
  /// Stores a copy, so later changes to the caller's array don't reach the applied colours. Null
  /// clears them.
  /// </summary>
  public void SetAppliedLayerColours(HSV[] colours)
  {
    if (colours == null)
    {
      appliedLayerColours = null;
      return;
    }

    appliedLayerColours = new HSV[colours.Length];
    System.Array.Copy(colours, appliedLayerColours, colours.Length);
  }

  public void ApplyCurrentColours()
  {
    applyAppearanceColours.ApplyColours();
  }

  public void RefreshColourUI()
  {
    customiseAppearanceColours.RefreshActiveLayerColour();
  }

  public void SaveCurrentColours()
  {
    saveAppearanceColours.SaveColours();
  }
}
