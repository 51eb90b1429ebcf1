/*
 * Holds the serialized references for one preset entry: save, load and delete buttons, a name
 * label and a preview image, each exposed as a read-only property for other code to use.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using SwordSlashStudio.UI;

public class PresetItemComponent : MonoBehaviour
{
    [SerializeField] private BetterButton saveButton;
    [SerializeField] private BetterButton loadButton;
    [SerializeField] private BetterButton deleteButton;
    [SerializeField] private TextMeshProUGUI nameText;
    [SerializeField] private Image previewImage;
    
    public BetterButton SaveButton => saveButton;
    public BetterButton LoadButton => loadButton;
    public BetterButton DeleteButton => deleteButton;
    public TextMeshProUGUI NameText => nameText;
    public Image PreviewImage => previewImage;
}
