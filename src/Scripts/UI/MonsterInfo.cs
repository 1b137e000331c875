/*
 * Floating stat panel for a unit. setInfo writes the unit card's stats and angle sprites into the
 * static current instance and tints the panel with the player's colour at half alpha. Update keeps
 * the panel at the screen point one unit above followObject. With nothing to follow, it parks the
 * panel far off-screen instead of disabling it.
 */
using UnityEngine;
using UnityEngine.UI;

public class MonsterInfo : MonoBehaviour
{
    public Image panel;

    public Text attack;

    public Text defense;

    public Text attack_range;

    public Text movement_range;

    public Image movement_angle_image;

    public Image attack_angle_image;

    public static MonsterInfo current;

    public Transform followObject;

    // Use this for initialization
    void Start()
    {
        // Whichever instance starts last becomes current.
        if (current != null)
        {
            Destroy(current);
            current = this;
        }else
        {
            current = this;
        }
    }

    // Update is called once per frame
    void Update()
    {
        if(followObject == null)
        {
            panel.GetComponent<RectTransform>().position = new Vector3(-10000, 0, -10000);
        }else
        {
            Vector3 screen_pos = RectTransformUtility.WorldToScreenPoint(Camera.main, followObject.position + new Vector3(0, 1, 0));

            panel.GetComponent<RectTransform>().position = screen_pos;
        }
    }

    /// <summary>
    /// Requires a started instance in current and a player_num that is a valid index into
    /// team_colors.
    /// </summary>
    public static void setInfo(PlayerUnit pu, int player_num)
    {
        Card card = pu.getUnitCard();

        current.attack.text = "" + card.attack;
        // Shows "health/defense" only when the unit is damaged: health 3 with defense 5 gives
        // "3/5", otherwise just "5".
        current.defense.text = card.defense > pu.health ? "" + pu.health + "/" + card.defense : "" + card.defense;
        current.attack_range.text = "" + card.attackRange;
        current.movement_range.text = "" + card.movementRange;
        current.attack_angle_image.sprite = CardManager.current.imageFromDirection(card.attackAngles);
        current.movement_angle_image.sprite = CardManager.current.imageFromDirection(card.movementAngles);
        current.panel.color = new Color(MapManager.current.team_colors[player_num].r, MapManager.current.team_colors[player_num].g, MapManager.current.team_colors[player_num].b, 0.5f);
    }
}
