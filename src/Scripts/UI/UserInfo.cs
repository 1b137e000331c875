/*
 * One lobby row for a player. setClientInfo fills in the name, level, avatar, team and colour. It
 * writes the backing fields directly, while the team and playernum setters first send a packet
 * through NetworkController's game socket and then refresh the UI. The steamid setter loads the
 * avatar from Steam. If that image has zero size, the profile's XML is fetched over the web to
 * find the avatar address, and that image is downloaded. Only the host gets an interactive team
 * dropdown and colour button.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Steamworks;
using UnityEngine.Networking;
using System.Xml;

public class UserInfo : MonoBehaviour
{
    public Image boss_image;

    public Text boss_name;

    public int player_id = -1;

    public Image image;

    public Text text;

    public Text level;

    public Button rdyButton;

    public Text rdyTick;

    public Text notRdyCross;

    public Button teamColor;

    public Dropdown teamDropdown;

    public Sprite androidDefault;

    public Sprite pcDefault;

    public bool isReady;

    /// <summary>
    /// Backing fields; assigning these directly changes local state without sending a packet.
    /// </summary>
    public int _team;

    public int _playernum;

    private ulong _steamid;

    public int team
    {
        get
        {
            return _team;
        }
        set
        {
            // The packet goes out before the local value and dropdown change.
            NetworkController.current.gamesocket.Send(new Packet("teamchange", player_id.ToString(), value.ToString()));
            _team = value;
            updateTeam();
        }
    }

    public int playernum
    {
        get
        {
            return _playernum;
        }
        set
        {
            NetworkController.current.gamesocket.Send(new Packet("playercolorchange", player_id.ToString(), value.ToString()));
            _playernum = value;
            updatePlayerColor();
        }
    }

    public ulong steamid
    {
        get
        {
            return _steamid;
        }
        set
        {
            _steamid = value;
            updateImage();
        }
    }

    public void setClientInfo(int id, long steam_id, string username, int team, int playernum, int userlevel)
    {
        player_id = id;
        text.text = username;

        level.text = "Level: " + userlevel;

        // Positive ids are Steam users, 0 gets the mobile default, and negative ids leave the
        // image unchanged.
        if(steam_id > 0)
        {
            if (SteamManager.Initialized)
            {
                // Assigning through the property also loads the avatar.
                steamid = (ulong)steam_id;
            }else
            {
                image.sprite = pcDefault;
            }
        }else if(steam_id == 0)
        {
            image.sprite = androidDefault;
        }

        // Set directly so that applying received data does not send change packets back.
        _playernum = playernum;
        _team = team;

        // The host's listener is added further down, so this assignment cannot trigger it on a
        // row's first setup.
        teamDropdown.value = team;

        updatePlayerColor();

        setButtonVisible(false);

        if (ClientController.current.isSinglePlayer)
        {
            teamDropdown.gameObject.SetActive(false);
            teamColor.gameObject.SetActive(true);
            teamColor.interactable = false;
        }
        else
        {
            teamDropdown.gameObject.SetActive(true);
            teamColor.gameObject.SetActive(true);
            teamDropdown.interactable = ClientController.current.isHost;
            teamColor.interactable = ClientController.current.isHost;
            if (ClientController.current.isHost)
            {
                teamDropdown.onValueChanged.AddListener((int a) => 
                {
                    // Host status is checked again when the value changes, not only when the
                    // listener is added.
                    if (ClientController.current.isHost)
                    {
                        this.team = teamDropdown.value;
                    }
                });
            }
        }
    }

    public void setButtonVisible(bool visible)
    {
        rdyButton.gameObject.SetActive(false);
        // Tick and cross always mirror isReady, whatever value visible has.
        rdyTick.gameObject.SetActive(isReady);
        notRdyCross.gameObject.SetActive(!isReady);

        // For the local player's own row, this also updates the shared ready button label with the
        // "ready" or "unready" translation.
        if (player_id == ClientController.current.player_id)
        {
            GameMenuController.current.readyButton.GetComponent<Button>().interactable = true;
            GameMenuController.current.readyButton.GetComponentInChildren<Text>().text = Translator.getTranslation(isReady ? "ready" : "unready");
        }

        if (visible)
        {
            ColorBlock color = rdyButton.colors;

            if (isReady)
            {
                color.normalColor = Color.green;
                color.highlightedColor = Color.green;
                rdyTick.gameObject.SetActive(true);
            }
            else
            {
                color.normalColor = Color.white;
                color.highlightedColor = new Color(245 / 255f, 245 / 255f, 245 / 255f);
                rdyTick.gameObject.SetActive(false);
            }
            rdyButton.colors = color;
        }
    }

    public void onRdyButton()
    {
        // Requests the opposite of the client's current ready state; nothing local changes until
        // the server answers.
        NetworkController.current.gamesocket.Send(new Packet("readyStatus", (!ClientController.current.is_ready).ToString()));
    }

    public void updateImage()
    {
        Texture2D avatar = SteamToggle.GetSteamImageAsTexture2D(steamid);

        if (avatar != null)
        {
            Sprite sprite = Sprite.Create(avatar, new Rect(0.0f, 0.0f, avatar.width, avatar.height), new Vector2(0.5f, 0.5f));
            image.sprite = sprite;

            // A zero-size texture means Steam has no image yet. The placeholder sprite is shown
            // while the web lookup runs.
            if(avatar.width == 0 || avatar.height == 0)
            {
                StartCoroutine(updateImageViaWeb(steamid));
            }
        }
    }

    public IEnumerator updateImageViaWeb(ulong steamid)
    {
        UnityWebRequest webRequest = UnityWebRequest.Get("https://steamcommunity.com/profiles/" + steamid + "/?xml=1");

        yield return webRequest.SendWebRequest();

        XmlDocument doc = new XmlDocument();
        // A null resolver stops the parser from fetching external DTDs or entities.
        doc.XmlResolver = null;
        doc.LoadXml(webRequest.downloadHandler.text);
        
        // The text of the first avatarMedium node is used as the image address.
        string tex_url = doc.SelectNodes("profile/avatarMedium").Item(0).InnerText;
        webRequest.Dispose();

        webRequest = UnityWebRequestTexture.GetTexture(tex_url);

        yield return webRequest.SendWebRequest();

        Texture2D avatar = ((DownloadHandlerTexture)webRequest.downloadHandler).texture;
        Sprite sprite = Sprite.Create(avatar, new Rect(0.0f, 0.0f, avatar.width, avatar.height), new Vector2(0.5f, 0.5f));
        webRequest.Dispose();

        image.sprite = sprite;
    }

    public void updateTeam()
    {
        // Assigning only on change avoids firing the dropdown's change event again.
        if (teamDropdown.value != team)
        {
            teamDropdown.value = team;
        }
    }

    public void updatePlayerColor()
    {
        ColorBlock c = teamColor.colors;
        // All five button states use the player's colour, so the colour also shows on the disabled
        // button that non-hosts see.
        c.normalColor = MapManager.current.team_colors[playernum];
        c.highlightedColor = MapManager.current.team_colors[playernum];
        c.pressedColor = MapManager.current.team_colors[playernum];
        c.disabledColor = MapManager.current.team_colors[playernum];
        c.selectedColor = MapManager.current.team_colors[playernum];
        teamColor.colors = c;
    }

    public void toggleThroughTeamColor()
    {
        // Cycles through 0 to N-1, where N is the number of UserInfo rows. With 3 rows, 2 wraps to
        // 0. Each step goes through the setter and sends a packet.
        if(playernum + 1 >= FindObjectsOfType<UserInfo>().Length)
        {
            playernum = 0;
            return;
        }
        playernum++;
    }
}
