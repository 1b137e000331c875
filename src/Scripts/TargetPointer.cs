/*
 * A click passes this pointer's local position to the parent AngleCircle as a move offset.
 */
using UnityEngine;

public class TargetPointer : MonoBehaviour {

    public void OnClick() {
        GetComponentInParent<AngleCircle>().onClickOnPosition(this.transform.localPosition);
    }
}
