/*
 * Copies the parent renderer's sorting layer and order once at Start, so this renderer sorts in
 * the same slot as its parent.
 */
using UnityEngine;
using UnityEngine.UI;

public class SpriteText : MonoBehaviour
{
    void Start()
    {
        Renderer parent_renderer = transform.parent.GetComponent<Renderer>();
        Renderer renderer = GetComponent<Renderer>();

        renderer.sortingLayerID = parent_renderer.sortingLayerID;
        renderer.sortingOrder = parent_renderer.sortingOrder;
    }

}
