/*
 * Starts singleplayer with the level held in WorldSelector.level_selected.
 */
using UnityEngine;

public class ButtonStart : MonoBehaviour
{
    public void onClick()
    {
        NetworkController.current.PlaySingleplayer(WorldSelector.level_selected);
    }
}
