/*
 * Eases rectTransform's local position toward newPos on each fixed step. Vector3.zero means idle,
 * so the origin itself can never be a target.
 */
using UnityEngine;
using UnityEngine.UI;

public class RectAnimation : MonoBehaviour
{
    public RectTransform rectTransform;

    public float smoothTime = 5;

    public Vector3 newPos = Vector3.zero;

    void FixedUpdate()
    {
        if(newPos != Vector3.zero)
        {
            rectTransform.localPosition = Vector3.Lerp(rectTransform.localPosition, newPos, smoothTime * Time.fixedDeltaTime);

            // Unity's Vector3 equality is approximate, so the eased position eventually counts as
            // arrived and the move stops.
            if(rectTransform.localPosition == newPos)
            {
                newPos = Vector3.zero;
            }
        }
    }
}
