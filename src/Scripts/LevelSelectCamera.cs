/*
 * Runs input and the detail panel on the level-select screen. Update raycasts each left click into
 * the level, map and start button handlers. Select stores the chosen level and fills in the panel.
 */
using UnityEngine;
using UnityEngine.UI;

public class LevelSelectCamera : MonoBehaviour
{
    public Transform requiredOnScreen;
    public static LevelSelectCamera current;

    public Image enemy_image;
    public Text enemy_name, enemy_text;
    public Button start_button;

    private void Awake()
    {
        // Other scripts reach this instance through current, so it has to exist before they call
        // it.
        current = this;
    }

    public void Select(string level, int display_card, bool unlocked)
    {
        // ButtonStart and PlaySingleplayer both read this static value when the game starts.
        WorldSelector.level_selected = level;

        enemy_name.transform.parent.gameObject.SetActive(true);
        // A card index shows the monster image with its name and a level translation; a negative
        // index hides the image and uses the miscellaneous translation as the title.
        if(display_card >= 0)
        {
            Card cur_card = CardManager.current.all_cards[display_card];

            enemy_image.gameObject.SetActive(true);
            enemy_image.sprite = cur_card.MonsterImage;
            enemy_name.text = level + " " + cur_card.CardName;
            enemy_text.text = Translator.getTranslation(level);
        }
        else
        {
            enemy_image.gameObject.SetActive(false);
            enemy_name.text = Translator.getMiscTranslation(level);
            enemy_text.text = "";
        }
        start_button.gameObject.SetActive(unlocked);
    }

    public void closeEnemy()
    {
        enemy_image.gameObject.SetActive(false);
        enemy_name.transform.parent.gameObject.SetActive(false);
        FindObjectOfType<ButtonConnector>().select(null);
    }

    public void PlaySingleplayer()
    {
        NetworkController.current.PlaySingleplayer(WorldSelector.level_selected);
    }

    public void CalculateZoom()
    {
        // Both values climb from 1 in steps of 1 within a single frame until requiredOnScreen is
        // no longer left of the screen's left edge, which covers perspective and orthographic
        // cameras alike.
        Camera.main.fieldOfView = 1;
        Camera.main.orthographicSize = 1;

        while (Camera.main.WorldToScreenPoint(requiredOnScreen.position).x < 0)
        {
            Camera.main.fieldOfView++;
            Camera.main.orthographicSize++;
        }
    }
	
	void Update ()
    {
	    if(Input.GetMouseButtonDown(0))
        {
            RaycastHit info;
            if(Physics.Raycast(Camera.main.ScreenPointToRay(Input.mousePosition), out info))
            {
                // One hit can trigger all three handlers if the collider carries more than one of
                // these components.
                LevelButton clickedButton = info.collider.GetComponent<LevelButton>();

                if(clickedButton != null)
                {
                    clickedButton.onClick();
                }

                MapButton updateButton = info.collider.GetComponent<MapButton>();

                if (updateButton != null)
                {
                    updateButton.onClick();
                }

                ButtonStart startButton = info.collider.GetComponent<ButtonStart>();

                if(startButton != null)
                {
                    startButton.onClick();
                }
            }
        }
	}

    public void returnToMenu()
    {
        CustomSceneManager.LoadScene("menu");
    }
}
