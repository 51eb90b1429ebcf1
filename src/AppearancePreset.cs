/*
 * Serializable named set of saved appearances, stored in the save payload's preset list.
 */
using System;
using UnityEngine;

[Serializable]
public class AppearancePreset
{
    public string presetName;
    public SavedAppearance[] appearances;
}
