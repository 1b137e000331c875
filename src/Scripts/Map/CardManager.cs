/*
 * Loads the cards once in Awake from numbered folders under data into all_cards, keyed by folder
 * number, and rebuilds the hand panel from card ids sent as strings. A card whose folder fails to
 * read is left out, so indexing all_cards with its id, as syncCards does, throws.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public class CardManager : MonoBehaviour
{
    public static CardManager current;

    public Dictionary<int, Card> all_cards = new Dictionary<int, Card>();

    //One image for each value of Angles, in its order
    public Sprite[] angleImages;

    //The hand, and the card display the hand's cards are copies of
    public Transform cardPanel;
    public CardObjectInMenu cardObject;

    void Awake()
    {
        current = this;

        //Read the card folders the Updater wrote: data/ID/data.ini and data/ID/monster.png
        if (!Directory.Exists("data"))
        {
            // Without a data folder no card is loaded and all_cards stays empty.
            return;
        }
        foreach (string folder in Directory.GetDirectories("data"))
        {
            int id;
            // Folders not named by a whole number, such as lang, and folders without a data.ini
            // are skipped.
            if (!int.TryParse(Path.GetFileName(folder), out id) || !File.Exists(folder + "/data.ini"))
            {
                continue;
            }

            try
            {
                INIParser ini = new INIParser();
                ini.Open(folder + "/data.ini");

                Card card = new Card();
                card.CardName = ini.ReadValue("data", "name", "");
                card.description = ini.ReadValue("data", "description", "").Replace("\\n", "\n");
                // Enum names match regardless of case, so card_type=monster gives MONSTER; a
                // missing or unknown name throws, and the catch below skips the whole card.
                card.cardType = (CardType)Enum.Parse(typeof(CardType), ini.ReadValue("data", "card_type", ""), true);
                card.attack = ini.ReadValue("data", "attack", 0);
                card.attackRange = ini.ReadValue("data", "attack_range", 0);
                card.attackAngles = (Angles)Enum.Parse(typeof(Angles), ini.ReadValue("data", "attack_angles", ""), true);
                card.defense = ini.ReadValue("data", "defense", 0);
                card.movementRange = ini.ReadValue("data", "movement_range", 0);
                card.movementAngles = (Angles)Enum.Parse(typeof(Angles), ini.ReadValue("data", "movement_angles", ""), true);
                card.summon_energy = ini.ReadValue("data", "summon_energy", 0);
                card.ability = ini.ReadValue("data", "ability", "");
                card.category = ini.ReadValue("data", "category", "");
                ini.Close();

                Texture2D tex = LoadTexture(folder + "/monster.png");
                card.MonsterImage = Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), new Vector2(0.5f, 0.5f));

                // Assigning by key lets a later folder replace an earlier one with the same
                // number, as folders 1 and 01 both give id 1.
                all_cards[id] = card;
            }
            catch (Exception e)
            {
                Debug.LogWarning("Card " + id + " could not be read: " + e.Message);
            }
        }
    }

    public static Texture2D LoadTexture(string path)
    {
        Texture2D tex = new Texture2D(2, 2);
        tex.LoadImage(File.ReadAllBytes(path));
        return tex;
    }

    public Sprite imageFromDirection(Angles angles)
    {
        return angleImages[(int)angles];
    }

    public void syncCards(string[] card_ids)
    {
        // The old hand is cleared from both the id list and the panel before the new one is added.
        // Once the destroyed objects are gone at the end of the frame, cards[i] and the panel's
        // i-th child are the same card, which a click on a hand card relies on.
        ClientController.current.cards.Clear();
        foreach (Transform t in cardPanel)
        {
            Destroy(t.gameObject);
        }

        foreach (string card_id in card_ids)
        {
            //An empty hand comes as one empty parameter
            if (card_id.Length == 0)
            {
                continue;
            }
            int id = int.Parse(card_id);
            ClientController.current.cards.Add(id);

            GameObject go = Instantiate(cardObject.gameObject, cardPanel);
            go.SetActive(true);
            go.GetComponent<CardObjectInMenu>().updateElement(all_cards[id]);
        }
    }
}
