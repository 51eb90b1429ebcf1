using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// A menu panel on its own GameObject. The scene's menu buttons open and close it; bound actions
/// run after it is shown or hidden.
/// </summary>
public class UIMenu : MonoBehaviour
{
    private UnityAction onMenuOpened;
    private UnityAction onMenuClosed;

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
}
