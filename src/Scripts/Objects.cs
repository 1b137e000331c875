/*
 * A scene-wide singleton, set in Awake, that holds the prefabs and parent transforms other code
 * uses to spawn flags, effects, units and menu entries.
 */
using UnityEngine;

public class Objects : MonoBehaviour
{
    public static Objects current;

    public GameObject flagObject;
    public GameObject cardEffect;
    public GameObject playerUnit_object;

    public Transform start_button;

    public GameObject userinfo_object;
    public Transform userinfo_parent;

    public GameObject deckEntry_object;
    public Transform deckEntry_parent;

    public GameObject mapEntry_object;
    public Transform mapEntry_parent;

    void Awake()
    {
        current = this;
    }
}
