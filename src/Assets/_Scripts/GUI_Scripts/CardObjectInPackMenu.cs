using UnityEngine.EventSystems;

public class CardObjectInPackMenu : CardObjectInMenu
{
    //A click in the shop shows the card in the shop's card display
    public override void OnPointerClick(PointerEventData eventData)
    {
        PackManager.current.displayCard.updateElement(deckcard);
    }
}
