/*
 * Draws the level map's connecting lines and places the shared selection marker. DoUpdate first
 * refreshes every child LevelButton so that their unlocked and enabled flags match the loaded
 * progress. It then draws a line from each unlocked prerequisite to its dependent button, and a
 * line from each enabled, unlocked required button to the map buttons that lead to other worlds.
 * Every new line copies its material, widths and texture mode from this object's own LineRenderer.
 * select moves the shared marker onto a button, or hides it when given null.
 */
using UnityEngine;

public class ButtonConnector : MonoBehaviour
{
    public GameObject selector;
    public LineRenderer lineRenderer;


    /// <summary>
    /// Replaces any LineRenderer assigned in the Inspector with the one on this object, which then
    /// serves as the style template for every line drawn later.
    /// </summary>
    private void Awake()
    {
        //Set variables
        lineRenderer = GetComponent<LineRenderer>();
    }

    public void DoUpdate()
    {
        //Update all level buttons
        foreach(LevelButton btn in GetComponentsInChildren<LevelButton>())
        {
            // This pass must run before the loops below, because they read the unlocked and
            // enabled values that it sets.
            btn.DoUpdate();
        }

        //Add custom lines
        foreach (LevelButton subBtn in GetComponentsInChildren<LevelButton>())
        {
            if(subBtn.requireButton != null && subBtn.drawLines && subBtn.requireButton.unlocked)
            {
                // The line goes on the dependent button itself, so each button can carry at most
                // one prerequisite line.
                LineRenderer tmpLine = subBtn.gameObject.AddComponent<LineRenderer>();

                //Same renderer settings
                tmpLine.material = lineRenderer.material;
                tmpLine.startWidth = lineRenderer.startWidth;
                tmpLine.endWidth = lineRenderer.endWidth;
                tmpLine.textureMode = lineRenderer.textureMode;

                //Custom spawns
                tmpLine.positionCount = 2;
                // Both ends get the same (0, -0.4, 0.8) offset from the button positions.
                tmpLine.SetPosition(0, subBtn.requireButton.transform.position + new Vector3(0, -0.4f, 0.8f));
                tmpLine.SetPosition(1, subBtn.transform.position + new Vector3(0, -0.4f, 0.8f));
            }
        }

        // Buttons that LevelButton.DoUpdate disabled are still returned here, because Destroy
        // takes effect only after the frame, so the enabled check below is what skips them.
        foreach (MapButton nextMapBtn in GetComponentsInChildren<MapButton>())
        {
            if(nextMapBtn.requiredForNextWorld != null && nextMapBtn.requiredForNextWorld.Length > 0)
            {
                foreach(LevelButton reqBtn in nextMapBtn.requiredForNextWorld)
                {
                    if(reqBtn != null && reqBtn.enabled && reqBtn.unlocked)
                    {
                        // A map button can need several required buttons, and a GameObject holds
                        // only one renderer, so each line gets its own child object.
                        GameObject tmpObj = new GameObject();
                        tmpObj.transform.parent = nextMapBtn.transform;

                        //Setup line renderer
                        LineRenderer tmpLine = tmpObj.AddComponent<LineRenderer>();

                        //Same renderer settings
                        tmpLine.material = lineRenderer.material;
                        tmpLine.startWidth = lineRenderer.startWidth;
                        tmpLine.endWidth = lineRenderer.endWidth;
                        tmpLine.textureMode = lineRenderer.textureMode;

                        //Custom spawns
                        tmpLine.positionCount = 2;

                        // A direction of 1 draws from the level button to the map button, and any
                        // other value reverses the order of the two points.
                        if(nextMapBtn.direction == 1)
                        {
                            tmpLine.SetPosition(0, reqBtn.transform.position + new Vector3(0, -0.4f, 0.8f));
                            tmpLine.SetPosition(1, nextMapBtn.transform.position + new Vector3(0, -0.2f, 0));
                        }
                        else
                        {
                            tmpLine.SetPosition(0, nextMapBtn.transform.position + new Vector3(0, -0.2f, 0));
                            tmpLine.SetPosition(1, reqBtn.transform.position + new Vector3(0, -0.4f, 0.8f));
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Hiding the marker only turns off its MeshRenderer; its parent and position stay as they
    /// were.
    /// </summary>
    public void select(Transform transform)
    {
        if (transform == null)
        {
            selector.GetComponent<MeshRenderer>().enabled = false;
            return;
        }

        selector.GetComponent<MeshRenderer>().enabled = true;
        // The marker is parented to the chosen button, so its fixed local offset and 0.9 scale are
        // relative to that button.
        selector.transform.parent = transform;
        selector.transform.localPosition = new Vector3(-1.5f, 0, -3.3f);
        selector.transform.localScale = new Vector3(0.9f, 0.9f, 0.9f);
    }
}
