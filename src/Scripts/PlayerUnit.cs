/*
 * Represents a unit on the board: createUnit spawns it under a platform and records its grid
 * position, which getByPos and the click handlers use. Its stats come from getUnitCard, a copy of
 * its card in CardManager with the unit's own int overrides applied. The health bar scales health
 * against that card's defense, so overrides and health changes both go through updateHealth.
 * Clicks during plan or attack phases store its position in ClientController for AngleCircle, and
 * hovering feeds MonsterInfo.
 */
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

public class PlayerUnit : MonoBehaviour
{
    public int unit_id;
    public int owning_player;
    public bool mainUnit;
    public int health;

    //0 while the unit may still move this turn
    public byte canMoveIn;

    /// <summary>
    /// Board positions this unit has already attacked.
    /// </summary>
    public List<Vector2> already_attacked = new List<Vector2>();

    public SpriteRenderer monsterImage;
    public MeshRenderer teamColor;
    public Transform healthBar;
    public GameObject moveableMarker;
    //Crown with the BossLife, shown on a player's main unit
    public GameObject crown;

    /// <summary>
    /// Grid position, set by createUnit and movePlayer and compared by getByPos.
    /// </summary>
    private Vector2 position;
    private Dictionary<string, int> overriddenValues = new Dictionary<string, int>();

    void Start()
    {
        monsterImage.sprite = CardManager.current.all_cards[unit_id].MonsterImage;
        // A health of 0 here means it was never set, so the unit starts at its card's defense,
        // overrides included.
        if (health == 0)
        {
            health = getUnitCard().defense;
        }
        updateHealth();
    }

    /// <summary>
    /// Scans every PlayerUnit and returns the first at pos, or null when none is there.
    /// </summary>
    public static PlayerUnit getByPos(Vector2 pos)
    {
        foreach (PlayerUnit pu in FindObjectsOfType<PlayerUnit>())
        {
            if (pu.position == pos)
            {
                return pu;
            }
        }
        return null;
    }

    public static void createUnit(int unit_id, Platform platform, int owner, bool mainUnit)
    {
        PlayerUnit pu = Instantiate(Objects.current.playerUnit_object, platform.transform).GetComponent<PlayerUnit>();
        // Sits half a unit above the platform, the same local offset movePlayer eases to.
        pu.transform.localPosition = new Vector3(0, .5f, 0);
        pu.unit_id = unit_id;
        pu.owning_player = owner;
        pu.mainUnit = mainUnit;
        pu.position = platform.position;
        // team_colors needs an entry at index owner.
        pu.teamColor.material.color = MapManager.current.team_colors[owner];
        pu.crown.SetActive(mainUnit);
    }

    public bool isMine()
    {
        return owning_player == ClientController.getMyPlayerNum();
    }

    public Card getUnitCard()
    {
        // Copying field by field keeps the overrides off the shared card in all_cards; fields that
        // hold references still point at the same objects.
        Card card = new Card();
        foreach (FieldInfo field in typeof(Card).GetFields())
        {
            field.SetValue(card, field.GetValue(CardManager.current.all_cards[unit_id]));
        }

        foreach (KeyValuePair<string, int> value in overriddenValues)
        {
            // IgnoreCase lets a key such as Defense match the field defense; unknown keys and
            // fields that are not int are skipped.
            FieldInfo field = typeof(Card).GetField(value.Key, BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase);
            if (field != null && field.FieldType == typeof(int))
            {
                field.SetValue(card, value.Value);
            }
        }
        return card;
    }

    public void overrideValue(string key, int value)
    {
        // A later override of the same key replaces the earlier one; the bar is redrawn because
        // defense may have changed.
        overriddenValues[key] = value;
        updateHealth();
    }

    public void movePlayer(Vector2 target)
    {
        position = target;
        // map_layout needs an entry for target. SetParent keeps the world position, so the unit
        // stays where it was until the transition moves it.
        transform.SetParent(MapManager.current.map_layout[target].transform);
        Transition.addToObject(gameObject, Transition.Type.EASE, new Vector3(0, .5f, 0), 5f);
    }

    public void updateHealth(int health)
    {
        this.health = health;
        updateHealth();
    }

    public void updateHealth()
    {
        int max = getUnitCard().defense;
        float size = Userdata.current.healthBarSize / 100f;
        // With health 3, defense 6 and healthBarSize 100, x becomes 0.5 and y and z 1; health
        // above defense is clamped to a full bar, and a defense of 0 or less shows a full bar.
        healthBar.localScale = new Vector3(size * (max > 0 ? Mathf.Clamp01((float)health / max) : 1), size, size);
    }

    public void setMoveableVisible(bool visible)
    {
        moveableMarker.SetActive(visible);
    }

    //Selects my unit on my turn: its movement in a plan phase, its targets in the attack phase
    public void OnClick()
    {
        // Only my own units react, and only on my turn.
        if (!isMine() || !ClientController.isMyTurn)
            return;

        Phases phase = GameMenuController.current.currentPlayerPhase;
        if (phase == Phases.PLAN_PHASE_1 || phase == Phases.PLAN_PHASE_2)
        {
            ClientController.current.unit_pos = position;
            AngleCircle.showForSelectedUnit();
        }
        else if (phase == Phases.ATTACK_PHASE)
        {
            ClientController.current.unit_pos = position;
            AngleCircle.showAttackForSelectedUnit();
        }
    }

    void OnMouseOver()
    {
        TriggerOnMouseOver();
    }

    void OnMouseExit()
    {
        TriggerOnMouseExit();
    }

    public void TriggerOnMouseOver()
    {
        if (MonsterInfo.current == null)
            return;

        MonsterInfo.setInfo(this, owning_player);
        MonsterInfo.current.followObject = transform;

        //Hovering a unit marked as attack target draws the path from the selected unit
        if (GetComponentInChildren<AttackMarker>() != null)
        {
            // Only units carrying an AttackMarker child show the attack path.
            AngleCircle.showAttackPathMarker(position);
        }
    }

    public void TriggerOnMouseExit()
    {
        if (MonsterInfo.current == null)
            return;

        // Clearing followObject stops the info from following this unit.
        MonsterInfo.current.followObject = null;
        AngleCircle.hideAttackPathMarker();
    }
}
