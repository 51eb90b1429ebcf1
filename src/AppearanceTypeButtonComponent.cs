using UnityEngine;

/// <summary>
/// Button component for filtering appearances by AppearanceType in the picker.
/// </summary>
public class AppearanceTypeButtonComponent : MonoBehaviour
{
}
