/*
 * Loads the player's owned cards and then their decks from the server, and shows both as UI lists.
 * The player can pick a deck, change card amounts, rename it and save it back. loadAllDecks_Async
 * fetches the owned cards and, on success, chains into loadDecks, which builds the deck selection
 * buttons. Clicking a deck copies its cards into currentDeckCards, the working copy that every
 * amount change edits. did_changes and did_save link the amount panel, the save panel and the save
 * request, so switching decks with unsaved edits waits until the save prompt is answered.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Networking;

public class DeckManager : MonoBehaviour
{
    /// <summary>
    /// Filled by loadDecks with every deck line that parses, and cleared by loadAllDecks.
    /// </summary>
    public List<Deck> decks = new List<Deck>();
    /// <summary>
    /// Owned cards with their counts; each count becomes the slider maximum in the amount panel, so
    /// a deck can hold at most as many of a card as are owned.
    /// </summary>
    public List<Deck.DeckCard> received_cards = new List<Deck.DeckCard>();
    /// <summary>
    /// Working copy of the shown deck's cards: built field by field from selectedDeck.cards, edited
    /// by acceptAmountPanelForCard, and copied back only after a save.
    /// </summary>
    private List<Deck.DeckCard> currentDeckCards = new List<Deck.DeckCard>();
    public GameObject cardObject;
    public Transform received_cards_parent;
    public Transform deck_cards_parent;
    /// <summary>
    /// Holds the chosen deck's id plus one, so 0 means no deck is chosen; the deck actions return
    /// early while it is 0.
    /// </summary>
    private int selectedDeckIndex = 0;
    public Deck selectedDeck
    {
        get
        {
            // Valid only when selectedDeckIndex is above 0, since 0 gives index -1. Example:
            // clicking a deck with id 2 sets the index to 3, and this reads decks[2].
            return decks[selectedDeckIndex-1];
        }
    }
    public CardObjectInMenu displayCard;

    public Transform deckSelectionPanel;
    public Transform deckSelection;
    public GameObject deckSelectionPrefab;

    public Transform amountPanel;
    public Text amountPanelDetail;

    public Transform renamePanel;

    public Transform savePanel;

    public Toggle monsterToggle;
    public Toggle heroToggle;
    public Toggle magicToggle;
    public Toggle trapToggle;
    public InputField searchString;
    public InputField cardAmount;

    /// <summary>
    /// Set in Awake, so the most recently awakened DeckManager is the one reached through current.
    /// </summary>
    public static DeckManager current;

    /// <summary>
    /// Kept so FilterCards can stop a pass that is still running before it starts a new one.
    /// </summary>
    private Coroutine filterRoutine;

    public void Awake()
    {
        current = this;
    }

    public void loadAllDecks()
    {
        // Both lists are emptied first because loadDecks only adds to decks, so a reload would
        // otherwise keep the earlier decks as well.
        received_cards.Clear();
        decks.Clear();
        StartCoroutine(loadAllDecks_Async());
    }

    public IEnumerator loadAllDecks_Async()
    {
        MainMenuController.current.showLoadingPanel(Translator.getMiscTranslation("cards_loading"));
        // The user id goes in the query string, and the reply is parsed as the card part of a deck
        // string.
        UnityWebRequest www = UnityWebRequest.Get(NetworkController.current.serverListUrl + "usercards.php" + "?userid=" + Userdata.current.userid);
        yield return www.SendWebRequest();

        if (www.isNetworkError || www.isHttpError)
        {
            MainMenuController.current.showErrorPanel(string.Format(Translator.getMiscTranslation("deck_loading_error"), www.error));
            MainMenuController.current.hideLoadingPanel();
        }
        else
        {
            if (www.downloadHandler.text.Length > 0)
            {
                yield return new WaitForEndOfFrame();

                // The fixed "0\tMyCards\t" prefix lets the bare card list be parsed as a deck with
                // id 0 named MyCards; only its card list is kept.
                Deck receivedcards = Deck.fromString("0\tMyCards\t" + www.downloadHandler.text);
                // A null result means the data could not be parsed, and the loading panel is
                // hidden here because loadDecks will not run.
                if (receivedcards == null)
                {
                    MainMenuController.current.showErrorPanel(string.Format(Translator.getMiscTranslation("deck_loading_error"), "Incomplete deck data"));
                    MainMenuController.current.hideLoadingPanel();
                }
                else
                {
                    this.received_cards = receivedcards.cards;
                    // The loading panel stays up on this path; loadDecks replaces its message and
                    // hides it when done.
                    updateReceivedCardsDisplay();

                    //Now load decks
                    StartCoroutine(loadDecks());
                }
            }
            else
            {
                MainMenuController.current.showErrorPanel(string.Format(Translator.getMiscTranslation("deck_loading_error"), "No card data"));
                MainMenuController.current.hideLoadingPanel();
            }
        }
        www.Dispose();
    }

    public IEnumerator loadDecks()
    {
        MainMenuController.current.showLoadingPanel(Translator.getMiscTranslation("deck_loading"));
        UnityWebRequest www = UnityWebRequest.Get(NetworkController.current.serverListUrl + "userdecks.php" + "?userid=" + Userdata.current.userid);
        yield return www.SendWebRequest();

        if (www.isNetworkError || www.isHttpError)
        {
            MainMenuController.current.showErrorPanel(string.Format(Translator.getMiscTranslation("deck_loading_error"), www.error));
        }
        else
        {
            if (www.downloadHandler.text.Length > 0)
            {
                yield return new WaitForEndOfFrame();

                // Each deck arrives as its own '\r'-separated piece, and pieces that
                // Deck.fromString rejects with null are skipped.
                string[] deckdatas = www.downloadHandler.text.Split(new char[] { '\r' });
                foreach (string deckdata in deckdatas)
                {
                    Deck deck = Deck.fromString(deckdata);
                    if (deck != null)
                    {
                        decks.Add(deck);
                    }
                }

                // The buttons are rebuilt and the selection panel shown only when the reply has
                // text; an empty reply leaves the old buttons.
                updateDeckComboBox();
                showDeckSelection();
            }
        }
        www.Dispose();
        // Unlike loadAllDecks_Async, this hides the loading panel on every path, errors included.
        MainMenuController.current.hideLoadingPanel();
    }

    public void updateReceivedCardsDisplay()
    {
        //Destroy the old entries
        foreach (Transform child in received_cards_parent)
        {
            // Destroy takes effect at the end of the frame, so the old entries still exist until
            // then.
            Destroy(child.gameObject);
        }

        try
        {
            // Sorts by card name looked up in CardManager; any exception from a comparison, such
            // as an id absent from all_cards, is caught and ignored, and the list keeps whatever
            // order it then has.
            received_cards.Sort(
                delegate (Deck.DeckCard x, Deck.DeckCard y)
                {
                    return string.Compare(CardManager.current.all_cards[x.card_id].CardName, CardManager.current.all_cards[y.card_id].CardName);
                }
            );
        }
        catch{ }
        

        foreach (Deck.DeckCard card in received_cards)
        {
            Instantiate(cardObject, received_cards_parent).GetComponent<CardObjectInMenu>().updateElement(card);
        }

        // Applies the current type toggles and search text to the freshly created entries.
        FilterCards();
    }

    public void updateDeckComboBox()
    {
        foreach (Transform child in deckSelection)
        {
            Destroy(child.gameObject);
        }


        foreach (Deck deck in decks)
        {
            GameObject go = Instantiate(deckSelectionPrefab, deckSelection);
            go.GetComponentInChildren<Text>().text = deck.deck_name;
            // A negative hero card id is reset to 0 on the deck object itself, and that id is then
            // used for the thumbnail.
            if (deck.hero_card < 0)
            {
                deck.hero_card = 0;
            }
            if (deck.cards.Count > 0)
            {
                // The second Image found under the prefab (index 1) gets the hero card's monster
                // sprite; for an empty deck that image is hidden instead.
                go.GetComponentsInChildren<Image>()[1].sprite = CardManager.current.all_cards[deck.hero_card].MonsterImage;
            }
            else
            {
                go.GetComponentsInChildren<Image>()[1].gameObject.SetActive(false);
            }

            // The foreach variable is a new variable on each pass, so every button's delegate
            // refers to its own deck.
            go.GetComponentInChildren<Button>().onClick.AddListener(delegate () 
            { 
                selectedDeckIndex = deck.id+1;
                hideDeckSelection();
                // Passing true reloads currentDeckCards from the chosen deck, after first offering
                // to save edits to the deck shown before.
                showSelectedDeck(true);
            });
        }
    }

    public void showDeckSelection()
    {
        deckSelectionPanel.gameObject.SetActive(true);
    }

    public void hideDeckSelection()
    {
        deckSelectionPanel.gameObject.SetActive(false);
    }

    /// <summary>
    /// did_changes is set by any accepted amount change and cleared by a successful save, by
    /// dismissing the save panel, or after a deck switch; did_save marks a save that was accepted
    /// and is pending or just finished, and is cleared when a save fails.
    /// </summary>
    private bool did_changes = false;
    private bool did_save = false;
    /// <summary>
    /// The selectedDeckIndex that currentDeckCards was copied from; it is needed because
    /// selectedDeckIndex already points at the newly clicked deck when a switch begins.
    /// </summary>
    private int shownDeckIndex = 0;
    /// <summary>
    /// false redraws the working copy as it is; true first reloads it from selectedDeck.
    /// </summary>
    public void showSelectedDeck(bool loadfromdeck)
    {
        StartCoroutine(showSelectedDeck_Async(loadfromdeck));
    }

    public IEnumerator showSelectedDeck_Async(bool loadfromdeck)
    {
        if (loadfromdeck && did_changes)
        {
            //The changes belong to the deck shown until now
            int chosenDeckIndex = selectedDeckIndex;
            // Pointing selectedDeckIndex back at the shown deck makes saveCurrentDeck_Async save
            // the edits under that deck's id and name instead of the newly clicked one.
            selectedDeckIndex = shownDeckIndex;
            did_save = false;
            showSavePanel();

            // Waits while edits are pending and either the prompt is open or a save is running. It
            // ends when dismissSavePanel clears did_changes, when a "done" reply clears
            // did_changes, or when a failed save clears did_save after the panel has closed.
            while(did_changes && (did_save || savePanel.gameObject.activeSelf))
            {
                yield return new WaitForEndOfFrame();
            }

            // After a successful save, the stored deck gets fresh DeckCard copies of the working
            // list, so later edits to currentDeckCards don't change it.
            if (did_save) {
                did_save = false;
                //Update selected Deck here
                selectedDeck.cards.Clear();
                foreach (Deck.DeckCard card_of_current in currentDeckCards)
                {
                    Deck.DeckCard dp = new Deck.DeckCard();
                    dp.card_id = card_of_current.card_id;
                    dp.card_amount = card_of_current.card_amount;
                    selectedDeck.cards.Add(dp);
                }
                yield return new WaitForEndOfFrame();
            }
            // Whether saved or discarded, the edits are dropped, and the clicked deck becomes the
            // selection again.
            did_changes = false;
            selectedDeckIndex = chosenDeckIndex;
        }


        //Destroy the old entries
        foreach (Transform child in deck_cards_parent)
        {
            Destroy(child.gameObject);
        }

        // Any open rename or amount panel belongs to the previous view, so it is closed.
        dismissDeckRenamePanel();
        dismissAmountPanelForCard();

        if (selectedDeckIndex > 0)
        {
            if (loadfromdeck)
            {
                // Remembered so a later switch knows which deck the coming edits belong to.
                shownDeckIndex = selectedDeckIndex;
                currentDeckCards.Clear();
                // Copies each entry into a new DeckCard, so amount edits change only the working
                // copy until a save.
                foreach (Deck.DeckCard card_of_current in selectedDeck.cards)
                {
                    Deck.DeckCard dp = new Deck.DeckCard();
                    dp.card_id = card_of_current.card_id;
                    dp.card_amount = card_of_current.card_amount;
                    currentDeckCards.Add(dp);

                }
            }

        
            foreach (Deck.DeckCard card in currentDeckCards)
            {
                Instantiate(cardObject, deck_cards_parent).GetComponent<CardObjectInMenu>().updateElement(card);
            }
        }

        yield return null;
    }

    /// <summary>
    /// The card whose amount panel was opened last; acceptAmountPanelForCard reads it.
    /// </summary>
    private Deck.DeckCard current_card;
    public void showAmountPanelForCard(Deck.DeckCard deckCard)
    {
        if (selectedDeckIndex <= 0)
        {
            return;
        }

        current_card = deckCard;

        // The amount already in the working deck, or 0 if the card isn't in it.
        int amount = 0;
        foreach (Deck.DeckCard card in currentDeckCards)
        {
            if (card.card_id == deckCard.card_id)
            {
                amount = card.card_amount;
                break;
            }
        }

        // The panel opens only for a card found among the owned cards, and its slider maximum
        // becomes the owned count. Example: owning 3 with 2 in the deck gives a slider at 2 with
        // maximum 3.
        foreach (Deck.DeckCard card in received_cards)
        {
            if (card.card_id == deckCard.card_id)
            {
                amountPanel.gameObject.SetActive(true);

                amountPanel.GetComponentInChildren<CardObjectInMenu>().updateElement(card);
                amountPanel.GetComponentInChildren<UnityEngine.UI.Slider>().maxValue = card.card_amount;
                amountPanel.GetComponentInChildren<UnityEngine.UI.Slider>().value = amount;

                Card cardobj = CardManager.current.all_cards[card.card_id];
                // The ability line is shown only when the card has an ability and a translation
                // for its description exists.
                if (cardobj.ability.Length > 0 && Translator.getMiscTranslation("ability." + cardobj.ability + ".desc") != null)
                {
                    amountPanelDetail.transform.parent.gameObject.SetActive(true);

                    amountPanelDetail.text = Translator.getMiscTranslation("ability") + ": " +  Translator.getMiscTranslation("ability." + cardobj.ability + ".desc");
                }
                else
                {
                    amountPanelDetail.transform.parent.gameObject.SetActive(false);
                }
                break;
            }
        }
    }

    /// <summary>
    /// Called from the amount text field. Empty text becomes "0"; text that doesn't parse leaves
    /// amount at 0 and sets the slider to 0; a value above the slider maximum is replaced by that
    /// maximum, so 5 with a maximum of 3 gives "3".
    /// </summary>
    public void onChangeOfCardAmount(InputField inputField)
    {
        if (inputField.text.Length == 0)
        {
            inputField.text = "0";
        }
        else
        {
            int amount;
            int.TryParse(inputField.text, out amount);
            if (amount > amountPanel.GetComponentInChildren<UnityEngine.UI.Slider>().maxValue)
            {
                inputField.text = amountPanel.GetComponentInChildren<UnityEngine.UI.Slider>().maxValue + "";
            }
            else
            {
                amountPanel.GetComponentInChildren<UnityEngine.UI.Slider>().value = amount;
            }
        }
    }

    public void onChangeOfCardAmount(UnityEngine.UI.Slider slider)
    {
        // Mirrors the slider into the text field; a whole float value prints without decimals, so
        // 2 becomes "2".
        cardAmount.text = slider.value + "";
    }

    public void dismissAmountPanelForCard()
    {
        amountPanel.gameObject.SetActive(false);
    }

    /// <summary>
    /// Applies the slider value to the working deck. 0 removes the card if present, and any other
    /// value replaces its amount or adds a new entry. Each change sets did_changes, which brings up
    /// the save prompt on the next deck switch.
    /// </summary>
    public void acceptAmountPanelForCard()
    {
        int amount_already_in_deck = 0;
        foreach (Deck.DeckCard card in currentDeckCards)
        {
            if (card.card_id == current_card.card_id)
            {
                amount_already_in_deck = card.card_amount;
                break;
            }
        }

        // The slider value is truncated to an int.
        int amount_to_add = (int)amountPanel.GetComponentInChildren<UnityEngine.UI.Slider>().value;
        if (amount_to_add == 0)
        {
            if (amount_already_in_deck > 0)
            {
                foreach (Deck.DeckCard card in currentDeckCards)
                {
                    if (card.card_id == current_card.card_id)
                    {
                        // The break right after Remove leaves the loop before the enumerator would
                        // move on over the changed list.
                        currentDeckCards.Remove(card);
                        did_changes = true;
                        break;
                    }
                }
            }
        }
        else
        {
            if (amount_already_in_deck > 0)
            {
                foreach (Deck.DeckCard card in currentDeckCards)
                {
                    if (card.card_id == current_card.card_id)
                    {
                        card.card_amount = amount_to_add;
                        did_changes = true;
                        break;
                    }
                }
            }
            else
            {
                Deck.DeckCard dc = new Deck.DeckCard();
                dc.card_id = current_card.card_id;
                dc.card_amount = amount_to_add;
                currentDeckCards.Add(dc);
                did_changes = true;
            }
        }

        // false redraws from the edited working copy without reloading the stored deck.
        showSelectedDeck(false);
        amountPanel.gameObject.SetActive(false);
    }

    public void showDeckRenamePanel()
    {
        if (selectedDeckIndex <= 0)
        {
            return;
        }

        renamePanel.gameObject.SetActive(true);
        renamePanel.GetComponentInChildren<InputField>().text = selectedDeck.deck_name;
    }

    public void dismissDeckRenamePanel()
    {
        renamePanel.gameObject.SetActive(false);
    }

    public void acceptDeckRenamePanel()
    {
        renamePanel.gameObject.SetActive(false);

        // true includes inactive children, which is needed because the panel was deactivated just
        // above.
        selectedDeck.deck_name = renamePanel.GetComponentInChildren<InputField>(true).text;
        // The new name lives only on the local deck object until a save sends it along with the
        // cards.
        updateDeckComboBox();
    }

    public void GotoMenu()
    {
        MainMenuController.current.showPanel(MainMenuController.current.mainMenuPanel);
    }

    public void showSavePanel()
    {
        savePanel.gameObject.SetActive(true);
    }

    public void dismissSavePanel()
    {
        savePanel.gameObject.SetActive(false);
        // Clearing did_changes discards the pending edits and ends the wait in
        // showSelectedDeck_Async.
        did_changes = false;
    }

    public void acceptSavePanel()
    {
        // Set before the request starts, so the wait loop in showSelectedDeck_Async keeps waiting
        // while the save runs.
        did_save = true;
        savePanel.gameObject.SetActive(false);
        StartCoroutine(saveCurrentDeck_Async());
    }

    public IEnumerator saveCurrentDeck_Async()
    {
        MainMenuController.current.showLoadingPanel(Translator.getMiscTranslation("deck_saving"));

        Deck savedeck = new Deck();
        // The working list itself is assigned, not copied, so the request serializes
        // currentDeckCards as it stands when ToString runs.
        savedeck.cards = this.currentDeckCards;
        savedeck.deck_name = selectedDeck.deck_name;
        savedeck.id = selectedDeck.id;

        WWWForm form = new WWWForm();
        form.AddField("deckdata", savedeck.ToString());

        UnityWebRequest www = UnityWebRequest.Post(NetworkController.current.serverListUrl + "savedeck.php" + "?userid=" + Userdata.current.userid, form);
        yield return www.SendWebRequest();


        if (www.isNetworkError || www.isHttpError)
        {
            MainMenuController.current.showErrorPanel(string.Format(Translator.getMiscTranslation("deck_saving_error"), www.error));
        }

        MainMenuController.current.hideLoadingPanel();
        // Only the exact reply "done" counts as saved. Any other reply without a transport error
        // is looked up as a translation key and shown as the error; a transport error was already
        // shown above.
        if (www.downloadHandler.text == "done")
        {
            // The deck then gets fresh copies of the saved cards, so it no longer shares entries
            // with the working list.
            did_changes = false;
            //The deck now holds what was saved
            selectedDeck.cards = savedeck.cards.ConvertAll(c => new Deck.DeckCard { card_id = c.card_id, card_amount = c.card_amount });
        }
        else
        {
            did_save = false;
            if (!www.isNetworkError && !www.isHttpError)
            {
                MainMenuController.current.showErrorPanel(Translator.getMiscTranslation(www.downloadHandler.text));
            }
        }
        www.Dispose();
    }

    public void FilterCards()
    {
        // Stopping the previous pass keeps two filter passes from toggling the same entries at
        // once.
        if (filterRoutine != null)
        {
            StopCoroutine(filterRoutine);
        }
        filterRoutine = StartCoroutine(FilterCards_Async());
    }

    /// <summary>
    /// Shows an entry only if its card type's toggle is on and the search text occurs in the card's
    /// text; types other than the four listed ignore the toggles. One entry is handled per frame,
    /// so 60 entries take 60 frames.
    /// </summary>
    private IEnumerator FilterCards_Async()
    {
        string searchtext = searchString.text.ToLower();
        foreach (CardObjectInMenu cobj in received_cards_parent.GetComponentsInChildren<CardObjectInMenu>(true))
        {
            // A destroyed entry compares equal to null in Unity, so entries removed while this
            // pass waits between frames are skipped.
            if (cobj == null)
            {
                continue;
            }
            Card c = CardManager.current.all_cards[cobj.deckcard.card_id];
            if (c.cardType == CardType.MAGIC)
            {
                cobj.gameObject.SetActive(magicToggle.isOn);
            }
            else if (c.cardType == CardType.TRAP)
            {
                cobj.gameObject.SetActive(trapToggle.isOn);
            }
            else if (c.cardType == CardType.MONSTER)
            {
                cobj.gameObject.SetActive(monsterToggle.isOn);
            }
            else if (c.cardType == CardType.HERO)
            {
                cobj.gameObject.SetActive(heroToggle.isOn);
            }
            else
            {
                cobj.gameObject.SetActive(true);
            }

            // An empty search matches every card, because every string contains the empty string.
            if (!(CardToString(c).Contains(searchtext)))
            {
                cobj.gameObject.SetActive(false);
            }

            yield return new WaitForEndOfFrame();
        }
    }

    private string CardToString(Card card)
    {
        // Joins the name, description, ability, the numeric stats and the translated category with
        // spaces, then lowercases the result, so searching "5" also matches cards with that stat.
        string description = "";
        description += card.CardName + " ";
        description += card.description + " ";
        description += card.ability + " ";
        description += card.attack + " ";
        description += card.defense + " ";
        description += card.movementRange + " ";
        description += card.attackRange + " ";
        description += card.summon_energy + " ";
        description += Translator.getMiscTranslation("category." + card.category);


        return description.ToLower();
    }
}
