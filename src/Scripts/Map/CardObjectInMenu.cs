/*
 * Shows one card's image, name, text and stats in a menu entry, either from a Card alone or from a
 * deck entry that adds its amount.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class CardObjectInMenu : MonoBehaviour, IPointerClickHandler
{
    public Deck.DeckCard deckcard;

    public Image monsterImage;
    public Text cardName;
    public Text description;
    public Text attack;
    public Text defense;
    public Text summonEnergy;
    public Text amount;

    public void updateElement(Deck.DeckCard card)
    {
        deckcard = card;
        // The Card overload clears amount, so the amount is written only after that call; an
        // amount of zero or less shows nothing.
        updateElement(CardManager.current.all_cards[card.card_id]);
        amount.text = card.card_amount > 0 ? "x" + card.card_amount : "";
    }

    public void updateElement(Card card)
    {
        monsterImage.sprite = card.MonsterImage;
        cardName.text = card.CardName;
        description.text = card.description;
        attack.text = "" + card.attack;
        defense.text = "" + card.defense;
        summonEnergy.text = "" + card.summon_energy;
        amount.text = "";
    }

    //A click in the deck editor asks how many of this card the deck holds; in the game a card of the hand is chosen
    public virtual void OnPointerClick(PointerEventData eventData)
    {
        if (deckcard != null)
        {
            DeckManager.current.showAmountPanelForCard(deckcard);
        }
        else if (ClientController.current != null && transform.parent == CardManager.current.cardPanel)
        {
            // The entry's place among the panel's children picks the id from the hand list, so
            // both must be in the same order, as syncCards builds them. The id itself, not the
            // index, goes out as text.
            NetworkController.current.gamesocket.Send(new Packet("setselectedcard", ClientController.current.cards[transform.GetSiblingIndex()].ToString()));
        }
    }
}
