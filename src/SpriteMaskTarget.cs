using System;
using UnityEngine;

/// <summary>
/// Components on sprite objects to enable interaction with a SpriteMask 
/// </summary>
[System.Obsolete("Use SpriteMask and SpriteMaskInteraction instead")]
public class SpriteMaskTarget : MonoBehaviour
{
    /// <summary>
    /// Both methods do nothing: calls are accepted and their arguments ignored.
    /// </summary>
    public void SetMaskSource(SpriteRenderer source)
    {
        // Fail silently
    }

    public void SetMaskMaterialTemplate(Material template)
    {
        // Fail silently
    }
}
