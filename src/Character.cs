/*
 * Drives a 2D character that moves by swinging a hammer tied to its body with a DistanceJoint2D,
 * as a state machine over State. StartCharge and then repeated Charge calls move it from Idle into
 * Charge, and Hit releases the swing. Update then spins whichever end is free around the other.
 * The Hammer's HitGround event either anchors the hammer and launches the body into Fly, or resets
 * on Stone or Volcano. BodyHitsGround lands the body and tilts it to the surface; ToDefState is
 * the shared reset, and the last landed pose is what Revive restores.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Character : MonoBehaviour {

	/// <summary>
	/// Tangential speed written to the moving end's velocity every frame in Hit and Fly, so the
	/// orbit speed stays constant.
	/// </summary>
	private float hammerSpeed = 15;

	private System.DateTime hammerStartTime; 

	/// <summary>
	/// Added to the joint distance on each Charge call; its sign flips at the limits, and
	/// ToDefState does not reset that sign.
	/// </summary>
	private float jointGrowSpeed = 0.04f;
	private float jointMinLength = 0.6f;
	private float jointMaxLength = 3.65f;

	public System.DateTime deathTime;

	public State state;
	public GameObject body;
	public GameObject hammer;
	public GameObject currentSurface;
	public CharacterModel model;
	public GameObject armLeft;
	public GameObject armRight;
	public GameObject handle;
	public Trace trace;
	public AudioSource aShake;

	/// <summary>
	/// Rest position of the hammer in body space, used by StartCharge, ToDefState and landing.
	/// </summary>
	Vector3 hammerLocalPos = new Vector3 (-0.1f, 0.4f, 0);
	DistanceJoint2D joint;

	/// <summary>
	/// Pose written while the landing tween runs; Revive moves the body back here.
	/// </summary>
	Vector3 lastPosition;
	Quaternion lastRotation;

	/// <summary>
	/// Refreshed on every hammer or body collision; OneSecondRoutine measures idleness from it.
	/// </summary>
	System.DateTime lastActivityTime;

	public delegate void ParticlesHandler(TerrainType type);
	public event ParticlesHandler CastParticles;

	// Use this for initialization
	void Start () {

		armLeft = model.armLeft;
		armRight = model.armRight;
		handle = model.handle;

		model.axe.transform.parent = hammer.transform;
		model.axe.transform.localPosition = Vector3.zero;
		model.axe.transform.rotation = Quaternion.identity;

		lastActivityTime = System.DateTime.Now;

		hammer.GetComponent<Hammer> ().HitGround += HammerHitsGround;
		// Must be fetched before ToDefState, which writes joint.distance.
		joint = body.GetComponent<DistanceJoint2D>();

		ToDefState ();
		StartCoroutine ("OneSecondRoutine");
	}
	
	// Update is called once per frame
	void Update () {

		if (state == State.Dead) {
			return;
		}

		if (state == State.Hit || state == State.Fly) {
			
			// In Hit the hammer orbits the body; in Fly the body orbits the anchored hammer.
			GameObject objectToHit = state == State.Hit ? hammer : body;
			GameObject objectToStay = state == State.Hit ? body : hammer;

			Vector2 relativeHammerPos = objectToStay.GetComponent<Rigidbody2D> ().position - objectToHit.GetComponent<Rigidbody2D> ().position;
			// Rotates the vector toward the fixed end by 90 degrees, giving the tangent; the joint
			// keeps the radius. If the fixed end is at (1,0) relative to the mover, the direction
			// is (0,1).
			Vector2 direction = new Vector2 (-relativeHammerPos.y, relativeHammerPos.x).normalized;
			objectToHit.GetComponent<Rigidbody2D> ().velocity = direction * hammerSpeed;

			// The collider was disabled while charging and only comes back once the trigger
			// overlaps nothing.
			if (!objectToHit.GetComponent<Hammer> ().trigger.IsTouchingLayers () && state != State.CaveTransition) {
				objectToHit.GetComponent<CircleCollider2D> ().enabled = true;
			}

		} else {
			trace.draw = false;
		}
			
		if(state != State.Idle && state != State.Won) {
			Vector3 relativePos = ((hammer.transform.position) - (armLeft.transform.position + armRight.transform.position) / 2).normalized;
			// If the hammer is straight above the arms, atan2 gives 90 and both arms get z = 180.
			armRight.transform.eulerAngles = new Vector3 (0, 0, Mathf.Atan2 (relativePos.y, relativePos.x) * 180 / 3.1415f + 90);
			armLeft.transform.eulerAngles = new Vector3 (0, 0, Mathf.Atan2 (relativePos.y, relativePos.x) * 180 / 3.1415f + 90);
		}
			
		if (state == State.Hit || state == State.Charge) {
			Vector3 relativePos = (hammer.transform.position - body.transform.position).normalized;
			hammer.transform.eulerAngles = new Vector3 (0, 0, Mathf.Atan2 (relativePos.y, relativePos.x) * 180 / 3.1415f);
		}
			
		if (state == State.Fly) {
			// Each frame the body turns 1/20 of the gap toward its heading plus 90. From z 0 with
			// a target of 40, it moves 2 degrees.
			float angle = Mathf.Atan2 (body.GetComponent<Rigidbody2D> ().velocity.y, body.GetComponent<Rigidbody2D> ().velocity.x) * 180 / 3.1415f + 90;
			body.transform.eulerAngles = new Vector3 (0, 0, body.transform.eulerAngles.z + (angle - body.transform.eulerAngles.z) / 20);
		}
	}

	IEnumerator OneSecondRoutine() {
		while (true) {
			yield return new WaitForSeconds (1);
			// After more than 8 seconds without a collision, an idle character shakes. The
			// isPlaying check keeps the sound from restarting, so it repeats whenever the clip
			// ends.
			if ((System.DateTime.Now - lastActivityTime).TotalSeconds > 8) {
				if (state == State.Idle && !aShake.isPlaying) {
					aShake.Play ();
					body.GetComponentInChildren<Animator> ().SetTrigger ("shake");
				}
			}
		}
	}

	/// <summary>
	/// Runs after Update has moved the hammer, so the stretched visuals match its final position.
	/// </summary>
	void LateUpdate() {

		if (state != State.Fly && state != State.Charge && state != State.Hit) {
			return;
		}

		float hammerDistance = Vector2.Distance (hammer.transform.position, handle.transform.position);

		hammer.transform.GetChild (0).localScale = Vector3.one * hammerDistance * 0.5f;
		// At distance 0.6 the hammer child scales to 0.3 and the handle child's y to 1.72. At 3.65
		// these become 1.825 and 32.83.
		handle.transform.GetChild (0).localScale = new Vector3 (handle.transform.GetChild (0).localScale.x, -4.4f + hammerDistance * 10.2f, handle.transform.GetChild (0).localScale.z);

		handle.transform.LookAt (hammer.transform.position);

		handle.GetComponent<Handle> ().Expand (hammerDistance * 0.7f);

	}

	public void StartCharge() {
		hammer.transform.position = body.transform.TransformPoint (hammerLocalPos);
		if (aShake.isPlaying) {
			aShake.Stop ();
		}
		state = State.Charge;
		// With the collider off, the hammer cannot raise HitGround while it is being positioned.
		hammer.GetComponent<CircleCollider2D> ().enabled = false;
		hammer.GetComponent<Rigidbody2D> ().drag = 0.4f;
		body.GetComponentInChildren<Animator> ().SetTrigger ("default");
		handle.transform.GetChild (0).GetChild (0).GetComponent<MeshRenderer> ().enabled = true;
		hammer.transform.GetChild (0).gameObject.SetActive (true);
		armRight.transform.GetChild (0).localEulerAngles = -Vector3.right * 20;
		armLeft.transform.GetChild (0).localEulerAngles = -Vector3.left * 20;
		trace.GetComponent<MeshRenderer> ().enabled = false;

		float shift = -1.4279966f;

		// Places the hammer jointMinLength from the body, opposite the direction at the body angle
		// (in radians) plus shift.
		Vector2 hammerFlyPosition = body.GetComponent<Rigidbody2D> ().position - new Vector2 (Mathf.Cos (body.transform.eulerAngles.z / 180 * 3.1415f + shift), Mathf.Sin (body.transform.eulerAngles.z / 180 * 3.1415f + shift)) * jointMinLength;
		hammer.GetComponent<Rigidbody2D> ().position = hammerFlyPosition;
	}

	/// <summary>
	/// Steps the joint between its limits. At 3.66 with speed 0.04, the first branch flips the
	/// speed and the second shrinks the distance to 3.62 in the same call. At 0.6 with -0.04, the
	/// call only flips the sign.
	/// </summary>
	public void Charge() {
		
		hammer.GetComponent<CircleCollider2D> ().enabled = false;

		Vector2 hammerDir = new Vector2 (-(hammer.transform.position.y - body.transform.position.y), (hammer.transform.position.x - body.transform.position.x)).normalized;

		if (jointGrowSpeed > 0) {
			if (this.joint.distance < jointMaxLength) {
				this.joint.distance += jointGrowSpeed;
			} else {
				jointGrowSpeed = -jointGrowSpeed;
			}
		}
		if (jointGrowSpeed < 0) {
			if (this.joint.distance > jointMinLength) {
				this.joint.distance += jointGrowSpeed;
			} else {
				jointGrowSpeed = -jointGrowSpeed;
			}
		}

		// The target angle turns further as the joint lengthens.
		float shift = -1.4279966f + this.joint.distance/8;

		// Only x and y of this point are used below, so its z term has no effect.
		Vector3 hammerFlyPosition = body.transform.position - new Vector3(Mathf.Cos (body.transform.eulerAngles.z / 180 * 3.1415f + shift), Mathf.Sin (body.transform.eulerAngles.z / 180 * 3.1415f + shift), hammer.transform.position.z) * joint.distance;
		// Moves the hammer a fifth of the remaining gap per call, smoothing the swing.
		hammer.transform.position += new Vector3(hammerFlyPosition.x - hammer.transform.position.x, hammerFlyPosition.y - hammer.transform.position.y, 0) / 5;
	}

	public void Hit() {
		state = State.Hit;
		hammerStartTime = System.DateTime.Now;
		Debug.Log ("HIT " + System.DateTime.Now.Millisecond);
		trace.enabled = true;
		trace.Start ();
	}

	void HammerHitsGround(Collision2D collision) {
		lastActivityTime = System.DateTime.Now;
		// Uses the parent search so that child colliders of a terrain piece count; anything
		// without TerrainPiece is ignored.
		TerrainPiece terrain = collision.collider.GetComponentInParent<TerrainPiece> ();
		if (state == State.Dead || terrain == null) {
			return;
		}
		if (state == State.Hit) {
			// Soft terrain anchors the hammer as kinematic with zero velocity and frees the body.
			// Stone and Volcano just reset.
			if (terrain.type != TerrainType.Stone && terrain.type != TerrainType.Volcano) {
				body.GetComponentInChildren<Animator> ().SetTrigger ("fly");
				currentSurface = null;
				hammer.GetComponent<Rigidbody2D> ().isKinematic = true;
				hammer.GetComponent<Rigidbody2D> ().velocity = Vector2.zero;
				body.GetComponent<Rigidbody2D> ().isKinematic = false;
				body.GetComponent<CircleCollider2D> ().enabled = false;
				state = State.Fly;
				var deathDelta = System.DateTime.Now - this.hammerStartTime; 
				// Elapsed seconds times 1.2: a 500 ms swing gives 0.6 and two half-turns of 0.21 s
				// each. Swings of 250 ms or less get no flip.
				float animTime = (float)deathDelta.TotalMilliseconds / 1000 * 1.2f;
				if (animTime > 0.3f) {
					LeanTween.rotateLocal (model.gameObject, new Vector3 (0, 0, model.transform.localEulerAngles.z + 180), animTime * 0.35f).setOnComplete (() => { 
						// The second half-turn starts from the angle the first reached, which
						// makes a full turn.
						LeanTween.rotateLocal (model.gameObject, new Vector3 (0, 0, model.transform.localEulerAngles.z + 180), animTime * 0.35f);
					});
				}
			} else {
				ToDefState ();
			}
			trace.draw = false;
		}
	}



	public void BodyHitsGround(Collision2D collision) {
		Debug.Log ("Character.BodyHitsGround " + collision.collider.gameObject);
		lastActivityTime = System.DateTime.Now;
		if (state == State.Dead) {
			return;
		}

		// Contacts with the cave entrance layer are ignored.
		if (collision.collider.gameObject.layer == LayerMask.NameToLayer ("caveEntrance")) {
			Debug.Log ("CharacterCAVE");
			return;
		}

		// Only a landing from Fly or CaveTransition re-poses the body; other states just refresh
		// the activity time.
		if (state == State.Fly || state == State.CaveTransition) {

			body.GetComponentInChildren<Animator> ().SetTrigger ("default");

			trace.enabled = false;

			LeanTween.cancel (model.gameObject);
			model.transform.localRotation = Quaternion.identity;
			body.transform.GetChild (0).localRotation = Quaternion.identity;

			Debug.Log ("BodyHitsGround After the fly" + collision.contacts.Length);
			currentSurface = collision.collider.gameObject;
			// Reset happens before the contact check, so the character is idle even when no
			// contact point exists.
			ToDefState ();
			if (collision.contacts.Length == 0) {
				Debug.Log ("AAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAa No collision points??!! " + collision.collider.gameObject + " == " + collision.otherCollider.gameObject);
				return;
			}
			Vector2 surfaceNormal = collision.contacts [0].normal;
			// For flat ground the normal (0,1) gives -10. CountRotationDiff(90,-10) is 100, so the
			// angle becomes 23.33; the body tweens to 13.33 and then to 23.33.
			float angle = Mathf.Atan2 (surfaceNormal.y, surfaceNormal.x) * 180 / 3.1415f - 90 - 10;
			angle += CountRotationDiff (90, angle) / 3;

			// The collider centre in world space is captured once. Each tween step shifts the body
			// back so it rotates about that point.
			Vector3 rotationCenter = body.transform.TransformPoint(body.GetComponent<CircleCollider2D> ().offset);
			LeanTween.rotateZ (body.gameObject, angle - 10, 0.1f).setEaseOutQuad().setOnUpdate((float val)=>{
				Vector3 posOffset = rotationCenter - body.transform.TransformPoint(body.GetComponent<CircleCollider2D> ().offset);
				body.transform.position = body.transform.position + posOffset;
			}).setOnComplete(()=>{
				// Re-placed after the first tween because the body has rotated.
				hammer.transform.position = body.transform.TransformPoint(hammerLocalPos);
				LeanTween.rotateZ (body.gameObject, angle, 0.1f).setEaseInOutQuad().setOnUpdate((float val)=>{
					Vector3 posOffset = rotationCenter - body.transform.TransformPoint(body.GetComponent<CircleCollider2D> ().offset);
					body.transform.position = body.transform.position + posOffset;
					lastPosition = body.transform.position;
					lastRotation = body.transform.rotation;
				});
			});

			armRight.transform.localEulerAngles = armLeft.transform.localEulerAngles = new Vector3 (90, 0, 0);
		}
	}

	/// <summary>
	/// Both branches compute rotation1 minus rotation2, wrapped into [-180, 180]. For example, (90,
	/// -100) gives 190, which wraps to -170.
	/// </summary>
	public float CountRotationDiff(float rotation1, float rotation2) {
		float diff;
		  if( rotation2 < 0 ) {
				diff = rotation1 + Mathf.Abs (rotation2);
		  } else {
				diff = rotation1 - Mathf.Abs (rotation2);
		  }
		  if (diff > 180)
			   diff = -360 + diff;
		        else if (diff < -180)
			   diff = 360 + diff;
		  return diff;
	}

	/// <summary>
	/// Called from Start, on hard-terrain hits, on landing and from Revive.
	/// </summary>
	public void ToDefState() {
		armRight.transform.GetChild (0).localEulerAngles = Vector3.zero;
		armLeft.transform.GetChild (0).localEulerAngles = Vector3.zero;

		hammer.SetActive (true);

		hammer.GetComponent<Rigidbody2D> ().isKinematic = false;
		// The body is held still as kinematic with frozen rotation while the dynamic hammer hangs
		// on the joint.
		body.GetComponent<Rigidbody2D> ().isKinematic = true;
		body.GetComponent<Rigidbody2D> ().freezeRotation = true;
		body.GetComponent<DistanceJoint2D> ().enabled = true;
		body.GetComponent<Rigidbody2D> ().velocity = Vector2.zero;
		state = State.Idle;
		// jointGrowSpeed keeps its sign, so the next charge may first spend a call flipping it.
		joint.distance = jointMinLength;
		handle.transform.GetChild (0).GetChild (0).GetComponent<MeshRenderer> ().enabled = false;
		hammer.transform.GetChild (0).gameObject.SetActive (false);

		hammer.transform.GetChild (0).gameObject.SetActive(false);
		hammer.GetComponent<Rigidbody2D> ().velocity = Vector2.zero;
		hammer.transform.position = body.transform.TransformPoint(hammerLocalPos);
		handle.SetActive (true);
		trace.draw = false;
	}

	/// <summary>
	/// The body becomes a free dynamic object with gravity and a random spin; the joint, handle and
	/// hammer are switched off.
	/// </summary>
	public void HandleDie() {
		body.GetComponentInChildren<Animator> ().SetTrigger ("fall");
		// The first BoxCollider2D in the children turns solid so the corpse collides; Revive makes
		// it a trigger again.
		GetComponentInChildren<BoxCollider2D> ().enabled = true;
		GetComponentInChildren<BoxCollider2D> ().isTrigger = false;
		deathTime = System.DateTime.Now;
		trace.circle = null;
		hammer.GetComponent<Rigidbody2D> ().isKinematic = false;
		Rigidbody2D bodyRB = body.GetComponent<Rigidbody2D> ();
		bodyRB.isKinematic = false;
		bodyRB.gravityScale = 1;
		state = State.Dead;
		joint.enabled = false;
		handle.SetActive (false);
		hammer.SetActive (false);
		bodyRB.freezeRotation = false;
		bodyRB.AddTorque (Random.Range(-28f, 28f));
		float maxSpeed = 6;
		// Velocity (8,6) has magnitude 10 and is scaled to (4.8,3.6).
		if (bodyRB.velocity.magnitude > maxSpeed) {
			bodyRB.velocity = bodyRB.velocity.normalized * maxSpeed;
		}
	}

	/// <summary>
	/// ToDefState must run after restoring the pose, because it re-places the hammer relative to
	/// the body.
	/// </summary>
	public void Revive() {
		GetComponentInChildren<BoxCollider2D> ().isTrigger = true;
		// An avalanche carries the dead body off on its own layer and with less weight; both go back.
		body.layer = LayerMask.NameToLayer ("Character");
		body.GetComponent<Rigidbody2D> ().gravityScale = 1;
		// Restores the pose saved during the last landing tween.
		body.transform.position = this.lastPosition;
		body.transform.rotation = this.lastRotation;
		ToDefState ();
		body.GetComponentInChildren<Animator> ().SetTrigger ("default");
		// Points the camera's follow target back at the body.
		Camera.main.GetComponent<CameraManager> ().mainCharacter = body;
	}


}
