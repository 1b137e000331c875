/*
 * Spins the object about its Y axis at speed degrees per second. It can start from a random
 * heading, and the X and Z angles are kept as they are.
 */
using UnityEngine;

public class AutoRotate : MonoBehaviour
{
    public bool startWithRandomRotation = true;
    public float speed = 5;

    void Start()
	{
        if (startWithRandomRotation)
        {
            transform.eulerAngles = new Vector3(transform.eulerAngles.x, Random.Range(0, 360), transform.eulerAngles.z);
        }
    }

    void Update()
    {
        transform.eulerAngles = new Vector3(transform.eulerAngles.x, transform.eulerAngles.y + speed * Time.deltaTime, transform.eulerAngles.z);
    }
}
