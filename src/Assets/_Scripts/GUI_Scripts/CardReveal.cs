using UnityEngine;
using UnityEngine.EventSystems;

public class CardReveal : MonoBehaviour, IPointerClickHandler
{
    //The card's back, lying over its face until it is revealed
    public GameObject back;

    public void OnPointerClick(PointerEventData eventData)
    {
        back.SetActive(false);
    }
}
