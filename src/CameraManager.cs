/*
 * Each frame moves the camera a fraction of the way toward the character plus an offset on each
 * axis, so it follows with a lag.
 */
using UnityEngine;

public class CameraManager : MonoBehaviour
{
    public GameObject mainCharacter;

    public bool follow = false;
    public float lagY, lagX, offsetX, offsetY;

    void Start()
    {
    }

    void Update()
    {
        if (mainCharacter == null)
            return;
		// Example: 10 units behind on x with lagX 5 moves the camera 2 units at timeScale 1. At
		// timeScale 0 the camera stays put.
		transform.position = new Vector3(transform.position.x +  ((mainCharacter.transform.position.x + offsetX) - transform.position.x) / lagX * Time.timeScale,
			transform.position.y + ((mainCharacter.transform.position.y + offsetY) - transform.position.y) / lagY * Time.timeScale, transform.position.z);
    }
}
