/*
 * Runs the main menu: it switches between the panels under this object and sets up the profile
 * view depending on whether Steam is running. It also provides the loading and error panels that
 * other menu code, such as DeckManager, calls into; FixedUpdate hides the error panel about 15
 * seconds after it appears. The multiplayer part fetches the server list, builds one entry per
 * server and filters it by name. It also handles the host and password-join input panels,
 * including submitting them with Enter.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Networking;

public class MainMenuController : MonoBehaviour
{
    public List<ServerData> servers = new List<ServerData>();
    public Transform loadingPanel;
    public Text loadingPanel_Text;

    public Transform errorPanel;

    public Transform mainMenuPanel;

    public Transform multiplayerPanel;
    public Transform serverlistPanel;
    public InputField multiplayerServerFilter;
    public Transform multiplayerPanelLoadingIndicator;

    public InputField username_field;
    public Text logged_in_text;

    public GameObject serverEntryPrefab;

    public GameObject playerUnitPrefab;

    public Sprite phoneProfileImage;
    public Sprite nonSteamProfileImage;

    public Image profileImage;


    public Color[] colors;

    public static MainMenuController current;

    private void Awake()
    {
        current = this;
    }

    /// <summary>
    /// -1 means no timer is running; showErrorPanel sets it to 0, and FixedUpdate counts seconds
    /// from there.
    /// </summary>
    public float error_dismiss_delay;

    private void Start()
    {
        if (SteamManager.Initialized)
        {
            // With Steam, the user id is parsed as a 64-bit number for the avatar, and the name is
            // shown as fixed text instead of an editable field.
            profileImage.sprite = SteamToggle.GetSteamSpriteAsTexture2D(ulong.Parse(Userdata.current.userid));

            logged_in_text.text = Userdata.current.username;
            username_field.gameObject.SetActive(false);
            logged_in_text.gameObject.SetActive(true);
        }
        else
        {
            profileImage.sprite = nonSteamProfileImage;

            username_field.text = Userdata.current.username;
            username_field.gameObject.SetActive(true);
            logged_in_text.gameObject.SetActive(false);
        }

        showPanel(mainMenuPanel);
    }

    private void Update()
    {
        if (Input.GetKeyDown(KeyCode.Backslash))
        {
            CustomSceneManager.LoadScene("development", true, true);
        }
    }

    private void FixedUpdate()
    {
        if (error_dismiss_delay >= 0)
        {
            // Adds one physics step per call; with a 0.02 s step, the panel hides after about 750
            // steps.
            error_dismiss_delay += Time.fixedDeltaTime;
            if (error_dismiss_delay > 15)
            {
                hideErrorPanel();
                error_dismiss_delay = -1;
            }
        }
    }

    public void showLoadingPanel(string message)
    {
        // A new load also hides any error panel. Callers that report an error must hide the
        // loading panel themselves, because showErrorPanel leaves it up.
        CustomSceneManager.HideLoadingScreen();
        loadingPanel_Text.text = message;
        loadingPanel.gameObject.SetActive(true);
        hideErrorPanel();
    }

    public void hideLoadingPanel()
    {
        CustomSceneManager.HideLoadingScreen();
        loadingPanel.gameObject.SetActive(false);
    }

    public void hideErrorPanel()
    {
        errorPanel.gameObject.SetActive(false);
        error_dismiss_delay = -1;
    }

    public void showErrorPanel(string errormessage)
    {
        CustomSceneManager.HideLoadingScreen();
        errorPanel.gameObject.SetActive(true);
        errorPanel.GetComponentInChildren<Text>().text = errormessage;
        error_dismiss_delay = 0;
    }

    /// <summary>
    /// Only direct children are visited: the loading and error panels and the excepted panel stay
    /// as they are, while the host and password panels are always hidden. A null exception hides
    /// every other child.
    /// </summary>
    public void hideAllPanelsExcept(Transform except)
    {
        foreach (Transform t in transform)
        {
            if (t == loadingPanel)
            {
                continue;
            }
            if (t == errorPanel)
            {
                continue;
            }
            if (t == except)
            {
                continue;
            }

            t.gameObject.SetActive(false);
        }
        host_panel.gameObject.SetActive(false);
        join_password_panel.gameObject.SetActive(false);
    }

    public void hideAllPanels()
    {
        hideAllPanelsExcept(null);
    }    

    public void showPanel(Transform toShow)
    {
        hideAllPanelsExcept(toShow);
        // toShow is activated even when it is not a direct child.
        toShow.gameObject.SetActive(true);
    }

    public void showMutliplayerPanel()
    {
        hideAllPanels();
        multiplayerPanel.gameObject.SetActive(true);
        RefreshServerList();
    }

    public void RefreshServerList()
    {
        StartCoroutine("queryServerList");
    }

    public IEnumerator queryServerList()
    {
        multiplayerPanelLoadingIndicator.gameObject.SetActive(true);
        UnityWebRequest www = UnityWebRequest.Get(NetworkController.current.serverListUrl + "servers.php");
        yield return www.SendWebRequest();

        // Cleared before the result is checked, so a failed request leaves an empty list.
        servers.Clear();
        if (www.isNetworkError || www.isHttpError)
        {
            Debug.Log(www.error);
        }
        else
        {
            // One server per '\n'-separated line; lines of one character or less, such as a
            // leftover '\r', are skipped.
            string[] eachserverstring = www.downloadHandler.text.Split(new char[] { '\n' });
            foreach (string s in eachserverstring)
            {
                if (s.Length > 1)
                {
                    string[] infos = s.Split(new char[] { '\t' });
                    // Fields are tab-separated: name, address, port, player count, and a password
                    // flag that is true only for "1". A line with fewer than five fields or a
                    // non-numeric number throws here, which ends the coroutine before the list is
                    // rebuilt.
                    servers.Add(new ServerData(infos[0], infos[1], int.Parse(infos[2]), int.Parse(infos[3]), infos[4].Equals("1")));
                }
            }
        }
        www.Dispose();
        updateServerList();
        multiplayerPanelLoadingIndicator.gameObject.SetActive(false);
    }

    public void updateServerList()
    {
        // Hidden because the entries it could refer to are being rebuilt.
        join_password_panel.gameObject.SetActive(false);
        //Destroy the old entries
        foreach (Transform child in serverlistPanel)
        {
            Destroy(child.gameObject);
        }

        //Create an entry for each server
        foreach (ServerData data in servers)
        {
            GameObject obj = Instantiate(serverEntryPrefab, serverlistPanel); //add all as children to the server list parent
            ServerEntry se = obj.GetComponent<ServerEntry>();
            se.setData(data.servername, data.ip, data.port, data.player_amount, data.has_password);
            // A new entry is hidden unless the filter text occurs in the server name, ignoring
            // case.
            se.gameObject.SetActive(data.servername.ToLower().Contains(multiplayerServerFilter.text.ToLower()));
        }
    }

    public void filterServerList()
    {
        foreach (Transform child in serverlistPanel)
        {
            GameObject go = child.gameObject;
            // true includes inactive components, so entries hidden by an earlier filter can be
            // shown again.
            ServerEntry se = go.GetComponentInChildren<ServerEntry>(true);
            go.SetActive(se.filter_string.ToLower().Contains(multiplayerServerFilter.text.ToLower()));
        }
    }

    public void ExitApplication()
    {
        Application.Quit();
    }

    public void HostServer()
    {
        try
        {
            NetworkController.current.HostServer();
        }
        catch (System.Exception)
        {
            // Any exception from NetworkController.HostServer shows this fixed German message.
            showErrorPanel("Verbindung zum Master-Server fehlgeschlagen.");
        }
    }

    public void GotoSinglePlayer()
    {
        CustomSceneManager.LoadScene("singleplayer", true, true);
    }

    public void GotoMapEditor()
    {
        CustomSceneManager.LoadScene("mapeditor", true, true);
    }

    public void setUsername(InputField field)
    {
        Userdata.current.username = field.text;
        // Saved on every change.
        Userdata.current.Save();
    }

    public Transform host_panel;
    public InputField host_server_input;
    public void toggleHostPanel()
    {
        host_panel.gameObject.SetActive(!host_panel.gameObject.activeSelf);
        if (host_panel.gameObject.activeSelf)
        {
            // Focuses the field when the panel opens.
            host_server_input.Select();
        }
    }

    public Transform join_password_panel;

    public InputField join_server_input;
    /// <summary>
    /// Stored by PasswordJoin for doJoinWithPassword.
    /// </summary>
    string ip = "";
    int port;
    public void PasswordJoin(string ip, int port)
    {
        this.ip = ip;
        this.port = port;
        join_server_input.text = "";

        join_password_panel.gameObject.SetActive(true);

        join_server_input.Select();
    }

    private void OnGUI()
    {
        // Input.GetKey stays true while Enter is held, so each submit clears its field right away;
        // otherwise the non-empty check would fire again.
        if (join_server_input.isFocused)
        {
            if (join_server_input.text != "")
            {
                if (Input.GetKey(KeyCode.Return) || Input.GetKey(KeyCode.KeypadEnter))
                {
                    doJoinWithPassword();
                    // The return skips the host check in the same call.
                    join_password_panel.GetComponentInChildren<InputField>().text = "";
                    return;
                }
            }
        }

        if (host_server_input.isFocused)
        {
            if (host_server_input.text != "")
            {
                if (Input.GetKey(KeyCode.Return) || Input.GetKey(KeyCode.KeypadEnter))
                {
                    HostServer();
                    // GetComponentInChildren also checks the object itself, so this clears
                    // host_server_input.
                    host_server_input.GetComponentInChildren<InputField>().text = "";
                }
            }
        }
    }

    public void doJoinWithPassword()
    {
        // An empty password does nothing.
        if (join_server_input.text.Length > 0)
        {
            NetworkController.current.JoinServer(ip, port, join_server_input.text);
        }
    }

    public void closeJoinPanel()
    {
        join_password_panel.gameObject.SetActive(false);
    }
}
