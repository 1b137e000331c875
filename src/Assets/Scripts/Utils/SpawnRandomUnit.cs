/*
 * At startup, about one time in seven, places a unit for a random monster card on this spot;
 * otherwise it may remove the spot.
 */
using System.Linq;
using UnityEngine;

public class SpawnRandomUnit : MonoBehaviour
{
    public bool is_base = false;
    // Start is called before the first frame update
    void Start()
    {
        // Integer Random.Range excludes its maximum, so this draws 0 to 6 and passes one time in
        // seven.
        if (Random.Range(0, 7) == 3)
        {
            int random = Random.Range(0, CardManager.current.all_cards.Count);
            Card card = CardManager.current.all_cards.ElementAtOrDefault(random).Value;
            if (card.MonsterImage.rect.width <= 10)
            {
                return;
            }
            if (card.cardType != CardType.MONSTER)
            {
                return;
            }

            GameObject go = Instantiate(MainMenuController.current.playerUnitPrefab, transform);
            go.transform.localPosition = new Vector3(0, 0.5f, 0);
            go.GetComponent<PlayerUnit>().unit_id = CardManager.current.all_cards.ElementAt(random).Key;
        }
        else if(Random.Range(0, 2) == 1 && !is_base)
        {
            // Non-base objects are removed half of the remaining times, about 3 in 7 overall.
            Destroy(this.gameObject);
        }
    }
}
