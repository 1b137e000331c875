/*
 * A click sends this marker's position to AngleCircle as the attack target, and hovering is
 * forwarded to the parent PlayerUnit.
 */
using UnityEngine;

public class AttackMarker : MonoBehaviour {

    public void OnClick() {
        Component.FindObjectOfType<AngleCircle>().onClickOnTarget(this.transform.position);
    }

    void OnMouseOver() {
        GetComponentInParent<PlayerUnit>().TriggerOnMouseOver();
    }

    void OnMouseExit() {
        GetComponentInParent<PlayerUnit>().TriggerOnMouseExit();
    }
}
