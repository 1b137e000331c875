/*
 * Adds chat lines under messageParent, each a copy of messageObject with its own text and colour.
 */
using UnityEngine;
using UnityEngine.UI;

public class ChatController : MonoBehaviour
{
    public static ChatController current;

    //One Text per message, added under messageParent
    public GameObject messageObject;
    public Transform messageParent;

    void Awake()
    {
        current = this;
    }

    public void showMessage(Color color, string message)
    {
        Text entry = Instantiate(messageObject, messageParent).GetComponent<Text>();
        entry.text = message;
        entry.color = color;
    }

    public void showMessage(string sender, string message)
    {
        // A message with a sender keeps the template's own text colour and reads as "Name:
        // message".
        showMessage(messageObject.GetComponent<Text>().color, sender + ": " + message);
    }
}
