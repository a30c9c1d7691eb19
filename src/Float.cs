/*
 * Moves the object back and forth between two points at defaultPos ± direction × distance. Each
 * frame it covers a fixed fraction of the gap, and it turns once it comes within threshHold of the
 * current end.
 */
using UnityEngine;

public class Float : MonoBehaviour
{
    Vector3 target;
    Vector3 defaultPos;

    public float speed = 0.1f;
    public float distance = 5f;
    public Vector3 direction = new Vector3(1, 1, 0);

    bool goingForward = true;
    float threshHold = 0.5f;
    
    void Start ()
    {
        defaultPos = transform.position;
        // Defaults: from (0,0,0) the ends are (5,5,0) and (-5,-5,0).
        target = defaultPos + (direction * distance);
    }

    void Update()
    {
        if (goingForward)
        {
            // Keeps going while x or y is more than 0.5 below the target. The lerp never quite
            // arrives, so the threshold is what turns it.
            if (transform.position.x - target.x < -threshHold ||
                transform.position.y - target.y < -threshHold)
            {
                transform.position = Vector3.Lerp(transform.position, target, speed);
            }
            else
            {
                goingForward = false;
                target = defaultPos + (-direction * distance);
            }
        }
        else
        {
            if (transform.position.x - target.x > threshHold ||
                transform.position.y - target.y > threshHold)
            {
                transform.position = Vector3.Lerp(transform.position, target, speed);
            }
            else
            {
                goingForward = true;
                target = defaultPos + (direction * distance);
            }
        }
    }
}
