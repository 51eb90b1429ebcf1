using System;
using UnityEngine;

/// <summary>
/// Tracks the player window's size. The interface is laid out for a 1080-pixel-high window, and
/// WindowScaleFactor says how much larger or smaller the window is.
/// </summary>
public class WindowManager : MonoBehaviour
{
    private const float ReferenceHeight = 1080f;

    private int lastHeight;

    public float WindowScaleFactor { get; private set; } = 1f;

    public event Action<float> OnWindowScaleChanged;

    private void Awake()
    {
        lastHeight = Screen.height;
        WindowScaleFactor = lastHeight / ReferenceHeight;
    }

    private void Update()
    {
        if (Screen.height == lastHeight)
        {
            return;
        }

        lastHeight = Screen.height;
        WindowScaleFactor = lastHeight / ReferenceHeight;
        OnWindowScaleChanged?.Invoke(WindowScaleFactor);
    }
}
