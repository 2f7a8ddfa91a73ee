/*
 * Each frame, moves a screen-space element toward the target's screen position, optionally capped
 * at the limiter's y. The lerp factor is damp times frame time: damp 6 at 60 fps closes a tenth of
 * the gap.
 */
using UnityEngine;

public class FollowObject : MonoBehaviour
{
    public GameObject target;
    public Transform topPosLimiter;
    public float damp;

    private Vector2 newPos;
    
    void Start () {
        
    }
	
	void Update () {
        if (target != null)
        {
            newPos = Camera.main.WorldToScreenPoint(target.transform.position);
            if (topPosLimiter != null)
            {
                newPos.y = Mathf.Clamp(newPos.y, float.MinValue, topPosLimiter.transform.position.y);
            }
            transform.position = Vector3.Lerp(transform.position, newPos, damp * Time.deltaTime);
        }
    }
}
