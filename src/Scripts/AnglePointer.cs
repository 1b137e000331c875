/*
 * A clickable pointer inside an AngleCircle. It reports its rounded map square, and on click it
 * sends a direction built from the sign of its local x and z offset.
 */
using UnityEngine;

public class AnglePointer : MonoBehaviour {

    public bool onlyLast;

    public Vector2 getPos() {
        float x = Mathf.Round(this.transform.position.x);
        float y = Mathf.Round(this.transform.position.z);
        return new Vector2(x, y);
    }

    public Vector3 getDirection() {
        float x = this.transform.localPosition.x;
        float y = this.transform.localPosition.z;

        if (x > 0.1f)
            x = 1;
        else if (x < -0.1f)
            x = -1;

        if (y > 0.1f)
            y = 1;
        else if (y < -0.1f)
            y = -1;

        return new Vector3(x, 0, y);
    }

    public void OnClick() {
        GetComponentInParent<AngleCircle>().onClickInDirection(getDirection());
    }
}
