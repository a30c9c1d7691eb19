using UnityEngine;

/// <summary>
/// A helper that moves this object to the mouse position in the game world
/// </summary>
public class CursorController : MonoBehaviour
{
    Camera cam;

    void Start()
    {
        cam = Camera.main;
    }

    void Update()
    {
        // The depth is the camera's distance to z = 0, so the cursor lands on that plane.
        transform.position = cam.ScreenToWorldPoint(new Vector3(Input.mousePosition.x, Input.mousePosition.y, -cam.transform.position.z));
    }
}
