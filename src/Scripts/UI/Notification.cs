/*
 * Keeps a single notification panel. showNotification sets the text and an optional card image and
 * slides the panel to showPos. After hideAfter seconds, Update slides it back to hidePos. While
 * the pointer is over the panel, the card tied to the message is previewed through CardManager's
 * cardObject; it is hidden again on exit.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class Notification : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
    private static Notification current = null;

    public Image image;

    public Text text;

    private static int current_card_id = -1;

    public Transform hidePos;

    public Transform showPos;

    /// <summary>
    /// Seconds since the panel was shown; -1 stops the timer. Because it starts at 0, the hide
    /// slide also runs hideAfter seconds after the scene starts.
    /// </summary>
    private float time;

    [Range(0, 30)]
    public float hideAfter = 15f;

    // Use this for initialization
    void Awake()
    {
        // Only the first instance is kept; later ones destroy their whole GameObject.
        if(current != null)
        {
            Destroy(this.gameObject);
        }else
        {
            current = this;
        }
    }

    // Update is called once per frame
    void Update()
    {
        if (time >= 0)
        {
            time += Time.deltaTime;

            if (time >= hideAfter)
            {
                time = -1;
                Transition.addToObject(this.gameObject, Transition.Type.LINEAR, hidePos.localPosition, 200f);
            }
        }
    }

    public static void showNotification(string text)
    {
        // Uses id -1, which shows no image unless all_cards happens to hold a -1 key.
        showNotification(-1, text);
    }

    public static void showNotification(int card_id, string text)
    {
        if (CardManager.current.all_cards.ContainsKey(card_id))
        {
            Card card = CardManager.current.all_cards[card_id];

            current.image.sprite = card.MonsterImage;
            current_card_id = card_id;
        }else
        {
            current.image.sprite = null;
            current_card_id = -1;
        }

        current.text.text = text;

        Transition.addToObject(current.gameObject, Transition.Type.LINEAR, current.showPos.localPosition, 200f);

        // Resetting to 0 restarts the countdown, so a new message while the panel is shown stays
        // for a full hideAfter.
        current.time = 0;
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        CardManager.current.cardObject.transform.gameObject.SetActive(false);
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        // -1 marks a message with no card, so hovering shows nothing.
        if (current_card_id != -1)
        {
            Card card = CardManager.current.all_cards[current_card_id];

            CardManager.current.cardObject.transform.gameObject.SetActive(true);
            CardManager.current.cardObject.updateElement(card);
        }
    }
}
