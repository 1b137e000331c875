/*
 * Removes its whole GameObject time_to_destroy seconds after Start, using a coroutine that waits
 * and then destroys it.
 */
using System.Collections;
using UnityEngine;

public class DestroyAfter : MonoBehaviour
{
    public float time_to_destroy = 1;

    // Use this for initialization
    void Start()
    {
        StartCoroutine("destroy_after");
    }

    public IEnumerator destroy_after()
    {
        yield return new WaitForSeconds(time_to_destroy);
        Destroy(this.gameObject);
    }
}
