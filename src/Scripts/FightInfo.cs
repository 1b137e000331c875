/*
 * Awake stores this panel in current, and hide deactivates its object.
 */
using UnityEngine;

public class FightInfo : MonoBehaviour
{
    public static FightInfo current;

    void Awake()
    {
        current = this;
    }

    public void hide()
    {
        gameObject.SetActive(false);
    }
}
