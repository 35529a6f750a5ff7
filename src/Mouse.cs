/*
 * Drives one mouse character on a 2D physics board. It keeps a constant speed of speed times
 * speedScale, bounces off contacts at a slightly randomized angle, and picks a random heading
 * whenever it stops moving. Clicks are routed by charType into a turn, a jump or a one-time pellet
 * effect. The turn and jump coroutines stop the mouse and set isRotating, which pauses stall
 * detection and blocks new jumps until they finish. FixedUpdate ends jumps and shrinking once the
 * mouse is clear of obstacles, and steers it toward a toy on the shared Game object.
 */
using UnityEngine;
using System.Collections;
using System;

public class Mouse : MonoBehaviour
{

	private Vector3 prevPos;
	public float radius;

	public delegate void Click ();

	public event Click onClick;
	private Vector3 originalChildScale;
	private Vector3 originalScale;
	public float speed = 5;
	private bool isJumping = false;
	private bool isSmall = false;
	private float jumpTime = 0;
	Vector2 lastPos;
	private Vector2 velocity;
	Animator animator;
	// 1: Regular mouse
	// 2: Jumper mouse
	// 3: Pellet
	// 4: Cat Toy Mouse
	public int charType = 1;
	TimeInterval interval = new TimeInterval (-1000, 0, 0);
	float nextDelay = 0.3f;
	bool isRotating = false;
	bool disabled = false;
	public float speedScale = 1;
	
	public Action<Vector2,float> eatObstacles;
	float smallEndTime;
	float smallRatio = 0.5f;
	
	public Game game;

	public System.Random random;

	// Use this for initialization
	void Start ()
	{
		originalChildScale = transform.GetChild(0).localScale;
		originalScale = transform.localScale;
		SetVelocity (AngleToVector (RandomAngle ()));
		// Uses the collider radius times the x scale at start only, so later scale changes from
		// MakeSmall or jumping leave radius unchanged.
		radius = (GetComponent<Collider2D> () as CircleCollider2D).radius * transform.localScale.x;
		lastPos = transform.localPosition;
		animator = transform.GetChild(0).GetComponent<Animator> ();
	}

	void SetVelocity (Vector2 vel)
	{
		// Only the direction of vel is used. Passing Vector2.zero stops the mouse, and the
		// velocity field mirrors the body so collisions know whether it is stopped.
		vel = vel.normalized * speed * speedScale;
		GetComponent<Rigidbody2D> ().velocity = vel;
		velocity = vel;
	}

	float randomFloat ()
	{
		// With Settings.SEED the seeded random is used instead, so it must be assigned before the
		// first call.
		if (Settings.SEED) {
			return (float)random.NextDouble ();
		} else {
			return UnityEngine.Random.value;
		}
	}

	public void Clicked ()
	{
		if (onClick != null)
			onClick ();
		if (charType == 1 || charType == 4) {
			if (charType != 4)
				Sounds.PlaySound ("mouse sounds/mouse_squeak");
			// The new heading is 45 to 135 degrees to the left of the current facing. For example,
			// facing 0 degrees with a random value of 0.5 gives 45 + 45 = 90 degrees.
			float a = randomFloat () * Mathf.PI / 2 * 1;
			a += Mathf.Deg2Rad * (transform.localRotation.eulerAngles.z) + Mathf.PI / 4;
			// Cancels an unfinished turn, so a repeated click restarts the turn from its own
			// timing.
			StopAllCoroutines();
			StartCoroutine (RotateCoroutine (a));
		} else if (charType == 2) {
			
			Jump ();
			
		} else if (charType == 3) {
			Sounds.PlaySound ("mouse sounds/blood_splat");
			// eatObstacles must be assigned before a pellet is clicked.
			eatObstacles (transform.localPosition, 1.0f);
			transform.GetChild(0).gameObject.GetComponent<Renderer>().material.color = new Color(0.6f, 0.8f, 0.21176470588235294f);
			// Switching to type 1 makes the pellet effect happen once; later clicks turn the mouse
			// like a regular one.
			charType = 1;
			GameObject ptcl = ResourceLoader.Instantiate ("Particles/pelesis particle", transform.position, Quaternion.identity);
			ptcl.transform.parent = transform;
		}
	}

	void FixedUpdate ()
	{
		if (disabled)
			return;
		Vector2 v = GetComponent<Rigidbody2D> ().velocity;
		// Renormalizing every physics step restores full speed after friction or contacts. The
		// threshold leaves a deliberately stopped mouse stopped.
		if (v.magnitude > 0.00001f) {
			
			SetVelocity (v.normalized);
		}
		
		
		
		
		
		// An unchanged position since the last step means the mouse is stuck, so it gets a random
		// heading. lastPos is frozen while turning, so turns never trigger this.
		if (!isRotating && Vector2.Distance (lastPos, transform.localPosition) < 0.000001) {
			SetVelocity (AngleToVector (RandomAngle ()));
		}
		
		
		if (isJumping) {
			// A jump lasts at least 0.9 seconds, and landing waits until the mouse is clear of
			// obstacles, keeping it on the flying layer until then.
			if (Time.time - jumpTime > 0.9f) {
				if (!OverlapsWithObstacles ()) {
					isJumping = false;
					gameObject.layer = Layer.MOBS;
					RecalculateScale ();
					animator.Play("Walk");
				}
			}
		}
		if (isSmall) {
			if (Time.time > smallEndTime) {
				// Regrowing waits until the mouse is clear of both obstacles and walls, so the
				// larger collider does not start inside one.
				if (!OverlapsWithObstaclesAndWalls ()) {
					isSmall = false;
					RecalculateScale ();

				}
			}
		}
		Vector2 pos = transform.localPosition;
		if (!isRotating)
			
			lastPos = pos;
		if (game.mouseToy && charType != 4) {
			
			// Both toy branches share interval, re-aiming every 0.3 to 0.4 seconds; the cat toy
			// mouse chases only the cat toy.
			if (interval.ExecuteIfPassed (nextDelay)) {
				nextDelay = 0.3f + randomFloat () * 0.1f;
				SetVelocity ((game.mouseToy.transform.localPosition - transform.localPosition).normalized);
			}
		}
		if (game.catToy && charType == 4) {
			if (interval.ExecuteIfPassed (nextDelay)) {
				nextDelay = 0.3f + randomFloat () * 0.1f;
				SetVelocity ((game.catToy.transform.localPosition - transform.localPosition).normalized);
			}
		}
	}

	void Update ()
	{
		if (disabled)
			return;
		Vector2 v = GetComponent<Rigidbody2D> ().velocity;
		if (v.magnitude > 0.00001f) {
			// Eases the facing toward the movement direction instead of snapping to it.
			transform.localRotation = Quaternion.Slerp(transform.localRotation, Quaternion.AngleAxis(Mathf.Rad2Deg * Mathf.Atan2 (v.y, v.x), Vector3.forward), 10 * Time.deltaTime);
		    
		}
		
	}

	void OnCollisionEnter2D (Collision2D col)
	{
		// A mouse stopped for a turn or jump stays stopped.
		if (velocity.magnitude < 0.00001f) return;
		Vector3 normal = col.contacts [0].normal;
		Vector3 vel = velocity.normalized;
		
		Vector3 rv = Vector3.Reflect (vel, normal).normalized;
		
		float angle = Mathf.Atan2 (rv.y, rv.x);
		// Adds up to plus or minus 9 degrees. A random value of 0.75 adds 0.25 * PI/10, or 4.5
		// degrees.
		angle += (randomFloat () - 0.5f) * Mathf.PI / 10;
		rv = Geometry.AngleToVector (angle);
		
		SetVelocity (new Vector2 (rv.x, rv.y));
	}

	public bool IntersectsWithPoint (Vector2 point, float error = 1.0f)
	{
		
		return Vector2.Distance (transform.position, point) < radius * error;
	}

	public bool OverlapsWithObstacles ()
	{
		Vector3 offset = new Vector3 (radius, 0, 0);
		Debug.DrawLine (transform.position + offset, transform.position - offset, new Color (1, 0, 0), 5);
		
		float dist = game.DistanceFromObstacles (transform.localPosition);
		
		// The 1.1 factor adds a 10 percent margin around the radius.
		return dist <= radius * 1.1f;
		
	}

	public bool OverlapsWithObstaclesAndWalls ()
	{
		float dist = Mathf.Min (game.DistanceFromObstacles (transform.localPosition), game.DistanceFromWalls (transform.localPosition));
		return dist <= radius * 1.1f;
	}

	public void Jump ()
	{
		if (isJumping || isRotating)
			return;
		StartCoroutine (JumpCoroutine ());
	}

	IEnumerator RotateCoroutine (float target)
	{
		isRotating = true;
		
		
		float now = Time.time;
		Vector2 mousePos = game.mousePos;
		
		
		float newTarget = target;
		this.SetVelocity(Vector2.zero);
		// Dragging more than 0.3 units after the click aims the turn along the drag. Holding still
		// waits up to 0.45 seconds, and releasing keeps the random target.
		if (Settings.OTHERS_CONTROL) {
			while (true) {
				float distMouseMoved = (mousePos - game.mousePos).magnitude;
				if (distMouseMoved > 0.3f) {
					newTarget = Geometry.VectorToAngle (game.mousePos - mousePos);
					break;
				} else if (Input.GetMouseButton (0)) {
					if (Time.time - now > 0.45f)
					    break;
				} else {
				    break;
				}
				yield return null;
			}
		}
		// The mouse pauses at least 0.2 seconds after the click, then rotates until 0.45 seconds
		// before moving off.
		while (Time.time - now < 0.2f) {
			yield return null;
		}
		Quaternion final = Geometry.AngleToQuaternion (newTarget);
		
		while (Time.time - now < 0.45f) {
			transform.localRotation = Quaternion.Slerp (transform.localRotation, final, 10 * Time.deltaTime);
			yield return null;
		}
		this.SetVelocity(AngleToVector(newTarget));
			
		// isRotating stays set through one physics step, so the stall check does not compare
		// against the stale lastPos and override the new heading.
		yield return new WaitForFixedUpdate ();
		
		
		isRotating = false;
	}

	IEnumerator JumpCoroutine ()
	{
		isRotating = true;
		
		float now = Time.time;
		
		Vector2 mousePos = game.mousePos;
		
		// Without a drag, the jump keeps the current heading.
		float newTarget = Geometry.VectorToAngle (velocity);
		SetVelocity(Vector2.zero);
		if (Settings.JUMPER_CONTROL) {
			while (true) {
				float distMouseMoved = (mousePos - game.mousePos).magnitude;
				if (distMouseMoved > 0.3f) {
					newTarget = Geometry.VectorToAngle (game.mousePos - mousePos);
					break;
				} else if (Input.GetMouseButton (0)) {
					if (Time.time - now > 0.45f)
					    break;
				} else {
				    break;
				}
				yield return null;
			}
		}
		Sounds.PlaySound("mouse sounds/comedy_twang_or_spring_5");
		SetVelocity(Geometry.AngleToVector(newTarget));
		isJumping = true;
		// Layer.MOBS is restored only on landing in FixedUpdate.
		gameObject.layer = Layer.FLYING;
		RecalculateScale ();
		
		jumpTime = Time.time;
		animator.Play("Jump");
		yield return new WaitForFixedUpdate ();
		
		isRotating = false;
	}

	
	float RandomAngle ()
	{
		return randomFloat () * 2 * Mathf.PI;
	}

	Vector2 AngleToVector (float a)
	{
		return new Vector2 (Mathf.Cos (a), Mathf.Sin (a));
	}
	
	public void Disable() {
		StopAllCoroutines ();
		disabled = true;
	}
	
	public void MakeSmall(float ratio, float endTime) {
		isSmall = true;
		smallRatio = ratio;
		smallEndTime = endTime;
		
		RecalculateScale ();
		
		
	}
	
	void RecalculateScale ()
	{
		if (isSmall) {
			transform.localScale = originalScale *smallRatio;
			
			
		} else {
			transform.localScale = originalScale;
		}
		
		if (isJumping) {
			transform.localScale *= 1.00001f;
			// Only the child sprite grows while jumping, so the collider keeps its size.
			transform.GetChild(0).localScale = originalChildScale *1.2f;
		} else {
			transform.GetChild(0).localScale = originalChildScale;
		}
	}
	
	public void Poof () {
		GameObject poof = ResourceLoader.Instantiate ("Particles/Poof smoke_particle", null, false);
		// The effect is parented to the mouse's parent so it outlives the destroyed mouse.
		poof.transform.parent = gameObject.transform.parent;
		poof.transform.position = transform.position;
		GameObject.Destroy (gameObject);
	}
	
	public void CatEscape () {
		StopAllCoroutines ();
		disabled = true;
		// Removing the Rigidbody stops physics from fighting the tween, which moves the mouse 20
		// units out along its direction from the world origin and then destroys it.
		GameObject.Destroy (GetComponent<Rigidbody2D> ());
		Vector3 to = transform.position.normalized * 20;
		Go.to (gameObject.transform, 0.6f, new GoTweenConfig().position (to, false).setEaseType (GoEaseType.CubicIn)).setOnCompleteHandler ((AbstractGoTween tween) => GameObject.Destroy (gameObject));
	}
}
