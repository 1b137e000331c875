/*
 * Fills one server-list row through child objects found by name, and keeps the game name in
 * filter_string. The join button goes straight to NetworkController with a null password for open
 * servers. Password-protected servers go to MainMenuController's password prompt instead.
 */
using UnityEngine;
using UnityEngine.UI;

public class ServerEntry : MonoBehaviour
{
    public string filter_string = "";

    public void setData(string gamename, string ip, int port, int players, bool password)
    {
        filter_string = gamename;

        //Setup information
        transform.Find("Servername").GetComponent<Text>().text = gamename;
        // The player count is always shown out of 4.
        transform.Find("Playeramount").GetComponent<Text>().text = players + " / 4";
        transform.Find("RequirePassword").gameObject.SetActive(password);

        if (!password)
        {
            transform.Find("JoinButton").GetComponent<Button>().onClick.AddListener(
            delegate
            {
                NetworkController.current.JoinServer(ip, port, null);
            });
        }
        else
        {
            transform.Find("JoinButton").GetComponent<Button>().onClick.AddListener(
            delegate
            {
                MainMenuController.current.PasswordJoin(ip, port);
            });
        }
    }
}
