/*
 * Keeps a set of user preferences in PlayerPrefs and pushes them to the systems they control.
 * Awake wires each UI control to a handler that saves the new value under its key and applies it.
 * Start then calls LoadSettings, which fills the controls from PlayerPrefs, falling back to the
 * default fields when a key is absent. LoadSettings also applies volume, menu bar auto-hide,
 * always-on-top, sampling mode and video dimming directly. Booleans are stored as 1 or 0, the FPS
 * as an int, the volume as a float that is divided by 100 before use, and the dimness mode as a
 * string.
 */
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.UI;
using SwordSlashStudio.UI;
using TMPro;

public class SettingsManager : MonoBehaviour
{
    [Header("UI References")]
    [SerializeField] private BetterToggle vsyncToggle;
    [SerializeField] private BetterToggle alwaysOnTopToggle;
    [SerializeField] private ValueSwitch fpsSwitch;
    [SerializeField] private Slider volumeSlider;
    [SerializeField] private BetterToggle minigameToggle;
    [SerializeField] private BetterToggle notificationsToggle;
    [SerializeField] private BetterToggle menuBarAutoHideToggle;
    [SerializeField] private ValueSwitch dimnessModeSwitch;
    [SerializeField] private BetterToggle videoDimmingToggle;
    
    [Header("System References")]
    [SerializeField] private SponsorGame sponsorGame;
    
    /// <summary>
    /// The exposed AudioMixer parameter named here receives the volume in decibels.
    /// </summary>
    [Header("Audio Settings")]
    [SerializeField] private string volumeParameterName = "Volume";
    
    // Default settings
    private bool vsyncDefault = true;
    private bool alwaysOnTopDefault = true;
    private int fpsDefault = 60;
    private float volumeDefault = 100f;
    private bool minigameDefault = true;
    private bool notificationsDefault = true;
    private bool menuBarAutoHideDefault = true;
    /// <summary>
    /// Only "Surroundings" selects the ring sampling mode. This default and any other string select
    /// the full-screen grid.
    /// </summary>
    private string dimnessModeDefault = "FullScreen";
    private bool videoDimmingDefault = true;
    [SerializeField] private AudioMixer masterMixer;
    [SerializeField] private DeskMenuBarAutoHide deskMenuBarAutoHide;
    [SerializeField] private TransparentWindow transparentWindow;
    [SerializeField] private ScreenColourAnalyzer screenColourAnalyzer;
    [SerializeField] private CharacterBrightnessDimmer characterBrightnessDimmer;
    
    /// <summary>
    /// Listeners are attached here, before Start loads saved values into the controls, so the
    /// handlers are in place when the controls are first set.
    /// </summary>
    private void Awake()
    {
        // Add listeners for UI changes
        vsyncToggle.onValueChanged.AddListener(OnUpdateVSync);
        alwaysOnTopToggle.onValueChanged.AddListener(OnUpdateAlwaysOnTop);
        fpsSwitch.OnValueChanged.AddListener(OnUpdateFPS);
        volumeSlider.onValueChanged.AddListener(OnUpdateVolume);
        minigameToggle.onValueChanged.AddListener(OnUpdateMinigameEnabled);
        notificationsToggle.onValueChanged.AddListener(OnUpdateNotificationsEnabled);
        menuBarAutoHideToggle.onValueChanged.AddListener(OnUpdateMenuBarAutoHide);
        dimnessModeSwitch.OnValueChanged.AddListener(OnUpdateDimnessMode);
        videoDimmingToggle.onValueChanged.AddListener(OnUpdateVideoDimming);
    }
    
    private void Start()
    {
        LoadSettings();
    }
    
    private void LoadSettings()
    {
        // Load and apply saved settings
        vsyncToggle.isOn = PlayerPrefs.GetInt("VSync", vsyncDefault ? 1 : 0) == 1;
        // A stored bool counts as true only when the int is exactly 1; any other stored number
        // reads as false.
        alwaysOnTopToggle.isOn = PlayerPrefs.GetInt("AlwaysOnTop", alwaysOnTopDefault ? 1 : 0) == 1;
        // The FPS switch is matched by the string form of the stored int, so 60 is looked up as
        // "60".
        fpsSwitch.SetValueByString(PlayerPrefs.GetInt("FPS", fpsDefault).ToString());
        volumeSlider.value = PlayerPrefs.GetFloat("Volume", volumeDefault);
        minigameToggle.isOn = PlayerPrefs.GetInt("MinigameEnabled", minigameDefault ? 1 : 0) == 1;
        notificationsToggle.isOn = PlayerPrefs.GetInt("NotificationsEnabled", notificationsDefault ? 1 : 0) == 1;
        menuBarAutoHideToggle.isOn = PlayerPrefs.GetInt("MenuBarAutoHide", menuBarAutoHideDefault ? 1 : 0) == 1;
        dimnessModeSwitch.SetValueByString(PlayerPrefs.GetString("DimnessMode", dimnessModeDefault));
        videoDimmingToggle.isOn = PlayerPrefs.GetInt("VideoDimming", videoDimmingDefault ? 1 : 0) == 1;
        
        // Apply settings
        float volumeValue = PlayerPrefs.GetFloat("Volume", volumeDefault) / 100f;
        // Converts the linear value to decibels: 100 gives 1.0 and 0 dB, 50 gives 0.5 and about -6
        // dB, and 10 gives 0.1 and -20 dB. Zero or below maps to -80 dB, because Log10 of zero is
        // negative infinity.
        float dB = volumeValue > 0 ? 20 * Mathf.Log10(volumeValue) : -80f;
        masterMixer.SetFloat(volumeParameterName, dB);
        
        // Apply menu bar auto-hide setting
        if (deskMenuBarAutoHide != null)
        {
            // These systems are optional references and are skipped when unassigned. VSync, FPS,
            // minigame and notification settings reach their systems only through the control
            // listeners, not from this method.
            deskMenuBarAutoHide.SetAutoHideEnabled(PlayerPrefs.GetInt("MenuBarAutoHide", menuBarAutoHideDefault ? 1 : 0) == 1);
        }
        
        // Apply always on top setting
        if (transparentWindow != null)
        {
            transparentWindow.SetAlwaysOnTop(PlayerPrefs.GetInt("AlwaysOnTop", alwaysOnTopDefault ? 1 : 0) == 1);
        }
        
        // Apply screen analysis mode setting
        if (screenColourAnalyzer != null)
        {
            ScreenColourAnalyzer.SamplingMode mode = PlayerPrefs.GetString("DimnessMode", dimnessModeDefault) == "Surroundings" 
                ? ScreenColourAnalyzer.SamplingMode.RingAroundCharacter 
                : ScreenColourAnalyzer.SamplingMode.FullScreenGrid;
            screenColourAnalyzer.SetSamplingMode(mode);
        }
        
        // Apply video dimming setting
        if (characterBrightnessDimmer != null)
        {
            characterBrightnessDimmer.SetDimmingEnabled(PlayerPrefs.GetInt("VideoDimming", videoDimmingDefault ? 1 : 0) == 1);
        }
    }
    
    private void OnUpdateVSync(bool value)
    {
        PlayerPrefs.SetInt("VSync", value ? 1 : 0);
        // A vSyncCount of 1 waits for every vertical blank; 0 turns VSync off.
        QualitySettings.vSyncCount = value ? 1 : 0;
    }
    
    private void OnUpdateAlwaysOnTop(bool value)
    {
        PlayerPrefs.SetInt("AlwaysOnTop", value ? 1 : 0);
        
        // Apply the always on top setting
        if (transparentWindow != null)
        {
            transparentWindow.SetAlwaysOnTop(value);
        }
    }
    
    private void OnUpdateFPS(string value)
    {
        // Only a string that parses as an int is stored. When parsing fails, TryParse leaves
        // fpsValue at 0, and that value is still assigned as the target frame rate.
        if (int.TryParse(value, out int fpsValue))
        {
            PlayerPrefs.SetInt("FPS", fpsValue);
        }
        
        Application.targetFrameRate = fpsValue;
    }
    
    private void OnUpdateVolume(float value)
    {
        PlayerPrefs.SetFloat("Volume", value);
        
        // Uses the same linear-to-decibel mapping as LoadSettings.
        float volumeValue = value / 100f;
        float dB = volumeValue > 0 ? 20 * Mathf.Log10(volumeValue) : -80f;
        
        masterMixer.SetFloat(volumeParameterName, dB);
    }
    
    private void OnUpdateMinigameEnabled(bool value)
    {
        PlayerPrefs.SetInt("MinigameEnabled", value ? 1 : 0);
        sponsorGame.SetGameEnabled(value);
    }
    
    private void OnUpdateNotificationsEnabled(bool value)
    {
        PlayerPrefs.SetInt("NotificationsEnabled", value ? 1 : 0);
        sponsorGame.SetNotificationsEnabled(value);
    }
    
    private void OnUpdateMenuBarAutoHide(bool value)
    {
        PlayerPrefs.SetInt("MenuBarAutoHide", value ? 1 : 0);
        
        if (deskMenuBarAutoHide != null)
        {
            deskMenuBarAutoHide.SetAutoHideEnabled(value);
        }
    }
    
    private void OnUpdateDimnessMode(string value)
    {
        PlayerPrefs.SetString("DimnessMode", value);
        
        // Apply the dimness mode setting
        if (screenColourAnalyzer != null)
        {
            // Uses the same string test as LoadSettings: only "Surroundings" picks the ring around
            // the character.
            ScreenColourAnalyzer.SamplingMode mode = value == "Surroundings" 
                ? ScreenColourAnalyzer.SamplingMode.RingAroundCharacter 
                : ScreenColourAnalyzer.SamplingMode.FullScreenGrid;
            screenColourAnalyzer.SetSamplingMode(mode);
        }
    }
    
    private void OnUpdateVideoDimming(bool value)
    {
        PlayerPrefs.SetInt("VideoDimming", value ? 1 : 0);
        
        // Apply the video dimming setting
        if (characterBrightnessDimmer != null)
        {
            characterBrightnessDimmer.SetDimmingEnabled(value);
        }
    }
}
