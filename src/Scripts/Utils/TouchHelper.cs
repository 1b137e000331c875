using UnityEngine;
using UnityEngine.EventSystems;

public static class TouchHelper
{
    //How far a press may move, in pixels, and still be a click
    private const float maxClickMovement = 10;

    private static bool pressed;
    private static Vector3 pressPosition;
    private static int checkedFrame = -1;
    private static bool click;

    //A click or tap released this frame, without a drag since its press
    public static bool isNormalClick
    {
        get
        {
            if (checkedFrame != Time.frameCount)
            {
                checkedFrame = Time.frameCount;
                click = checkClick();
            }
            return click;
        }
    }

    //The pointer is over the UI
    public static bool isOverMenuItem
    {
        get
        {
            return EventSystem.current != null && EventSystem.current.IsPointerOverGameObject();
        }
    }

    private static bool checkClick()
    {
        bool down, up, held;
        Vector3 position;
        if (Input.touchCount > 0)
        {
            Touch touch = Input.GetTouch(0);
            down = touch.phase == TouchPhase.Began;
            up = touch.phase == TouchPhase.Ended;
            held = !up;
            position = touch.position;
        }
        else
        {
            down = Input.GetMouseButtonDown(0);
            up = Input.GetMouseButtonUp(0);
            held = Input.GetMouseButton(0);
            position = Input.mousePosition;
        }

        if (down)
        {
            pressed = true;
            pressPosition = position;
        }
        if (up)
        {
            bool result = pressed && Vector3.Distance(position, pressPosition) <= maxClickMovement;
            pressed = false;
            return result;
        }
        if (!held)
        {
            //Released while nobody asked
            pressed = false;
        }
        return false;
    }
}
