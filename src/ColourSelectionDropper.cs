/*
 * Implements an on-screen colour picker on Windows. Clicking the dropper button starts a coroutine
 * that reads the screen pixel under the cursor once per frame through user32 and gdi32 calls,
 * tints a preview image with it, and reports its HSV through OnColorPicked on the next left-button
 * press. Initialise must supply a MonoBehaviour to run the coroutine before the button is used.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using System.Collections;
using System.Runtime.InteropServices;
using LanvoNor.UI;

[System.Serializable]
public class ColourSelectionDropper
{
    [SerializeField]
    private BetterButton dropperButton;
    
    [SerializeField]
    private Image colourImage;
    
    /// <summary>
    /// Shared between the click handler and the coroutine; clearing it ends the loop on its next
    /// frame.
    /// </summary>
    private bool isDropperActive = false;
    private MonoBehaviour coroutineRunner;
    
    public UnityAction<float, float, float> OnColorPicked;
    public UnityAction<float, float, float> OnColorPreview;
    
    [DllImport("user32.dll")]
    private static extern System.IntPtr GetDC(System.IntPtr hwnd);
    
    [DllImport("user32.dll")]
    private static extern int ReleaseDC(System.IntPtr hwnd, System.IntPtr hdc);
    
    [DllImport("gdi32.dll")]
    private static extern uint GetPixel(System.IntPtr hdc, int nXPos, int nYPos);
    
    [DllImport("user32.dll")]
    private static extern bool GetCursorPos(out POINT lpPoint);
    
    [DllImport("user32.dll")]
    private static extern short GetAsyncKeyState(int vKey);
    
    private const int VK_LBUTTON = 0x01;
    
    [StructLayout(LayoutKind.Sequential)]
    private struct POINT
    {
        public int X;
        public int Y;
    }
    
    public void Initialise(MonoBehaviour runner)
    {
        coroutineRunner = runner;
        dropperButton.onClick.AddListener(OnDropperClicked);
    }
    
    private void OnDropperClicked()
    {
        if (isDropperActive)
        {
            isDropperActive = false;
            dropperButton.interactable = true;
            Debug.Log("Color dropper cancelled by button click");
        }
        else
        {
            isDropperActive = true;
            dropperButton.interactable = false;
            Debug.Log("Color dropper activated - move mouse to pick color (works outside window), click to confirm");
            coroutineRunner.StartCoroutine(DropperRoutine());
        }
    }
    
    private IEnumerator DropperRoutine()
    {
        bool wasMouseDown = false;
        
        // The click that started the dropper may still be held, and waiting for release stops it
        // from being read as the confirming press.
        while (IsMouseButtonDown())
        {
            yield return null;
        }
        
        Debug.Log("Dropper routine started - ready to pick colors");
        
        while (isDropperActive)
        {
            // Samples after the frame is rendered. The flag is checked again because it may have
            // been cleared during the wait.
            yield return new WaitForEndOfFrame();

            if (!isDropperActive)
            {
                break;
            }
            
            Color pickedColor = GetColorAtCursor();
            
            Color.RGBToHSV(pickedColor, out float h, out float s, out float v);
            
            if (colourImage != null)
            {
                colourImage.color = pickedColor;
            }
            
            bool isMouseDown = IsMouseButtonDown();
            
            Debug.Log($"Mouse state - Current: {isMouseDown}, Previous: {wasMouseDown}");
            
            // Only a press edge (up on the last frame, down now) confirms, so holding the button
            // fires OnColorPicked once.
            if (isMouseDown && !wasMouseDown)
            {
                isDropperActive = false;
                Debug.Log($"Color picked and confirmed: RGB({pickedColor.r:F2}, {pickedColor.g:F2}, {pickedColor.b:F2}) - HSV({h:F2}, {s:F2}, {v:F2})");
                OnColorPicked?.Invoke(h, s, v);
            }
            
            wasMouseDown = isMouseDown;
        }
        
        dropperButton.interactable = true;
        Debug.Log("Dropper routine ended - button re-enabled");
    }
    
    private bool IsMouseButtonDown()
    {
        // GetAsyncKeyState sets the high bit of its result while the key is held, so masking with
        // 0x8000 gives the current state.
        return (GetAsyncKeyState(VK_LBUTTON) & 0x8000) != 0;
    }
    
    private Color GetColorAtCursor()
    {
        // GetDC with a null window returns the screen's device context, so pixels outside the game
        // window are read; it is released right after the single read. If the cursor position
        // can't be read, white is returned.
        if (GetCursorPos(out POINT cursorPos))
        {
            System.IntPtr desktopDC = GetDC(System.IntPtr.Zero);
            
            uint colorRef = GetPixel(desktopDC, cursorPos.X, cursorPos.Y);
            
            ReleaseDC(System.IntPtr.Zero, desktopDC);
            
            // GetPixel returns a COLORREF laid out as 0x00BBGGRR, so red is the low byte:
            // 0x00336699 gives red 153, green 102, blue 51.
            byte red = (byte)(colorRef & 0xFF);
            byte green = (byte)((colorRef >> 8) & 0xFF);
            byte blue = (byte)((colorRef >> 16) & 0xFF);
            
            return new Color(red / 255f, green / 255f, blue / 255f);
        }
        
        return Color.white;
    }
}
