/*
 * Parses a deck from one tab-separated line and writes it back the same way; hero_card is not
 * written but is found again when the deck is parsed.
 */
using System.Collections.Generic;

public class Deck
{
    public class DeckCard
    {
        public int card_id;
        public int card_amount;
    }

    public int id;
    public string deck_name = "";
    public int hero_card = -1;
    public List<DeckCard> cards = new List<DeckCard>();

    //Format: id, name, then card id and amount of each card, all separated by tabs
    public static Deck fromString(string str)
    {
        string[] data = str.Trim().Split('\t');
        // "5\tMain\t12" has three fields, an odd count, so it is refused.
        if (data.Length < 2 || data.Length % 2 != 0)
        {
            return null;
        }

        Deck deck = new Deck();
        // A deck id, card id or amount that is not an integer rejects the whole deck.
        if (!int.TryParse(data[0], out deck.id))
        {
            return null;
        }
        deck.deck_name = data[1];

        for (int i = 2; i < data.Length; i += 2)
        {
            DeckCard card = new DeckCard();
            if (!int.TryParse(data[i], out card.card_id) || !int.TryParse(data[i + 1], out card.card_amount))
            {
                return null;
            }
            deck.cards.Add(card);

            //The deck shows its hero card; DeckManager falls back to card 0 for a deck without one
            if (deck.hero_card < 0 && isHero(card.card_id))
            {
                deck.hero_card = card.card_id;
            }
        }
        return deck;
    }

    private static bool isHero(int card_id)
    {
        Card card;
        // Before CardManager exists, or for an unknown id, no card counts as a hero, and hero_card
        // stays -1.
        return CardManager.current != null && CardManager.current.all_cards.TryGetValue(card_id, out card) && card.cardType == CardType.HERO;
    }

    public override string ToString()
    {
        // Tabs and line breaks in the name become spaces, so the name cannot split into extra
        // fields when it is parsed again.
        string str = id + "\t" + deck_name.Replace('\t', ' ').Replace('\r', ' ').Replace('\n', ' ');
        foreach (DeckCard card in cards)
        {
            str += "\t" + card.card_id + "\t" + card.card_amount;
        }
        return str;
    }
}
