/*
 * Moves the object's local position towards target_position each physics step and removes itself
 * on arrival. addToObject makes sure only one Transition drives an object.
 */
using UnityEngine;

public class Transition : MonoBehaviour
{ 
    public float transitionSpeed = 5;
    public Type transitionType;
    public Vector3 target_position = Vector3.zero;

    public enum Type {LINEAR, EASE}

	void FixedUpdate ()
    {
        switch(transitionType)
        {
            case Type.LINEAR:
                transform.localPosition = Vector3.MoveTowards(transform.localPosition, target_position, transitionSpeed * Time.deltaTime);
                break;
            case Type.EASE:
                // Lerp covers a fixed fraction of the remaining distance each step, so the motion
                // slows on approach. For example, speed 5 with a 0.02 s step moves 10% of the gap.
                transform.localPosition = Vector3.Lerp(transform.localPosition, target_position, transitionSpeed * Time.deltaTime);
                break;
        }

        if(transform.localPosition == target_position)
        {
            Destroy(this);
        }
    }

    public static void addToObject(GameObject obj, Type type, Vector3 target, float speed)
    {
        Transition[] other_transition = obj.GetComponents<Transition>();
        foreach (Transition other in other_transition)
        {
            Destroy(other);
        }

        Transition t = obj.AddComponent<Transition>();
        t.transitionType = type;
        t.target_position = target;
        t.transitionSpeed = speed;
    }
}
