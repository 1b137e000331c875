/*
 * Opens target_url with the system handler when the button is clicked.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Button))]
public class URLLinker : MonoBehaviour
{
    public string target_url = "";
    // Start is called before the first frame update
    void Start()
    {
        if(target_url == null || target_url.Length == 0)
        {
            // A null or empty URL removes only this component, leaving the button unwired.
            Destroy(this);
            return;
        }

        GetComponent<Button>().onClick.AddListener(delegate (){
            Application.OpenURL(target_url);
        });
    }
}
