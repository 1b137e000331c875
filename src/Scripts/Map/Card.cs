/*
 * Plain data of one card, as CardManager reads it from a card folder's data.ini and monster.png.
 */
using UnityEngine;

public class Card
{
    public string CardName;
    public string description;
    public CardType cardType;
    public Sprite MonsterImage;

    public int attack;
    public int defense;
    public int attackRange;
    public int movementRange;
    public Angles attackAngles;
    public Angles movementAngles;

    public int summon_energy;
    public string ability;
    public string category;
}
