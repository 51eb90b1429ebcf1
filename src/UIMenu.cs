using System.Collections.Generic;
using SwordSlashStudio.UI;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// A menu panel on its own GameObject. The scene's menu buttons open and close it; bound actions
/// run after it is shown or hidden. The buttons it is given form a group: selecting one unselects
/// the others.
/// </summary>
public class UIMenu : MonoBehaviour
{
    private UnityAction onMenuOpened;
    private UnityAction onMenuClosed;
    private BetterButton[] buttons = new BetterButton[0];
    private readonly HashSet<BetterButton> groupedButtons = new HashSet<BetterButton>();

    public void OpenMenu()
    {
        gameObject.SetActive(true);
        onMenuOpened?.Invoke();
    }

    public void CloseMenu()
    {
        gameObject.SetActive(false);
        onMenuClosed?.Invoke();
    }

    public void BindOnMenuOpened(UnityAction action)
    {
        onMenuOpened += action;
    }

    public void BindOnMenuClosed(UnityAction action)
    {
        onMenuClosed += action;
    }

    public void UnbindOnMenuClosed(UnityAction action)
    {
        onMenuClosed -= action;
    }

    public void AssignButtons(BetterButton[] newButtons)
    {
        buttons = newButtons;
        foreach (var button in buttons)
        {
            // A button given again keeps its one binding.
            if (!groupedButtons.Add(button))
            {
                continue;
            }

            var selected = button;
            button.BindOnSelect(() => UnselectOthers(selected));
        }
    }

    private void UnselectOthers(BetterButton selected)
    {
        foreach (var button in buttons)
        {
            if (button != selected)
            {
                button.UnselectButton();
            }
        }
    }
}
