using UnityEngine;

/// <summary>
/// Sits on the hammer and on the climber's body. trigger is a slightly larger trigger collider that
/// tells whether the solid collider is clear of everything.
/// </summary>
public class Hammer : MonoBehaviour {
	public CircleCollider2D trigger;

	public delegate void HitGroundHandler(Collision2D collision);
	public event HitGroundHandler HitGround;

	void OnCollisionEnter2D(Collision2D collision) {
		HitGround(collision);
	}
}
