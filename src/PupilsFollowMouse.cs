/*
 * Moves the pupils toward the mouse pointer, at most maxDistance from their starting local
 * position, but only while the mouse moves slower than mousePauseSpeedThreshold; faster movement
 * leaves them where they are. Speed is in screen pixels per second and is taken as zero on the
 * first frame.
 */
using UnityEngine;

public class PupilsFollowMouse : MonoBehaviour
{
    [SerializeField] private Transform pupils;
    [SerializeField] private float maxDistance = 0.2f;
    [SerializeField] private float snapSpeed = 100f;
    [SerializeField] private float mousePauseSpeedThreshold = 10f;
    
    private Vector3 originLocalPosition;
    private Vector3 prevMouseScreenPos;
    private bool isFirstFrame = true;

    void Start()
    {
        if (pupils != null)
        {
            originLocalPosition = pupils.localPosition;
        }
    }

    void Update()
    {
        if (pupils == null) return;

        Vector3 currentMouseScreenPos = Input.mousePosition;
        float mouseSpeed = 0f;
        
        if (!isFirstFrame)
        {
            // Moving 5 pixels in 0.016 s gives about 312, far above the default threshold of 10.
            mouseSpeed = (currentMouseScreenPos - prevMouseScreenPos).magnitude / Time.deltaTime;
        }
        
        prevMouseScreenPos = currentMouseScreenPos;
        isFirstFrame = false;

        if (mouseSpeed < mousePauseSpeedThreshold)
        {
            Vector3 worldPos = Camera.main.ScreenToWorldPoint(currentMouseScreenPos);
            worldPos.z = pupils.position.z; 
            
            // An offset of length 1, such as (0.6, 0.8), is cut to (0.12, 0.16) at the default
            // 0.2.
            Vector3 delta = Vector3.ClampMagnitude(worldPos - pupils.parent.TransformPoint(originLocalPosition), maxDistance);
            
            Vector3 targetLocalPos = originLocalPosition + delta;
            
            // At the default speed of 100 and 60 fps, the step is about 1.6 units per frame.
            pupils.localPosition = Vector3.MoveTowards(pupils.localPosition, targetLocalPos, snapSpeed * Time.deltaTime);
        }
    }
}
