/*
 * Writes the given health as text into the TextMesh found on this object or below it.
 */
using UnityEngine;

public class BossLife : MonoBehaviour
{
    public void setHealth(int health)
    {
        GetComponentInChildren<TextMesh>().text = "" + health;
    }
}
