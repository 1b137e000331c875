/*
 * Represents one level on the map. Its unlocked state and visibility come from the player's
 * progress string, and a hidden prerequisite chain removes non-boss buttons.
 */
using System;
using UnityEngine;

public class LevelButton : MonoBehaviour
{
    public LevelButton requireButton;
    public string level = "0";
    public bool isBoss;
    public bool drawLines = true;
    public bool unlocked = false;
    public int display_card;

    void Awake()
    {
        //Hide mesh
        GetComponent<MeshRenderer>().enabled = false;
        GetComponentInChildren<TextMesh>().text = "";
        // Every button starts hidden along with the shared selector, and each visible button shows
        // the selector again in DoUpdate.
        GetComponentInParent<ButtonConnector>().selector.SetActive(false);
    }

    public void DoUpdate()
    {
        // Contains is a substring test on the progress string; levels ending in ".1", the
        // tutorial, and levels whose prerequisite is the tutorial are always unlocked.
        unlocked = Userdata.current.singleplayer_level.Contains(level) || (level.EndsWith(".1") || (requireButton != null && requireButton.level == "tutorial" || level == "tutorial"));
        //Check if this button is unlocked
        if (requireButton != null && requireButton.level != "tutorial" && !Userdata.current.singleplayer_level.Contains(requireButton.level) && !Userdata.current.singleplayer_level.Contains(level))
        {
            if (!isBoss)
            {
                //Remove button
                Destroy(this.gameObject);
                // Destroy is deferred until the end of the frame, so the disabled flag is what
                // lets ButtonConnector and MapButton skip this button in the same pass.
                enabled = false;
                return;
            }
        }
        else
        {
            // An exact match with the whole progress string selects this button and moves the
            // camera to the world that is its grandparent transform.
            if(level == Userdata.current.singleplayer_level)
            {
                onClick();

                int index = 0;
                foreach(Transform world in GetComponentInParent<WorldSelector>().worlds)
                {
                    if (world.Equals(transform.parent.parent))
                    {
                        GetComponentInParent<WorldSelector>().current_world = index;
                        GetComponentInParent<WorldSelector>().updateCamMount();
                        break;
                    }
                    ++index;
                }
            }
        }
        //Display it
        GetComponent<MeshRenderer>().enabled = true;
        GetComponentInParent<ButtonConnector>().selector.SetActive(true);

        //Remove card if not needed
        if(display_card == -1)
        {
            // A display_card of -1 means no card image, so the sprite child is removed; any other
            // value indexes CardManager's card list.
            Destroy(GetComponentInChildren<SpriteRenderer>().gameObject);
        }
        else
        {
            GetComponentInChildren<SpriteRenderer>().sprite = CardManager.current.all_cards[display_card].MonsterImage;
        }

        //Set the button's label
        string[] levels = level.Split('.');

        if(isBoss)
        {
            GetComponentInChildren<TextMesh>().text = "Boss";
        }
        else
        {
            if(level == "tutorial")
            {
                GetComponentInChildren<TextMesh>().text = "Tutorial";
            }
            else
            {
                // For example, "2.3" is labelled "3".
                GetComponentInChildren<TextMesh>().text = levels[levels.Length - 1];
            }
        }
    }

    public void onClick()
    {
        GetComponentInParent<ButtonConnector>().select(transform);
        // The start button is also offered when only the prerequisite is unlocked.
        LevelSelectCamera.current.Select(level, display_card, unlocked || (requireButton != null && requireButton.unlocked));
    }
}
