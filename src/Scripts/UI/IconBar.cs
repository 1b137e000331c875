using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Bar of count alternating upper and lower icons, of which the first amount are shown active.
/// </summary>
public class IconBar : MonoBehaviour
{
    public int count = 20;

    public int amount; //Current value

    private GridLayoutGroup layout;

    private List<ToggleIcon> icons = new List<ToggleIcon>();

    //Toggle icons for the first and second half of the bar
    public GameObject upperIcon, lowerIcon;

    //Reference for sizeDelta
    public Transform parentTransform;

    void Awake()
    {
        layout = GetComponentInChildren<GridLayoutGroup>();
        setMaxAmount(count);
    }

    public void setMaxAmount(int value)
    {
        count = value;

        if (layout == null)
        {
            layout = GetComponentInChildren<GridLayoutGroup>();
        }

        //Make the iconbar parent scale with the original uppericon size
        RectTransform rectTransform = parentTransform.GetComponent<RectTransform>();

        //Destroy all old children
        foreach (Transform child in parentTransform)
        {
            // Inactive children are kept through a rebuild.
            if (child.gameObject.activeSelf)
            {
                Destroy(child.gameObject);
            }
        }

        //Remove old icons
        icons.Clear();

        // count / 2 is integer division, so an upper and lower icon share one column. Example:
        // width 200 and count 20 give 200 / 10 * 0.95 = 19. A count of 0 or 1 divides by zero.
        float width = rectTransform.sizeDelta.x / (count / 2) * 0.95f;

        //Update the grid cell size
        layout.cellSize = new Vector2(width, layout.cellSize.y);

        for (int i = 0; i < count; i++)
        {
            GameObject obj;

            // Even indices get the upper icon and odd indices the lower one.
            if (i % 2 == 0)
            {
                obj = Instantiate(upperIcon, parentTransform); //We can use the default upperIcon
            }
            else
            {
                //For the lower icon we need to shift the images over a bit
                obj = Instantiate(lowerIcon, parentTransform);

                Image[] images = obj.GetComponentsInChildren<Image>();
                foreach (Image image in images)
                {
                    //Get the image rectangle transform
                    RectTransform rect = image.GetComponent<RectTransform>();

                    //Get current size
                    float w = rect.offsetMax.x - rect.offsetMin.x;
                    float h = rect.offsetMax.y;

                    //Set offsets
                    rect.offsetMin = new Vector2(width / 2, 0);
                    // Moves each image right by half a cell, keeping its width w and top h.
                    rect.offsetMax = new Vector2(width / 2 + w, h);
                }
            }

            // A clone copies the template's active state, so it is activated here.
            obj.SetActive(true);
            icons.Add(obj.GetComponent<ToggleIcon>());
        }

        // Reapplies the current amount to the newly built icons.
        setAmount(amount);
    }

    public void setAmount(int value)
    {
        amount = value;

        int i = 1;
        foreach (ToggleIcon icon in icons)
        {
            // Counting starts at 1, so value 3 activates the first three icons and 0 or less
            // activates none.
            icon.SetActive(i <= value);
            ++i;
        }
    }
}
