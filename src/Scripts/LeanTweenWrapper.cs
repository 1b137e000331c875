/*
 * Plays a one-shot LeanTween intro animation every time the object is enabled.
 */
using UnityEngine;

public class LeanTweenWrapper : MonoBehaviour
{
    public Type animationType;
    public float time = 1;
    public Vector2 move_offset;

    void OnEnable()
    {
        InvokeAnimation();
    }

    public void InvokeAnimation()
    {
        switch (animationType)
        {
            case Type.SCALE:
                {
                    // The current scale is the animation's target, so it is saved before the
                    // object shrinks to zero and then grows back over the given time.
                    Vector3 backupScale = gameObject.transform.localScale;
                    gameObject.transform.localScale = Vector3.zero;
                    LeanTween.scale(gameObject, backupScale, time);
                    break;
                }
            case Type.MOVE:
                {
                    // The offset applies only to x and y; for example, a position of (0, 0, 5)
                    // with an offset of (0, -100) starts at (0, -100, 5) and moves back.
                    Vector3 backupPos = transform.position;
                    Vector2 forwardPos = new Vector2(backupPos.x, backupPos.y) + move_offset;
                    transform.position = new Vector3(forwardPos.x, forwardPos.y, backupPos.z);
                    LeanTween.move(gameObject, backupPos, time);
                    break;
                }
        }
    }

    public enum Type
    {
        SCALE,
        MOVE
    }
}
