using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Image))]
public class LoadingIndicator : MonoBehaviour
{
    public Vector3 rotation = new Vector3(0, 0, 1);

    /// <summary>
    /// Rotating per fixed step ties the spin speed to the physics rate, not the frame rate.
    /// </summary>
    private void FixedUpdate()
    {
        //Update the game object transform rotation by the given angles
        transform.Rotate(rotation);
    }
}
