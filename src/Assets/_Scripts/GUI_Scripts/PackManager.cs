/*
 * Drives the pack shop menu. loadPacks fetches the player's coins and pack list from the server
 * and builds one CardPack tile per pack. Pack images are cached under data/packs/ and downloaded
 * again only when the server's image checksum differs from the stored one. updateDisplayPack fills
 * the detail panel and enables the buy and open buttons. buyPack and openPack send the displayed
 * pack's id to the server and then adjust lastClickedPack locally. openPack also fills the reveal
 * panel, whose first two buttons are toggled by scaling.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Globalization;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class PackManager : MonoBehaviour
{
    /// <summary>
    /// Set in Awake, so it refers to the most recently awakened instance.
    /// </summary>
    public static PackManager current;

    public GameObject packPrefab;
    public Transform packParent;

    public Transform displayPackParent;
    public CardPack displayPack;
    public GameObject cardObjectPrefab;
    public Transform packContentParent;
    public CardObjectInPackMenu displayCard;

    public Button buyButton;
    public Button openButton;

    public Text coinDisplay;
    /// <summary>
    /// Coin balance from the last successful coins request, lowered locally after a purchase. It
    /// decides whether the buy button is enabled.
    /// </summary>
    int coins;

    public GameObject revealCard;
    public Transform reavealPanel;
    public Transform revealCardParent;

    /// <summary>
    /// Static, so it outlives this instance. Buy and open results are applied to this pack object,
    /// not to displayPack.
    /// </summary>
    public static CardPack lastClickedPack;

    void Awake()
    {
        current = this;
    }

    /// <summary>
    /// Yields the server's pack image checksum text. It yields an empty string when the request
    /// fails or returns nothing, and a failure also shows the error panel.
    /// </summary>
    System.Collections.IEnumerator getImageChecksum()
    {
        UnityWebRequest www = UnityWebRequest.Get(NetworkController.current.serverListUrl + "packs.php?hash=true");
        yield return www.SendWebRequest();

        if (www.isNetworkError || www.isHttpError)
        {
            MainMenuController.current.showErrorPanel("Error retrieving pack data: " + www.error);
        }
        else
        {
            if(www.downloadHandler.text.Length > 0)
            {
                yield return www.downloadHandler.text;
                www.Dispose();
                yield break;
            }
        }
        www.Dispose();
        yield return "";
    }

    /// <summary>
    /// Decides whether pack images must be downloaded; the caller casts the yielded value to bool.
    /// It yields true when data/packs/ did not exist (the folder is then created) or when the
    /// stored check.sum differs from the server's checksum (the new one is then saved).
    /// </summary>
    System.Collections.IEnumerator requirePackImagesToLoad()
    {
        string path = "data/packs/";
        if (Directory.Exists(path))
        {
            // A missing check.sum counts as an empty checksum, so any non-empty server checksum
            // forces a download.
            string checksum = "";
            if (File.Exists(path + "check.sum"))
            {
                checksum = File.ReadAllText(path + "check.sum");
            }

            CoroutineWithData cd = new CoroutineWithData(this, getImageChecksum());
            yield return cd.coroutine;
            string current_checksum = (string)cd.result;

            // Yielded before the file is rewritten, so the comparison uses the old stored value.
            yield return checksum != current_checksum;

            if (checksum != current_checksum)
            {
                File.WriteAllText(path + "check.sum", current_checksum);
            }
        }
        else
        {
            Directory.CreateDirectory(path);
            yield return true;
        }
    }

    /// <summary>
    /// Clears the detail panel's card list and hides the panel before reloading, so no stale pack
    /// stays displayed.
    /// </summary>
    public void loadPacks()
    {
        foreach (Transform t in packContentParent)
        {
            Destroy(t.gameObject);
        }
        displayPackParent.gameObject.SetActive(false);

        StartCoroutine(loadAllPacks_Async());
    }

    /// <summary>
    /// Runs the reload in order: image decision, coins request, pack list request, then tile
    /// creation. The loading panel stays up until the end, even after a failed request.
    /// </summary>
    public IEnumerator loadAllPacks_Async()
    {
        string path = "data/packs/";

        MainMenuController.current.showLoadingPanel("Loading all packs...");
        foreach (Transform t in packParent)
        {
            Destroy(t.gameObject);
        }

        CoroutineWithData cd = new CoroutineWithData(this, requirePackImagesToLoad());
        yield return cd.coroutine;
        bool loadImages = (bool)cd.result;

        //get coins
        UnityWebRequest www = UnityWebRequest.Get(NetworkController.current.serverListUrl + "coins.php?userid=" + Userdata.current.userid);
        yield return www.SendWebRequest();

        if (www.isNetworkError || www.isHttpError)
        {
            MainMenuController.current.showErrorPanel("Error retrieving pack data: " + www.error);
        }
        else
        {
            if (www.downloadHandler.text.Length > 0)
            {
                // The coins response must be a plain integer. It is shown with group separators,
                // e.g. 12345 becomes 12,345 in an English culture.
                coins = int.Parse(www.downloadHandler.text);
                coinDisplay.text = coins.ToString("N0", CultureInfo.CurrentCulture);
            }
        }
        www.Dispose();

        www = UnityWebRequest.Get(NetworkController.current.serverListUrl + "packs.php?userid=" + Userdata.current.userid + "&load_images=" + (loadImages ? "true" : "false"));
        yield return www.SendWebRequest();

        if (www.isNetworkError || www.isHttpError)
        {
            MainMenuController.current.showErrorPanel("Error retrieving pack data: " + www.error);
        }
        else
        {
            if (www.downloadHandler.text.Length > 0)
            {
                yield return new WaitForEndOfFrame();

                // Records are separated by NUL characters and fields by tabs. With images, a
                // record has seven fields: id, name, base64 PNG data URL, price, cards, amount,
                // flag. Without images the image field is absent, so the later fields shift down
                // by one.
                string[] data = www.downloadHandler.text.Split('\0');
                foreach (string str in data)
                {
                    string[] pack_data = str.Split('\t');
                    CardPack displayed_pack = Instantiate(packPrefab, packParent).GetComponent<CardPack>();

                    if (loadImages)
                    {
                        // The data-URL prefix is removed before decoding. The PNG bytes are
                        // written to data/packs/<id>.png so later loads can skip the download.
                        byte[] bytes = Convert.FromBase64String(pack_data[2].Replace("data:image/png;base64,", ""));
                        using (FileStream fs = new FileStream(path + pack_data[0] + ".png", FileMode.Create))
                        {
                            fs.Write(bytes, 0, bytes.Length);
                            fs.Flush();
                        }

                        displayed_pack.load(int.Parse(pack_data[0]), pack_data[1], pack_data[2], int.Parse(pack_data[3]), pack_data[4], int.Parse(pack_data[5]), bool.Parse(pack_data[6]));
                    }
                    else
                    {
                        Texture2D tex = CardManager.LoadTexture(path + pack_data[0] + ".png");
                        Sprite sprite = Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), new Vector2(0.5f, 0.5f));

                        displayed_pack.load(int.Parse(pack_data[0]), pack_data[1], sprite, int.Parse(pack_data[2]), pack_data[3], int.Parse(pack_data[4]), bool.Parse(pack_data[5]));
                    }

                    // Clicking the re-created tile of the previously displayed pack, with a null
                    // event, selects it again after the rebuild.
                    if (displayed_pack.id == displayPack.id)
                    {
                        displayed_pack.OnPointerClick(null);
                    }
                }
            }
        }
        www.Dispose();
        MainMenuController.current.hideLoadingPanel();
    }

    /// <summary>
    /// cards is a newline-separated list of card ids, each parsed as an int. Ids missing from
    /// CardManager's card table are skipped. Open is enabled only when at least one copy of the
    /// pack is owned, and buy only when coins cover the price, e.g. 500 coins against a price of
    /// 600 leaves buy disabled.
    /// </summary>
    public void updateDisplayPack(int id, string name, Sprite image, int price, string cards, int amount)
    {
        foreach (Transform t in packContentParent)
        {
            Destroy(t.gameObject);
        }

        displayPackParent.gameObject.SetActive(true);

        displayPack.load(id, name, image, price, cards, amount, false);

        openButton.interactable = amount > 0;
        buyButton.interactable = coins >= price;

        string[] card_id_list = cards.Split('\n');
        foreach (string str in card_id_list)
        {
            int card_id = int.Parse(str);
            if (CardManager.current.all_cards.ContainsKey(card_id))
            {
                Deck.DeckCard cur_card = new Deck.DeckCard();
                cur_card.card_amount = 0;
                cur_card.card_id = card_id;

                GameObject card = Instantiate(cardObjectPrefab, packContentParent);
                card.GetComponent<CardObjectInPackMenu>().updateElement(cur_card);
            }
        }
    }

    public void buyPack()
    {
        StartCoroutine(buyPack_Async());
    }

    /// <summary>
    /// Success is signalled only by a response body of exactly "1". Anything else, including a
    /// failed request, leaves the state untouched. On success, coins and the pack's owned amount
    /// are adjusted locally instead of reloading, and the tile is clicked again with a null event.
    /// </summary>
    public IEnumerator buyPack_Async()
    {
        MainMenuController.current.showLoadingPanel("Buying pack...");
        UnityWebRequest www = UnityWebRequest.Get(NetworkController.current.serverListUrl + "packbuy.php?userid=" + Userdata.current.userid + "&packid=" + displayPack.id);
        yield return www.SendWebRequest();
        MainMenuController.current.hideLoadingPanel();
        if (www.downloadHandler.text == "1")
        {
            coins -= lastClickedPack.price;
            coinDisplay.text = coins.ToString("N0", CultureInfo.CurrentCulture);
            lastClickedPack.amount++;
            lastClickedPack.update();
            lastClickedPack.OnPointerClick(null);
        }
        www.Dispose();
    }

    public void openPack()
    {
        StartCoroutine(openPack_Async());
    }

    /// <summary>
    /// The server answers with tab-separated card ids. Only an answer holding more than one id is
    /// treated as an opened pack.
    /// </summary>
    public IEnumerator openPack_Async()
    {
        MainMenuController.current.showLoadingPanel("Opening pack...");
        UnityWebRequest www = UnityWebRequest.Get(NetworkController.current.serverListUrl + "packopen.php?userid=" + Userdata.current.userid + "&packid=" + displayPack.id);
        yield return www.SendWebRequest();

        if (www.isNetworkError || www.isHttpError)
        {
            MainMenuController.current.showErrorPanel("Error retrieving pack data: " + www.error);
        }
        else
        {
            if (www.downloadHandler.text.Length > 0)
            {
                string[] card_id_array = www.downloadHandler.text.Split('\t');
                if (card_id_array.Length > 1)
                {
                    // Old reveal cards are removed first, so only this pack's cards are shown.
                    foreach(Transform t in revealCardParent)
                    {
                        Destroy(t.gameObject);
                    }
                    foreach(string str in card_id_array)
                    {
                        int id = int.Parse(str);
                        GameObject go = Instantiate(revealCard,revealCardParent);
                        Deck.DeckCard card = new Deck.DeckCard();
                        card.card_id = id;
                        card.card_amount = 0;
                        go.GetComponentInChildren<CardObjectInPackMenu>(true).updateElement(card);

                        reavealPanel.gameObject.SetActive(true);
                    }
                    // Scaling x to 0 hides a button while keeping it in the hierarchy. Here the
                    // first button shows and the second hides, and openAllPacks swaps them. Both
                    // lookups need at least two active buttons under the panel.
                    reavealPanel.GetComponentsInChildren<Button>()[0].GetComponent<RectTransform>().localScale = new Vector3(1, 1, 1);
                    reavealPanel.GetComponentsInChildren<Button>()[1].GetComponent<RectTransform>().localScale = new Vector3(0, 1, 1);
                    
                    // The owned count drops by one without asking the server again.
                    lastClickedPack.amount--;
                    lastClickedPack.update();
                    lastClickedPack.OnPointerClick(null);
                }
            }
        }
        www.Dispose();
        MainMenuController.current.hideLoadingPanel();
    }

    public void closePackOpening()
    {
        reavealPanel.gameObject.SetActive(false);
    }

    /// <summary>
    /// Triggers every CardReveal under the panel with a null event, then shows the second button
    /// and hides the first.
    /// </summary>
    public void openAllPacks()
    {
        foreach (CardReveal reveal in reavealPanel.GetComponentsInChildren<CardReveal>())
        {
            reveal.OnPointerClick(null);
        }
        reavealPanel.GetComponentsInChildren<Button>()[0].GetComponent<RectTransform>().localScale = new Vector3(0, 1, 1);
        reavealPanel.GetComponentsInChildren<Button>()[1].GetComponent<RectTransform>().localScale = new Vector3(1, 1, 1);
    }
}
