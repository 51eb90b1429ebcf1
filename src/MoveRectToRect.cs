/*
 * Snaps one assigned RectTransform onto the world position of another when MoveToPoint is called,
 * and only warns if either is unassigned.
 */
using UnityEngine;

public class MoveRectToRect : MonoBehaviour
{
    [SerializeField] private RectTransform rectToMove;
    [SerializeField] private RectTransform targetRectTransform;

    public void MoveToPoint()
    {
        if (rectToMove == null || targetRectTransform == null)
        {
            Debug.LogWarning("RectTransforms are not assigned.");
            return;
        }

        rectToMove.position = targetRectTransform.position;
    }
}
