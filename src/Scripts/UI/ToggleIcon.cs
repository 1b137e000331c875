using UnityEngine;

public class ToggleIcon : MonoBehaviour
{
    //Active symbol
    public Transform active;

    //Disabled symbol
    public Transform disabled;

    public void SetActive(bool state)
    {
        //Set the state of one of the symbols
        active.gameObject.SetActive(state);
        // Exactly one of the two symbols is visible.
        disabled.gameObject.SetActive(!state);
    }
}
