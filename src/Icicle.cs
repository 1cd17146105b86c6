using UnityEngine;

public class Icicle : MonoBehaviour
{
    public delegate void HitHandler(Collider2D collider, GameObject icicle);
    public static event HitHandler Hit;

    /// <summary>
    /// Raised for whatever the falling icicle touches; LevelManager tells hammer, climber and ground
    /// apart.
    /// </summary>
    void OnTriggerEnter2D(Collider2D collider)
    {
        Hit(collider, gameObject);
    }
}
