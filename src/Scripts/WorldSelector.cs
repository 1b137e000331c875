using System.Collections;
using UnityEngine;
using UnityEngine.Networking;

public class WorldSelector : MonoBehaviour
{
    /// <summary>
    /// Static, so the selection outlives this object and is read by the start buttons.
    /// </summary>
    public static string level_selected = "0";

    public GameObject loadingPanel;
    public Transform[] worlds;
    public int current_world;

    private void Awake()
    {
        //Load singleplayer progress
        StartCoroutine(GetSingleplayerProgress());
    }
    
    /// <summary>
    /// Stays at the last world and still refreshes the camera.
    /// </summary>
    public void nextWorld()
    {
        if(current_world < worlds.Length - 1)
        {
            ++current_world;
        }

        updateCamMount();
    }

    public void previousWorld()
    {
        if (current_world > 0)
        {
            --current_world;
        }
        
        updateCamMount();
    }

    public void updateCamMount()
    {
        // Each world needs a direct child named "CamMount".
        Camera.main.gameObject.transform.position = worlds[current_world].Find("CamMount").position;
        Camera.main.gameObject.transform.rotation = worlds[current_world].Find("CamMount").rotation;
        LevelSelectCamera.current.closeEnemy();
    }

    /// <summary>
    /// Loads progress before revealing buttons. Any failure returns to the menu.
    /// </summary>
    IEnumerator GetSingleplayerProgress()
    {
        UnityWebRequest www = null;
        // If the request can't be built, www stays null and the menu loads.
        try
        {
            //Prepare webrequest
            www = UnityWebRequest.Get(NetworkController.current.serverListUrl + "singleplayer.php?userid=" + Userdata.current.userid);
        }
        catch { }

        if (www != null)
        {
            // This sits outside the try because C# forbids yield inside a try that has a catch.
            yield return www.SendWebRequest();

            //Get rid of the loading screen
            try
            {
                //Check for any network errors
                if (!www.isNetworkError && !www.isHttpError)
                {
                    //Update singleplayer progress
                    Userdata.current.singleplayer_level = www.downloadHandler.text;

                    //Update all lines
                    foreach (ButtonConnector connector in GetComponentsInChildren<ButtonConnector>())
                    {
                        // Connectors update before map buttons, so removed level buttons are
                        // already disabled when map buttons check them.
                        connector.DoUpdate();
                    }

                    //Update map buttons
                    foreach (MapButton mapBtn in GetComponentsInChildren<MapButton>())
                    {
                        mapBtn.DoUpdate();
                    }

                    //Stop the loading screen
                    loadingPanel.SetActive(false);

                    //Move the camera to the current world
                    updateCamMount();

                    //Properly calc zoom and finish
                    LevelSelectCamera.current.CalculateZoom();
                    // Leaving here skips the menu fallback. Any error or bad response falls
                    // through to it.
                    yield break;
                }
            }
            catch { }
        }

        //There was an error, go back to main menu
        CustomSceneManager.LoadScene("menu");
    }
}
