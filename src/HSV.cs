/*
 * Colour triple; callers here use hue 0–360 and saturation and value 0–100.
 */
using UnityEngine;

[System.Serializable]
public struct HSV
{
  public float h;
  public float s;
  public float v;

  public HSV(float h, float s, float v) { this.h = h; this.s = s; this.v = v; }
}
