/*
 * Keeps an undo/redo list of up to ten HSV colours, with a cursor at the current entry, and
 * enables the undo and redo buttons to match. Undo and Redo move the cursor and report that entry
 * through OnHistoryColorSelected, with h divided by 360 and s and v by 100. Recording after an
 * undo discards the entries beyond the cursor.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using LanvoNor.UI;

[System.Serializable]
public class ColourSelectionHistory
{
    [SerializeField]
    private BetterButton undoButton;
    
    [SerializeField]
    private BetterButton redoButton;
    
    private List<HSV> history = new List<HSV>();
    /// <summary>
    /// -1 means the list is empty; otherwise it indexes history.
    /// </summary>
    private int currentIndex = -1;
    private const int MAX_HISTORY = 10;
    /// <summary>
    /// Set while OnHistoryColorSelected runs, so a RecordColorChange call made in response is
    /// ignored rather than added as a new entry.
    /// </summary>
    private bool isNavigatingHistory = false;
    
    public UnityAction<float, float, float> OnHistoryColorSelected;
    
    public void Initialise()
    {
        if (undoButton != null)
        {
            undoButton.onClick.AddListener(Undo);
        }
        
        if (redoButton != null)
        {
            redoButton.onClick.AddListener(Redo);
        }
        
        UpdateButtonStates();
    }
    
    public void RecordColorChange(HSV color)
    {
        if (isNavigatingHistory) return;
        
        if (currentIndex < history.Count - 1)
        {
            history.RemoveRange(currentIndex + 1, history.Count - currentIndex - 1);
        }
        
        history.Add(color);
        
        // At the cap the oldest entry is dropped and the cursor stays where it is, still on the
        // new last entry. With ten entries at index 9, adding makes eleven, removing index 0
        // leaves ten, and index 9 is the new colour.
        if (history.Count > MAX_HISTORY)
        {
            history.RemoveAt(0);
        }
        else
        {
            currentIndex++;
        }
        
        UpdateButtonStates();
    }
    
    /// <summary>
    /// Works like RecordColorChange, except that it records even while history is being navigated.
    /// </summary>
    public void StartColorSelection(HSV initialColor)
    {
        if (currentIndex < history.Count - 1)
        {
            history.RemoveRange(currentIndex + 1, history.Count - currentIndex - 1);
        }
        
        history.Add(initialColor);
        
        if (history.Count > MAX_HISTORY)
        {
            history.RemoveAt(0);
        }
        else
        {
            currentIndex++;
        }
        
        UpdateButtonStates();
    }
    
    public void Undo()
    {
        // Index 0 is the oldest entry, so undo stops there rather than reaching an empty state.
        if (currentIndex <= 0) return;
        
        currentIndex--;
        ApplyHistoryColor(history[currentIndex]);
    }
    
    public void Redo()
    {
        if (currentIndex >= history.Count - 1) return;
        
        currentIndex++;
        ApplyHistoryColor(history[currentIndex]);
    }
    
    private void ApplyHistoryColor(HSV color)
    {
        isNavigatingHistory = true;
        
        float hue = color.h / 360f;
        float saturation = color.s / 100f;
        float brightness = color.v / 100f;
        
        OnHistoryColorSelected?.Invoke(hue, saturation, brightness);
        
        UpdateButtonStates();
        
        isNavigatingHistory = false;
    }
    
    private void UpdateButtonStates()
    {
        if (undoButton != null)
        {
            undoButton.interactable = currentIndex > 0;
        }
        
        if (redoButton != null)
        {
            redoButton.interactable = currentIndex < history.Count - 1;
        }
    }
    
    public void Clear()
    {
        history.Clear();
        currentIndex = -1;
        UpdateButtonStates();
    }
}
