/*
 * Eagle plays its attack animation when a collider on the Character layer enters its trigger, then
 * turns off its circle colliders for two seconds so one pass cannot attack repeatedly. Attack
 * raises the static Hit event with the eagle's object, Fly glides it 7 units left over 2.3 seconds
 * and destroys it, and Kill stops its tweens before the kill animation.
 */
using UnityEngine;

public class Eagle : MonoBehaviour {
    public delegate void HitHandler(GameObject go);
    public static event HitHandler Hit;
    void OnTriggerEnter2D(Collider2D collider)
    {
        if (collider.gameObject.layer == LayerMask.NameToLayer("Character"))
        {
            GetComponent<Animator>().SetTrigger("attack");
            EnableColliders(false);
            // The delayed call is tied to this object so that the LeanTween.cancel in Kill also
            // cancels it.
            LeanTween.delayedCall(this.gameObject, 2, () => EnableColliders(true));
        }
    }
	public void Kill()
    {
        // Disabled first so a dying eagle cannot trigger another attack; a pending re-enable from
        // an attack is cancelled too.
        LeanTween.cancel(gameObject);
        EnableColliders(false);
        GetComponent<Animator>().SetTrigger("kill");
    }
    public void Fly()
    {
        LeanTween.moveX(this.gameObject, (transform.position.x - 7f), 2.3f).setEaseInQuad().setOnComplete(()=>Destroy(this.gameObject));
    }
    public void Attack()
    {
        Hit(this.gameObject);
    }
    void EnableColliders(bool enable)
    {
        var col = GetComponents<CircleCollider2D>();
        for (int i = 0; i < col.Length; i++)
        {
            col[i].enabled = enable;
        }
    }
}
