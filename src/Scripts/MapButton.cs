/*
 * Moves between worlds, and removes forward buttons that no completed level unlocks.
 */
using System;
using UnityEngine;

public class MapButton : MonoBehaviour
{
    public LevelButton[] requiredForNextWorld;
    public int direction = 1;
    
    public void DoUpdate()
    {
        // Backward buttons are never removed; a forward button is kept only if some enabled
        // required level appears in the progress string, so an empty list destroys it.
        if (direction == -1)
            return;

        foreach(LevelButton reqBtn in requiredForNextWorld)
        {
            if(reqBtn != null && reqBtn.enabled)
            {
                if(Userdata.current.singleplayer_level.Contains(reqBtn.level))
                {
                    return;
                }
            }
        }

        Destroy(gameObject);
    }

    public void onClick()
    {
        // Zero or a negative direction counts as going back.
        if (direction > 0)
        {
            GetComponentInParent<WorldSelector>().nextWorld();
        }
        else
        {
            GetComponentInParent<WorldSelector>().previousWorld();
        }
    }
}
