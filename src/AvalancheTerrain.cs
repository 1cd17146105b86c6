/*
 * Starts its avalanche one time by enabling it and its first child and handing it to physics.
 */
using UnityEngine;

public class AvalancheTerrain : MonoBehaviour
{
    public GameObject avalanche;

    public void RunAvalanche()
    {
        avalanche.SetActive(true);
        avalanche.transform.GetChild(0).gameObject.SetActive(true);
        avalanche.GetComponent<Rigidbody2D>().isKinematic = false;

        // Removing this component keeps RunAvalanche from having any further use on this object.
        Destroy(this);
    }
}
