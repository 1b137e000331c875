/*
 * Types a text into the attached Text one letter every letterDelay seconds.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class AnimatedText : MonoBehaviour
{
    public float letterDelay = 0.05f;

    public void setText(string text)
    {
        // Stopping first lets a new text replace one still being typed, instead of both writing in
        // turn.
        StopAllCoroutines();
        StartCoroutine(showLetters(text));
    }

    IEnumerator showLetters(string text)
    {
        Text display = GetComponent<Text>();
        for (int i = 0; i <= text.Length; i++)
        {
            display.text = text.Substring(0, i);
            yield return new WaitForSeconds(letterDelay);
        }
    }
}
