/*
 * A playable map tile carrying flags such as isBuilt and useable, which AngleCircle checks before
 * offering moves. captured_by_player starts at -2. hide, show and showWired swap the material, and
 * each first runs removeTransition so a pending coroutine or Transition component cannot undo the
 * change. Hovering during a normal click that is not over a menu sends the tile's x/z position to
 * MapController.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Platform : MonoBehaviour {
    public bool player_base = false;
    public bool hasNeighbour = false;
    public bool isBuilt = false;

    public bool useable = true;

    public int captured_by_player = -2;

    public Vector2 position {
        get {
            return new Vector2(transform.position.x, transform.position.z);
        }
    }

    public void hide() {
        GetComponent<MeshRenderer>().material = MapManager.current.dirtMaterial;
        removeTransition();

        this.gameObject.SetActive(false);
    }

    public void hideAfter(float seconds) {
        StartCoroutine(ie_hideAfter(seconds));
    }

    /// <summary>
    /// Drops the tile to y -0.7 and deactivates it. Calling hide, show or showWired before the
    /// delay ends cancels it, through StopAllCoroutines.
    /// </summary>
    private IEnumerator ie_hideAfter(float seconds) {
        yield return new WaitForSeconds(seconds);
        GetComponent<MeshRenderer>().material = MapManager.current.dirtMaterial;
        transform.localPosition = new Vector3(transform.localPosition.x, -0.7f, transform.localPosition.z);
        removeTransition();

        this.gameObject.SetActive(false);
    }

    public void show() {
        this.gameObject.SetActive(true);
        GetComponent<MeshRenderer>().material = MapManager.current.dirtMaterial;
        removeTransition();
    }

    public void showWired() {
        this.gameObject.SetActive(true);
        GetComponent<MeshRenderer>().material = MapManager.current.wireMaterial;
        removeTransition();

        transform.localPosition = new Vector3(transform.localPosition.x, 0, transform.localPosition.z);
    }

    private void removeTransition() {
        StopAllCoroutines();
        foreach (var item in GetComponents<Transition>())
            Destroy(item);
    }

    void OnMouseOver() {
        if (TouchHelper.isNormalClick && !TouchHelper.isOverMenuItem)
            ClientController.current.GetComponent<MapController>().ClickedOnPlatform(position);
    }
}
