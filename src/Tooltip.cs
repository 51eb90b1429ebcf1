/*
 * A hover target that owns its tooltip text and passes pointer enter and exit, content changes and
 * disabling to any attached listeners. It draws nothing itself.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;

public class Tooltip : UIBehaviour, IPointerEnterHandler, IPointerExitHandler
{
    [SerializeField] private TooltipContent tooltipContent;

    public UnityAction<Tooltip> OnTooltipShow;
    public UnityAction<Tooltip> OnTooltipHide;
    public UnityAction<Tooltip> OnUpdateContent;
    public event UnityAction OnDeactivated;

    public TooltipContent TooltipContent => tooltipContent;

    /// <summary>
    /// Raising this on disable lets a tooltip currently bound to this target hide when the target
    /// goes away.
    /// </summary>
    protected override void OnDisable()
    {
        base.OnDisable();
        OnDeactivated?.Invoke();
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        OnTooltipShow?.Invoke(this);
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        OnTooltipHide?.Invoke(this);
    }

    public void SetTooltipContent(string title, string body)
    {
        tooltipContent.Title = title;
        tooltipContent.Body = body;
        OnUpdateContent?.Invoke(this);
    }

    /// <summary>
    /// Changes only the title; the existing body is kept.
    /// </summary>
    public void SetTooltipContent(string tile)
    {
        tooltipContent.Title = tile;
        OnUpdateContent?.Invoke(this);
    }
}
