/*
 * Pans the camera level over the ground with WASD or the arrow keys and zooms it along its view
 * with the mouse wheel, by moving a target point and easing the real position toward it each
 * frame.
 */
using UnityEngine;

public class CameraController : MonoBehaviour
{
    //Set after moving the camera from outside, so panning continues from there
    public bool forcePanningUpdate;

    //Units per second, times the player's setting
    public float panSpeed = 10;
    public float smoothing = 10;

    private Vector3 target;

    void Start()
    {
        target = transform.position;
    }

    void Update()
    {
        if (forcePanningUpdate)
        {
            target = transform.position;
            forcePanningUpdate = false;
        }

        Vector3 forward = transform.forward;
        // Flattening forward keeps a tilted camera panning level; right is forward turned a
        // quarter clockwise seen from above, so forward (0,0,1) gives right (1,0,0).
        forward.y = 0;
        forward.Normalize();
        Vector3 right = new Vector3(forward.z, 0, -forward.x);

        Vector3 move = Vector3.zero;
        if (Input.GetKey(KeyCode.W) || Input.GetKey(KeyCode.UpArrow))
            move += forward;
        if (Input.GetKey(KeyCode.S) || Input.GetKey(KeyCode.DownArrow))
            move -= forward;
        if (Input.GetKey(KeyCode.D) || Input.GetKey(KeyCode.RightArrow))
            move += right;
        if (Input.GetKey(KeyCode.A) || Input.GetKey(KeyCode.LeftArrow))
            move -= right;

        target += move * panSpeed * Userdata.current.camMovementSpeed * Time.deltaTime;
        target += transform.forward * Input.mouseScrollDelta.y * Userdata.current.camZoomSpeed;

        transform.position = Vector3.Lerp(transform.position, target, smoothing * Time.deltaTime);
    }
}
