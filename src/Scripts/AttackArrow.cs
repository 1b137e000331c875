/*
 * Draws an arrow on the x/z plane that sits at target_pos at height offset_y, turned toward
 * root_pos. Its body is stretched to the distance minus 0.7. Equal ends hide all children.
 */
using UnityEngine;

public class AttackArrow : MonoBehaviour {
    
    public Vector2 root_pos;
    public Vector2 target_pos;

    public float offset_y = .6f;

    public GameObject bodyObject;

    void Start () {
        update();
    }
	
    public void setRootPos(Vector2 vector) {
        root_pos = vector;
    }

    public void setTargetPos(Vector2 vector) {
        target_pos = vector;
    }

    public void update() {
        foreach(Transform item in this.transform) {
            item.gameObject.SetActive(root_pos != target_pos);
        }

        this.transform.position = new Vector3(target_pos.x, offset_y, target_pos.y);

        float angle = Angle(root_pos - target_pos);
        this.transform.eulerAngles = new Vector3(0, angle, 0);
        bodyObject.transform.localScale = new Vector3(0.3f, Vector2.Distance(root_pos, target_pos) - 0.7f, 1);
    }

    /// <summary>
    /// Returns the bearing in degrees from +y toward +x, in the range 0 to 360. For example, (-1,0)
    /// gives Atan2 -90, which becomes 360-90 = 270.
    /// </summary>
    public static float Angle(Vector2 p_vector2) {
        if (p_vector2.x < 0) {
            return 360 - (Mathf.Atan2(p_vector2.x, p_vector2.y) * Mathf.Rad2Deg * -1);
        } else {
            return Mathf.Atan2(p_vector2.x, p_vector2.y) * Mathf.Rad2Deg;
        }
    }

}
