/*
 * Holds the local player's match state as a scene-wide singleton set in Awake: identity, team,
 * energy and credits, and the hand with its selected card. Each frame it turns a click on the
 * board into an OnClick call on whatever was hit. Its static helpers compare the player's number
 * and team with GameMenuController's current player and user list. Two spawn methods create the
 * attack effect and the dying unit for a card id.
 */
using System.Collections.Generic;
using UnityEngine;

public class ClientController : MonoBehaviour
{
    public static ClientController current;

    public bool isHost;
    public bool is_ready;
    public bool isSinglePlayer;

    public int player_id = -1;
    public int player_num;
    public int myTeam;

    public int summon_energy;
    public int summon_energy_max;
    public int build_credits;
    public int max_build_credits;
    public int gem_credits;
    public int max_gem_credits;

    //The hand and the card chosen from it
    public List<int> cards = new List<int>();
    public int _selected_card = -1;

    //Place of the selected unit
    public Vector2 unit_pos;

    public GameObject attackEffect;
    public GameObject dyingUnit;

    void Awake()
    {
        current = this;
    }

    //Clicks on the units and markers of the board
    void Update()
    {
        // Only a finished click that was not a drag and not over the UI reaches the board; without
        // a main camera no ray can be cast.
        if (!TouchHelper.isNormalClick || TouchHelper.isOverMenuItem || Camera.main == null)
            return;

        RaycastHit info;
        if (Physics.Raycast(Camera.main.ScreenPointToRay(Input.mousePosition), out info))
        {
            AnglePointer anglePointer = info.collider.GetComponent<AnglePointer>();
            if (anglePointer != null)
                anglePointer.OnClick();

            TargetPointer targetPointer = info.collider.GetComponent<TargetPointer>();
            if (targetPointer != null)
                targetPointer.OnClick();

            AttackMarker attackMarker = info.collider.GetComponent<AttackMarker>();
            if (attackMarker != null)
                attackMarker.OnClick();

            PlayerUnit unit = info.collider.GetComponent<PlayerUnit>();
            if (unit != null)
                unit.OnClick();
        }
    }

    public static bool isMyTurn
    {
        get
        {
            return GameMenuController.current.currentPlayerNum == getMyPlayerNum();
        }
    }

    public static int getMyPlayerNum()
    {
        return current.player_num;
    }

    public static bool isInTeam(int player_num)
    {
        foreach (UserInfo userinfo in GameMenuController.userInfos)
        {
            if (userinfo.playernum == player_num)
            {
                // The first entry with that number decides; a number missing from the list counts
                // as not in the team.
                return userinfo.team == current.myTeam;
            }
        }
        return false;
    }

    public void spawnAttackEffect(Vector3 position, int unit_id, float angle)
    {
        GameObject effect = Instantiate(attackEffect, position, Quaternion.Euler(0, angle, 0));
        effect.GetComponentInChildren<SpriteRenderer>().sprite = CardManager.current.all_cards[unit_id].MonsterImage;
    }

    public void spawnDyingUnit(Vector3 position, Color color, int unit_id)
    {
        DyingUnit unit = Instantiate(dyingUnit, position, dyingUnit.transform.rotation).GetComponent<DyingUnit>();
        unit.setUnit(unit_id);
        unit.setColor(color);
    }
}
