using System.Collections;
using UnityEngine;
using UnityEngine.Networking;

/// <summary>
/// Startup screen: checks the game version, downloads cards newer than last_update one at a time,
/// then enables the start button.
/// </summary>
public class Updater : UnityEngine.MonoBehaviour
{
    private bool starting = true;

    public UnityEngine.UI.Text text_label;
    public LoadingBar progressBar;
    public UnityEngine.UI.Button startButton;
    public UnityEngine.Transform confirmDownloadPanel;
    public UnityEngine.UI.Dropdown languageSelector;

    private int new_cards, cur_cards;

    private void Awake()
    {
    }

    private void Start()
    {
        //Select the currently used language in the dropdown
        for(int i = 0; i < languageSelector.options.Count; i++)
        {
            // Setting value fires the dropdown's change event. starting is still true here, so
            // updateLanguage ignores it.
            if(languageSelector.options[i].text == Userdata.current.language)
            {
                languageSelector.value = i;
                break;
            }
        }
        //Check if the local data is up-to-date
        StartCoroutine(CheckForGameVersion());
        //Language changes are handled from now on
        starting = false;
    }

    public void ReadyToStart()
    {
        text_label.text = Translator.getMiscTranslation("ready_to_start");
        progressBar.gameObject.SetActive(false);
        startButton.interactable = true;

        //Allow the player to change the language
        languageSelector.interactable = true;
    }

    public void StartGame()
    {
        Userdata.current.Save();

        // The revolution scene is shown until showedRevolution is set.
        if(Userdata.current.showedRevolution)
        {
            CustomSceneManager.LoadScene("intro");
        }
        else
        {
            CustomSceneManager.LoadScene("revolution");
        }
    }

    public void StartDownload()
    {
        confirmDownloadPanel.gameObject.SetActive(false);
        StartCoroutine(DoDownload());
        StartCoroutine(TraceDownloadStatus());
    }

    public void AbortDownload()
    {
        languageSelector.interactable = true;
        confirmDownloadPanel.gameObject.SetActive(false);
    }

    IEnumerator CheckForGameVersion()
    {
        //Get server-side data
        UnityWebRequest www = UnityWebRequest.Get(NetworkController.current.serverListUrl + "checkversion.php?version=" + Application.version);
        yield return www.SendWebRequest();
        //Check for any network errors
        if (www.isNetworkError || www.isHttpError)
        {
            text_label.text = string.Format(Translator.getMiscTranslation("error_retrieving_data"), www.error);
        }
        else
        {
            //Check if not working for current version
            if(!www.downloadHandler.text.Equals("1"))
            {
                text_label.text = Translator.getMiscTranslation("wrong_game_version");
            }
            else
            {
                //Get network-data
                StartCoroutine(GetEstimatedDownloadSize());
            }
        }
    }

    IEnumerator GetEstimatedDownloadSize()
    {
        startButton.interactable = false;

        //Prevent the player from changing the game data while the conversion is running
        languageSelector.interactable = false;

        //Calculate the download amount
        string amount_param = "";
        // An empty last_update asks for the size of every card.
        if (Userdata.current.last_update.Length > 0)
        {
            //Modify url to get cards since last date
            amount_param = "&since=" + Userdata.current.last_update;
        }

        UnityWebRequest www = UnityWebRequest.Get(NetworkController.current.serverListUrl + "cards.php?mode=download_size&lang=" + Userdata.current.language + amount_param);
        yield return www.SendWebRequest();
        //Check for any network errors
        if (www.isNetworkError || www.isHttpError)
        {
            text_label.text = string.Format(Translator.getMiscTranslation("error_retrieving_data"), www.error);
        }
        else
        {
            //Check if we recieved any data
            if (www.downloadHandler.text.Length > 0)
            {
                yield return new UnityEngine.WaitForEndOfFrame();
                // The response is a card count, a tab, then the size text for the dialog.
                // int.Parse throws if the count is not a number.
                string[] data_split = www.downloadHandler.text.Split('\t');

                int n_new_cards = int.Parse(data_split[0]);

                if(n_new_cards > 0)
                {
                    new_cards = n_new_cards;
                    // new_cards and cur_cards drive the progress shown by TraceDownloadStatus.
                    cur_cards = 0;

                    //Display dialog that asks if the player wants to download
                    confirmDownloadPanel.gameObject.SetActive(true);
                    confirmDownloadPanel.GetComponentInChildren<UnityEngine.UI.Text>().text = string.Format(Translator.getMiscTranslation("confirm_download"), n_new_cards, data_split[1]);
                }
                else
                {
                    ReadyToStart();
                }
            }
            else
            {
                // An empty response means there is nothing to download.
                ReadyToStart();
            }
        }
    }

    IEnumerator DoDownload()
    {
        //Run until we have recieved all data or a request fails
        while(true)
        {
            //Build url to get just one card each time
            string amount_param = "", single_param = "load_single";
            if (Userdata.current.last_update.Length > 0)
            {
                //Modify url to get only cards that are newer than the last date we recieved
                amount_param = " &since=" + Userdata.current.last_update;
            }
            UnityWebRequest www = UnityWebRequest.Get(NetworkController.current.serverListUrl + "cards.php?mode="+ single_param + "&lang=" + Userdata.current.language + amount_param);

            //Update status text
            text_label.text = Translator.getMiscTranslation("msg_downloading");
            yield return www.SendWebRequest();
            //Check for any network errors
            if (www.isNetworkError || www.isHttpError)
            {
                text_label.text = string.Format(Translator.getMiscTranslation("error_retrieving_data"), www.error);
                www.Dispose();
                yield break;
            }
            else
            {
                //Check if we recieved any data
                if (www.downloadHandler.text.Length > 0)
                {
                    yield return new UnityEngine.WaitForEndOfFrame();
                    string[] data_split = www.downloadHandler.text.Split('\t');
                    // Fields: 0 is the card folder, 1 to 3 are text, 4 and 5 are base64 PNGs, 6 to
                    // 17 are stats, and the last field becomes last_update. DoConvert needs at
                    // least 18 fields. If it throws, the coroutine stops and last_update is not
                    // advanced.
                    www.Dispose();

                    //Convert new data
                    DoConvert(data_split);

                    //Update progress
                    ++cur_cards;

                    //Store the last download date
                    Userdata.current.last_update = data_split[data_split.Length - 1];
                }
                else
                {
                    //Get out of loop, as we have got all data
                    www.Dispose();
                    break;
                }
            }
        }

        ReadyToStart();
    }

    IEnumerator TraceDownloadStatus()
    {
        progressBar.gameObject.SetActive(true);

        //Run until we have saved all cards
        while (new_cards > cur_cards)
        {
            progressBar.setPercentage(cur_cards, new_cards);
            yield return new WaitForEndOfFrame();
        }

        //Display 100% for 1 second, then finish
        progressBar.setPercentage(new_cards, new_cards);
        yield return new WaitForSeconds(1);
    }

    public void DoConvert(string[] card_data)
    {
        string prefix = "";

        text_label.text = Translator.getMiscTranslation("msg_converting");
        //Create data folder if missing
        if (!System.IO.Directory.Exists(prefix + "data"))
        {
            System.IO.Directory.CreateDirectory(prefix + "data");
        }

        //Card folders must stay inside the data folder
        if (!IsInsideFolder(prefix + "data", prefix + "data/" + card_data[0]))
        {
            return;
        }

        //Folder for each card
        if (!System.IO.Directory.Exists(prefix + "data/" + card_data[0]))
        {
            System.IO.Directory.CreateDirectory(prefix + "data/" + card_data[0]);
        }

        //Create database file
        INIParser ini = new INIParser();
        ini.Open(prefix + "data/" + card_data[0] + "/data.ini");
        ini.WriteValue("data", "name", card_data[1]);
        // Line breaks become a literal \n, so the description stays on one ini line.
        ini.WriteValue("data", "description", card_data[2].Replace("\r\n", "\\n"));
        ini.WriteValue("data", "card_type", card_data[3]);
        ini.WriteValue("data", "attack", card_data[6]);
        ini.WriteValue("data", "attack_range", card_data[7]);
        ini.WriteValue("data", "attack_angles", card_data[8]);
        ini.WriteValue("data", "defense", card_data[9]);
        ini.WriteValue("data", "movement_range", card_data[10]);
        ini.WriteValue("data", "movement_angles", card_data[11]);
        ini.WriteValue("data", "summon_energy", card_data[12]);
        ini.WriteValue("data", "scale", card_data[13]);
        ini.WriteValue("data", "attackEffect", card_data[14]);
        ini.WriteValue("data", "ability", card_data[15]);
        ini.WriteValue("data", "summon_gems", card_data[16]);
        ini.WriteValue("data", "category", card_data[17]);

        byte[] tmp;

        //Create image files
        tmp = System.Convert.FromBase64String(card_data[4].Replace("data:image/png;base64,", ""));
        // FileMode.Create overwrites an existing image.
        using (var imageFile = new System.IO.FileStream(prefix + "data/" + card_data[0] + "/monster.png", System.IO.FileMode.Create))
        {
            imageFile.Write(tmp, 0, tmp.Length);
            imageFile.Flush();
        }

        tmp = System.Convert.FromBase64String(card_data[5].Replace("data:image/png;base64,", ""));
        using (var imageFile = new System.IO.FileStream(prefix + "data/" + card_data[0] + "/background.png", System.IO.FileMode.Create))
        {
            imageFile.Write(tmp, 0, tmp.Length);
            imageFile.Flush();
        }

        ini.Close();
    }

    private static bool IsInsideFolder(string baseFolder, string path)
    {
        // The base gets exactly one trailing separator, so "datafoo/x" does not count as inside
        // "data". The comparison is ordinal, so it is case-sensitive.
        string fullBase = System.IO.Path.GetFullPath(baseFolder).TrimEnd(System.IO.Path.DirectorySeparatorChar, System.IO.Path.AltDirectorySeparatorChar) + System.IO.Path.DirectorySeparatorChar;
        string fullPath = System.IO.Path.GetFullPath(path);
        return fullPath.StartsWith(fullBase, System.StringComparison.Ordinal);
    }

    public void updateLanguage()
    {
        //Return if the language changed on startup
        if (starting)
            return;

        startButton.interactable = false;

        // The option's text is stored as the language name.
        Userdata.current.language = languageSelector.options[languageSelector.value].text;
        //Reset the data we have
        Userdata.current.last_update = "";

        //Load new translations of the main menu
        Translator.current.lang_ini = null;
        Translator.current.TranslateScreen();

        //Download new data
        StartCoroutine(CheckForGameVersion());
    }
}
