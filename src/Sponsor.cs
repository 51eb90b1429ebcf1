/*
 * Inspector-editable sponsor name and icon, exposed read-only to code.
 */
using System;
using UnityEngine;

[Serializable]
public struct Sponsor
{
    [SerializeField]
    private string name;

    [SerializeField]
    private Sprite icon;

    public string Name => name;
    public Sprite Icon => icon;
}
