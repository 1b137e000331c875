/// <summary>
/// The kind of card, as named by card_type in a card's data.ini.
/// </summary>
public enum CardType
{
    MONSTER,
    MAGIC,
    TRAP,
    HERO
}
