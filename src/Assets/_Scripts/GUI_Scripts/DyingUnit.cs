/*
 * Sets up a unit display object. It shows the monster sprite for a card id and tints the TeamColor
 * material with a team colour.
 */
using UnityEngine;

public class DyingUnit : MonoBehaviour
{
    public float waitBeforePlay = 1;

	public void setUnit(int id)
	{
        transform.Find("Monster").GetComponent<SpriteRenderer>().sprite = CardManager.current.all_cards[id].MonsterImage;
    }

    public void setColor(Color color)    
    {
        // _Color gets the team colour at alpha 0.1, while _Color1 gets the colour with its own
        // alpha.
        Color c = color;
        c.a = 0.1f;
        transform.Find("TeamColor").GetComponent<MeshRenderer>().material.SetColor("_Color", c);
        transform.Find("TeamColor").GetComponent<MeshRenderer>().material.SetColor("_Color1", color);
    }

    public void DestroyMe()
    {
        Destroy(this.gameObject);
    }
}
