/*
 * A clickable UI image that lives for a set time and reports back through two callbacks.
 * Initialise places, sizes and shows it and starts LifeSequence, which fades the image in and out
 * while counting life down each frame, then raises onLifeExpired. A click goes through
 * TriggerClick to ClickSequence, which stops the fades, raises onClickTarget, shrinks and fades
 * the image over 0.2 s and also raises onLifeExpired.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Collections;
using PrimeTween;
using UnityEngine.Events;

public class ClickTarget : MonoBehaviour, IPointerClickHandler
{
    [Header("UI References")]
    [SerializeField] private Image targetImage;

    private float lifeTime = 1f;
    private float life = 1f;

    public UnityAction onClickTarget;
    public UnityAction onLifeExpired;

    private bool isClicked = false;
    
    public void OnPointerClick(PointerEventData eventData)
    {
        TriggerClick();
    }

    private void OnDestroy()
    {
        // Stop all tweens on this target when it is destroyed
        Tween.StopAll(targetImage);
    }

    public void Initialise(Vector2 position, float size, float lifeTime)
    {
        gameObject.SetActive(true);
        
        targetImage.rectTransform.anchoredPosition = position;
        // Must be set before LifeSequence starts, because that coroutine copies lifeTime into life
        // on its first step.
        this.lifeTime = lifeTime;
        targetImage.rectTransform.sizeDelta = new Vector2(size, size);

        StartCoroutine(LifeSequence());
    }

    private void TriggerClick()
    {
        if (isClicked || life <= 0) return;
        
        isClicked = true;

        StartCoroutine(ClickSequence());
    }

    IEnumerator LifeSequence()
    {
        life = lifeTime;
        
        // Set initial alpha to 0 and fade it in
        targetImage.color = new Color(targetImage.color.r, targetImage.color.g, targetImage.color.b, 0);

        // Fade in
        Tween.Alpha(targetImage, 1f, 0.1f, Ease.InOutSine).OnComplete(() =>
        {
            // Fade out after half the life time
            Tween.Delay(targetImage, lifeTime / 2, onComplete: () =>
            {
                // The three stages add up to the whole lifetime: for 2 s, a 0.1 s fade-in, a 1 s
                // hold, then a 0.9 s fade-out ending at 2 s as life reaches zero.
                Tween.Alpha(targetImage, 0f, lifeTime / 2 - 0.1f, Ease.InOutSine);
            });
        });

        while (life > 0)
        {
            life -= Time.deltaTime;
            yield return null;
        }
        
        
        onLifeExpired?.Invoke();
    }
    
    IEnumerator ClickSequence()
    {
        Tween.StopAll(targetImage);
        
        onClickTarget?.Invoke();
        
        // Fade out
        Tween.Alpha(targetImage, 0f, 0.2f, Ease.InOutSine);
        // Scale down
        Tween.Scale(targetImage.rectTransform, Vector3.zero, 0.2f, Ease.InOutSine);

        yield return new WaitForSeconds(0.2f);
        
        onLifeExpired?.Invoke();
    }
}
