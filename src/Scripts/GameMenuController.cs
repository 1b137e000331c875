/*
 * Holds the game scene's menu panels and displays as one instance in current, which Awake sets,
 * and turns server state and user choices into display updates or packets. Awake lists the map
 * files before Start makes one map entry per file and begins the asynchronous read on the game
 * socket. The lobby handlers for map, deck, AI, start and next turn each send one packet on
 * NetworkController's game socket. The display methods read ClientController, MapManager, Userdata
 * and Translator, and checkRoundEffects compares against round, so round has to be updated before
 * it runs.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

public class GameMenuController : MonoBehaviour
{
    public static GameMenuController current;

    public Transform lobby_panel;
    public Transform game_panel;
    public Transform end_panel;
    public Transform chatbox_panel;
    public Transform dropCardPanel;
    public Transform unlock_panel;

    public Text title_display;
    public Text subtitle_display;
    public Text build_credits_text;
    public Text selectedDeckName;
    public Text selectedMapName;
    public Text received_coins_display;
    public Text dropCardText;
    public Text unlock_text;
    public Image unlock_image;

    public Button readyButton;
    public LoadingBar energyBar;
    public IconBar gemCredits;

    public Transform mapSelection;
    public Dropdown aiSelection;

    public GameObject reactionBubblePrefab;

    //Turn order entries, one per player number
    public Image[] playerList;

    //Map files offered in the lobby; a map index counts from 1, 0 is the default map
    public string[] maps = new string[0];

    public Phases currentPlayerPhase;
    public int currentPlayerTurn = -1;
    /// <summary>
    /// Stays -1 until a player number is known; orderPlayerOrderPanel then starts from player 0.
    /// </summary>
    public int currentPlayerNum = -1;
    public int round;
    public int maxCards;
    public string reconnect_key;

    //Card effects shown until a round, and trap effects by their place
    public Dictionary<GameObject, int> removeAtRound = new Dictionary<GameObject, int>();
    /// <summary>
    /// Keyed by the effect object, so one object holds at most one entry.
    /// </summary>
    public Dictionary<GameObject, Vector2> trap_effects = new Dictionary<GameObject, Vector2>();

    /// <summary>
    /// Passing true includes inactive UserInfo objects, so a hidden player entry still counts.
    /// </summary>
    public static UserInfo[] userInfos
    {
        get
        {
            return Objects.current.userinfo_parent.GetComponentsInChildren<UserInfo>(true);
        }
    }

    void Awake()
    {
        current = this;

        // Without a maps folder, maps stays empty, so Start makes no entries and mapSelected can
        // only be called with index 0.
        if (Directory.Exists("maps"))
        {
            maps = Directory.GetFiles("maps", "*.map", SearchOption.TopDirectoryOnly);
        }
    }

    void Start()
    {
        //Packets are read once their scene is there
        if (NetworkController.current.gamesocket != null)
        {
            // The read asks for 0 bytes, so the buffer receives nothing; the call only arranges
            // for OnPacketReceive to run when the read completes.
            NetworkController.current.gamesocket.stream.BeginRead(new byte[TcpSocket.transmission_bits], 0, 0, new System.AsyncCallback(NetworkController.current.OnPacketReceive), null);
        }

        //One entry per map file, drawing its preview when first shown
        for (int i = 0; i < maps.Length; i++)
        {
            // Indices start at 1 because 0 means the default map, which is why mapSelected reads
            // maps[index - 1].
            Instantiate(Objects.current.mapEntry_object, Objects.current.mapEntry_parent).GetComponent<MapEntry>().index = i + 1;
        }
    }

    public void updateEnergyDisplay()
    {
        energyBar.setPercentage(ClientController.current.summon_energy, ClientController.current.summon_energy_max);
    }

    public void updateBuildCreditDisplay()
    {
        build_credits_text.text = ClientController.current.build_credits + " / " + ClientController.current.max_build_credits;
    }

    public void updatePlayerOrderPanel()
    {
        // The children are fetched once, not once per slot.
        UserInfo[] infos = userInfos;
        for (int i = 0; i < playerList.Length; i++)
        {
            UserInfo info = null;
            // When two UserInfos share a player number, the last one found fills the slot.
            foreach (UserInfo ui in infos)
            {
                if (ui.playernum == i)
                {
                    info = ui;
                }
            }

            // Slot i stands for player number i and is hidden when nobody has that number.
            playerList[i].gameObject.SetActive(info != null);
            if (info != null)
            {
                // team_colors needs an entry for every player number that has a UserInfo.
                playerList[i].color = MapManager.current.team_colors[i];
                playerList[i].GetComponentInChildren<Text>(true).text = info.text.text;
            }
        }
        orderPlayerOrderPanel();
    }

    //Puts the current player first, then the others in turn order
    public void orderPlayerOrderPanel()
    {
        // With 4 entries and currentPlayerNum 2, the entries are moved last in the order 2, 3, 0,
        // 1, which becomes their sibling order.
        int first = Mathf.Max(currentPlayerNum, 0);
        for (int i = 0; i < playerList.Length; i++)
        {
            playerList[(first + i) % playerList.Length].transform.SetAsLastSibling();
        }
    }

    public void setTitle(string title, string subtitle)
    {
        title_display.text = title;
        // A null subtitle clears the display.
        subtitle_display.text = subtitle ?? "";
    }

    public void displayPhase(Phases phase)
    {
        // The lowercased enum name is the key in the phases section, e.g. PLAN_PHASE_1 becomes
        // plan_phase_1; a key the language lacks is shown as the key itself.
        subtitle_display.text = Translator.getTranslationSection("phases", phase.ToString().ToLower());
    }

    public void checkRoundEffects()
    {
        // Ended effects are collected and removed after the loop, because removing from a
        // dictionary while enumerating it throws.
        List<GameObject> ended = new List<GameObject>();
        foreach (KeyValuePair<GameObject, int> effect in removeAtRound)
        {
            // An effect set to end at round 5 is destroyed when round reaches 5; at round 3 its
            // counter shows 2.
            if (effect.Value <= round)
            {
                Destroy(effect.Key);
                ended.Add(effect.Key);
            }
            else
            {
                TextMesh remaining = effect.Key.GetComponentInChildren<TextMesh>();
                // An empty counter text stays empty, so effects shown without a count never get
                // one.
                if (remaining.text != "")
                {
                    remaining.text = "" + (effect.Value - round);
                }
            }
        }

        foreach (GameObject g in ended)
        {
            removeAtRound.Remove(g);
        }
    }

    public void toggleChat()
    {
        chatbox_panel.gameObject.SetActive(!chatbox_panel.gameObject.activeSelf);
    }

    //Fills the AI selection with the AIs the user has unlocked; choosing one adds it to the game
    public IEnumerator loadAis()
    {
        UnityWebRequest www = UnityWebRequest.Get(NetworkController.current.serverListUrl + "ais.php?userid=" + Userdata.current.userid);
        yield return www.SendWebRequest();

        List<int> ai_cards = new List<int>();
        List<Dropdown.OptionData> options = new List<Dropdown.OptionData>();
        // Option 0 is the placeholder, so ai_cards[k] belongs to dropdown option k + 1.
        options.Add(new Dropdown.OptionData(Translator.getTranslation("add_ai")));

        // On a failed request only the placeholder is offered.
        if (www.isNetworkError || www.isHttpError)
        {
            Debug.Log(www.error);
        }
        else
        {
            foreach (string line in www.downloadHandler.text.Split('\n'))
            {
                int card_id;
                // Trim drops a trailing carriage return; lines that are not numbers, or ids of
                // unknown cards, are skipped.
                if (int.TryParse(line.Trim(), out card_id) && CardManager.current.all_cards.ContainsKey(card_id))
                {
                    Card card = CardManager.current.all_cards[card_id];
                    ai_cards.Add(card_id);
                    options.Add(new Dropdown.OptionData(card.CardName, card.MonsterImage));
                }
            }
        }
        www.Dispose();

        // Old listeners are removed first, so reloading does not leave a second listener that
        // would send addai again.
        aiSelection.onValueChanged.RemoveAllListeners();
        aiSelection.ClearOptions();
        aiSelection.AddOptions(options);
        aiSelection.onValueChanged.AddListener((int index) =>
        {
            if (index > 0)
            {
                NetworkController.current.gamesocket.Send(new Packet("addai", ai_cards[index - 1].ToString()));
                // Setting the value back to 0 fires the listener again with 0, which is ignored,
                // and lets the same AI be chosen again.
                aiSelection.value = 0;
            }
        });
    }

    public void mapSelected(int index)
    {
        // Index 0 sends an empty line array for the default map; any other index sends the lines
        // of that map file.
        string[] lines = index > 0 ? File.ReadAllLines(maps[index - 1]) : new string[0];
        NetworkController.current.gamesocket.Send(new Packet("mapchange", lines));
    }

    public void startGame()
    {
        NetworkController.current.gamesocket.Send(new Packet("startgame"));
    }

    public void selectedDeckIndexChanged(int index)
    {
        NetworkController.current.gamesocket.Send(new Packet("deckchange", index.ToString()));
    }

    public void closeDeckSelection()
    {
        //Entries sit in the content of a scroll view inside the selection panel
        Objects.current.deckEntry_parent.parent.parent.parent.gameObject.SetActive(false);
    }

    public void showUnlockedScreen(int new_level, bool isAI, int id)
    {
        // The id has to be a key of all_cards, otherwise the lookup throws.
        Card card = CardManager.current.all_cards[id];
        // The format text gets the new level as {0} and the card name as {1}.
        unlock_text.text = string.Format(Translator.getTranslationSection("misc", isAI ? "unlocked_ai" : "unlocked_card"), new_level, card.CardName);
        unlock_image.sprite = card.MonsterImage;
        unlock_panel.gameObject.SetActive(true);
    }

    public void RequestNextTurnIfPhase(int phase)
    {
        // The phase arrives as an int, so it is compared against the enum's numeric value.
        if ((int)currentPlayerPhase == phase)
        {
            NetworkController.current.gamesocket.Send(new Packet("nextturn"));
        }
    }
}
