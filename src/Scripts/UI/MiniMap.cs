/*
 * Each fixed step rolls this object about Z to match the camera's yaw, so the minimap turns with
 * the view.
 */
using UnityEngine;

public class MiniMap : MonoBehaviour
{
    private CameraController cameraController;

    private void Awake()
    {
        cameraController = FindObjectOfType<CameraController>();
    }

    private void FixedUpdate()
    {
        transform.eulerAngles = new Vector3(0, 0, cameraController.transform.eulerAngles.y);
    }
}
