/*
 * Holds one player's starting layout: kingPlatform, start and additional platform sets, and a
 * camera mount. The two sets are shown or hidden independently.
 */
using UnityEngine;

public class PlayerStart : MonoBehaviour {

    public ClientController player;

    public Platform kingPlatform;
    public Platform[] playerPlatforms;
    public Platform[] additionalPlatforms;

    public Transform camMount;

    public void setStartPlatformsVisibility(bool visible) {
        foreach(var item in playerPlatforms) {
            item.gameObject.SetActive(visible);
        }
    }

    public void setAdditionalPlatformsVisibility(bool visible) {
        foreach (var item in additionalPlatforms) {
            item.gameObject.SetActive(visible);
        }
    }
}
