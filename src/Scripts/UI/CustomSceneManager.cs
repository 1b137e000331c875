/*
 * Loads scenes through a hidden host object that runs a coroutine. The coroutine first lays a
 * half-transparent black overlay over the first Canvas found, optionally with an indicator prefab
 * from Resources. It then waits one fixed update and loads the scene, either asynchronously
 * (checking once per frame until done) or directly. The overlay is kept in a static field, so only
 * one exists at a time. HideLoadingScreen does not destroy it at once but queues the destroy on
 * UnityMainThreadDispatcher.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class CustomSceneManager : MonoBehaviour
{
    /// <summary>
    /// Host for the loading coroutine, created on first use. Unity's null check reports a destroyed
    /// host as null, so a host lost when a scene unloads is rebuilt on the next call.
    /// </summary>
    private static CustomSceneManager current;

    private static Transform loadingScreen;

    public static void LoadScene(string sceneName, bool async = true, bool showLoadingIndicator = true)
    {
        if (current == null)
        {
            current = new GameObject().AddComponent<CustomSceneManager>();
        }

        //When a scene change is called we create a loadingscreen gameobject
        //which blocks the screen.
        current.LoadOnObject(sceneName, async, showLoadingIndicator);
    }

    private void LoadOnObject(string sceneName, bool async, bool showLoadingIndicator)
    {
        StartCoroutine(LoadScene_Async(sceneName, async, showLoadingIndicator));
    }

    IEnumerator LoadScene_Async(string sceneName, bool async, bool showLoadingIndicator)
    {
        //First show the loadingscreen
        ShowLoadingScreen(showLoadingIndicator);

        //Wait for the next frame
        yield return new WaitForFixedUpdate();

        // The async path yields until the operation reports isDone; the direct path returns right
        // after the load call.
        if (async)
        {
            AsyncOperation ao = SceneManager.LoadSceneAsync(sceneName);

            while (!ao.isDone)
            {
                yield return new WaitForEndOfFrame();
            }
        }
        else
        {
            SceneManager.LoadScene(sceneName);
        }

    }

    public static void HideLoadingScreen()
    {
        if (loadingScreen != null)
        {
            UnityMainThreadDispatcher.Instance().Enqueue(() =>
            {
                Destroy(loadingScreen.gameObject);
            });
        }
    }

    public static void ShowLoadingScreen(bool showLoadingIndicator = true)
    {
        // Only one overlay at a time. An overlay destroyed with its scene's canvas compares as
        // null, so a later call can build a fresh one.
        if (loadingScreen != null) return;

        // Precondition: some Canvas must exist, since its transform is used below.
        Canvas canvas = FindObjectOfType<Canvas>();

        GameObject n = new GameObject();

        n.AddComponent<Image>().color = new Color(0, 0, 0, 0.5f);

        n.transform.SetParent(canvas.transform);
        // SetParent keeps world scale by default, so the local scale is reset to 1 to match the
        // canvas.
        n.transform.localScale = Vector3.one;

        RectTransform rect = n.GetComponent<RectTransform>();
        // Anchors from 0 to 1 with zero sizeDelta and position make the overlay stretch over the
        // whole canvas.
        rect.anchorMin = Vector2.zero;
        rect.anchorMax = Vector2.one;
        rect.sizeDelta = Vector2.zero;
        rect.anchoredPosition = Vector2.zero;

        loadingScreen = n.transform;

        if (showLoadingIndicator)
        {
            Instantiate(Resources.Load<GameObject>("LoadingIndicator"), n.transform);
        }
    }
}
