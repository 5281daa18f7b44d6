/*
 * Flies the plane in a circle: this object spins about its Y axis while the plane child sits at an
 * offset of radius along local X. Each FixedUpdate, a pitch angle in degrees sets how fast the
 * plane drops or rises and how much of the orbit speed it keeps. A held mouse button or a forced
 * descent pushes the pitch down; otherwise it drifts back toward a climb. Update only records
 * input as a flag that FixedUpdate reads. Public methods set speed, radius, ceiling and plane
 * model, and start transition animations; a collision ends the game.
 */
using System.Collections;
using System;
using UnityEngine;
using BRARIVEL;

public class PlaneController : MonoBehaviour
{
	[Serializable]
	public class MotionParameters
	{
		public AnimationCurve accelerationCurve;

		[Header("Movement")]
		public float angularSpeed = 60.0f;

		/// <summary>
		/// Fraction of the orbit circumference the plane covers vertically per second at full
		/// vertical multiplier.
		/// </summary>
		public float horizontalToVerticalMultiplier = 0.30f;
		public float maxInclination = 60f;
		public float verticalRotationEqualizerSpeed = 30f; // speed of the rotation towards 0 degrees on x axis, initiated when player lets his finger go
		public float verticalRotationSpeed = 30f; // vertical rotation curve speed
		public float verticalRotationSpeedForced = 15f;                                                                                         // vertical rotation curve speed

		[Header("Acceleration")]
		[Range(0.1f, 2f)]
		public float zeroToFullSpeedDuration = 1; // Duration of transition from zero-to-full circle speed

		[Header("Agility")]
		public float planeAgilityMultiplierMin = 1f;

		public float planeAgilityMultiplierMax = 3f;
		/// <summary>
		/// Y coordinate of the ceiling. FixedUpdate divides the plane's distance below it by the
		/// ceiling-to-ground span to scale how steeply it may climb.
		/// </summary>
		[HideInInspector]
		public float maxAltitude = 1; // set depending on current level's ground level :)

		[Header("Misc")]
		public float verticalRotationEqualizerFlatenThreshold = 0.7f; // depends on curve downwards on verticalRotationCurve
	}

	[Header("References")]
	public BRARIVEL.Plane plane;

	public Transform groundLevel;

	[Header("Ustawienia Ruchu")]
	public MotionParameters motion;

	/// <summary>
	/// Set while the mouse button is held and controls are enabled, so each FixedUpdate tilts the
	/// nose further down.
	/// </summary>
	bool movingDown;
	/// <summary>
	/// Lets other code tilt the nose down at a fixed rate without input; like movingDown, it also
	/// stops the drift back toward climbing.
	/// </summary>
	bool forcedMovement;
	bool controllsEnabled = true;

	// current state
	float currentAngle;

	/// <summary>
	/// SetRadius keeps this equal to the plane's local X offset, because the vertical speed comes
	/// from this orbit's circumference.
	/// </summary>
	float currentRadius = 50;

	public void EnableForceMoveDown ()
	{
		forcedMovement = true;
	}

	public void DisableForceMoveDown ()
	{
		forcedMovement = false;
	}

	public void DisableControlls ()
	{
		controllsEnabled = false;
	}

	public void EnableControlls ()
	{
		controllsEnabled = true;
	}

	/// <summary>
	/// Ignored while controls are disabled, but CancelMoveDown is not, so releasing the button
	/// always ends the descent.
	/// </summary>
	void MoveDown ()
	{
		if (!controllsEnabled)
			return;
		movingDown = true;
	}

	void CancelMoveDown ()
	{
		movingDown = false;
	}

	public void Reset ()
	{
		transform.rotation = Quaternion.identity;
		plane.Reset ();

		movingDown = false;
		// don't reset transform.position !!!
		currentAngle = 0;
	}

	public void SetHeight (float height)
	{
		var worldPos = plane.transform.position;
		worldPos.y = height;
		plane.transform.position = worldPos;
	}

	public void SetMaxAltitude (float altitude)
	{
		motion.maxAltitude = altitude;
	}

	Coroutine accelerationRoutine;

	/// <summary>
	/// Eases angularSpeed from its value at start to targetSpeed over zeroToFullSpeedDuration
	/// seconds of TimeManager time, shaped by accelerationCurve evaluated on 0..1. Because it
	/// starts from the current value, a restarted run continues from where the previous one was
	/// stopped.
	/// </summary>
	IEnumerator Accelerate (float targetSpeed)
	{
		var time = 0.0f;
		var startSpeed = motion.angularSpeed;
		while (time < motion.zeroToFullSpeedDuration) {
			// MoveTowards lands exactly on the duration, so the last step evaluates the curve at 1
			// and the loop then exits.
			time = Mathf.MoveTowards (time, motion.zeroToFullSpeedDuration, TimeManager.deltaTime);

			motion.angularSpeed = Mathf.Lerp (startSpeed, targetSpeed, motion.accelerationCurve.Evaluate (time / motion.zeroToFullSpeedDuration));

			yield return null;
		}
	}

	/// <summary>
	/// Any running acceleration is stopped first, so two coroutines never write angularSpeed at
	/// once.
	/// </summary>
	public void SetAngularSpeed (float speed, bool immediate = false)
	{
		if (immediate) {
			motion.angularSpeed = speed;

			if (accelerationRoutine != null)
				StopCoroutine (accelerationRoutine);
		} else {
			if (accelerationRoutine != null)
				StopCoroutine (accelerationRoutine);

			accelerationRoutine = StartCoroutine (Accelerate (speed));
		}
	}

	public void SetRadius (float radius)
	{
		plane.transform.localPosition = Vector3.right * radius;
		currentRadius = radius;
	}

	/// <summary>
	/// Pitch 0 keeps the full orbit speed and ±90 would stop it; at the default 60-degree limit the
	/// orbit slows to a third.
	/// </summary>
	float horizontalMultiplier {
		get {
			return 1f - Mathf.Abs (currentAngle / 90f);
		}
	}

	/// <summary>
	/// Signed: a positive pitch (nose down) lowers the plane and a negative one raises it.
	/// </summary>
	float verticalMultiplier {
		get {
			return currentAngle / 90f;
		}
	}

	/// <summary>
	/// Maps fuelUpgradeLevel 0..5 onto the agility range; with defaults, level 5 gives 3, and Lerp
	/// clamps anything above that.
	/// </summary>
	float GetPlaneAgilityMultiplier ()
	{
		if (plane != null)
			return Mathf.Lerp (motion.planeAgilityMultiplierMin, motion.planeAgilityMultiplierMax, plane.fuelUpgradeLevel / 5.0f);
		return 1.0f;
	}

	void FixedUpdate ()
	{
		if (movingDown) {
			currentAngle += motion.verticalRotationSpeed * TimeManager.deltaTime * GetPlaneAgilityMultiplier ();
		}

		if (forcedMovement)
			currentAngle += motion.verticalRotationSpeedForced * TimeManager.deltaTime;

		float currentAltitude = motion.maxAltitude - plane.transform.position.y;

		// Fraction of the ceiling-to-ground span the plane sits below the ceiling. With ceiling 10
		// and ground 0, y 9 gives 0.1, so the climb target is -6 degrees at a 60 limit and the
		// plane levels off near the top; above 0.7 the full climb is allowed.
		float multiplier = currentAltitude / (motion.maxAltitude - groundLevel.position.y);
		if (multiplier > motion.verticalRotationEqualizerFlatenThreshold)
			multiplier = 1f;

		if (!movingDown && !forcedMovement)
			currentAngle = Mathf.MoveTowards (currentAngle, -motion.maxInclination * multiplier, motion.verticalRotationEqualizerSpeed * TimeManager.deltaTime * GetPlaneAgilityMultiplier ());

		currentAngle = Mathf.Clamp (currentAngle, -motion.maxInclination, motion.maxInclination);

		// rotate around
		transform.Rotate (0, motion.angularSpeed * TimeManager.deltaTime * horizontalMultiplier, 0);

		// plane model change rotation
		plane.HandleDownMovementBehaviour (currentAngle);
		// Bank grows with orbit speed: 60 degrees per second in level flight gives -30 degrees,
		// reached at up to 90 degrees per second.
		var rotateRoll = Quaternion.Euler (0, 0, -180f * horizontalMultiplier * (motion.angularSpeed / 360f));
		plane.model.transform.localRotation = Quaternion.RotateTowards (plane.model.transform.localRotation, rotateRoll, TimeManager.deltaTime * 90);

		Vector3 worldPos = plane.transform.position;
		// Radius 50 at scale 1 gives a circumference of 314.16; times 0.3 that is about 94.2 units
		// per second, and a 60-degree pitch (multiplier 0.667) makes the drop about 62.8.
		var circleCircumference = 2.0f * Mathf.PI * currentRadius * transform.localScale.y;
		var currentVerticalMotionSpeed = circleCircumference * motion.horizontalToVerticalMultiplier;
		worldPos.y -= currentVerticalMotionSpeed * TimeManager.deltaTime * verticalMultiplier;

		// Lerp clamps its input, so climbing keeps the pitch at 1 and only a dive raises it toward
		// 2.
		SoundManager.SetEnginePitch (Mathf.Lerp (1.0f, 2.0f, verticalMultiplier));

		plane.transform.position = worldPos;
	}

	Coroutine transitionRoutine;

	/// <summary>
	/// Colliders on this object and its children stay off through the animation and a 0.5 second
	/// grace period. Equalizer speed 180 lets the pitch settle quickly meanwhile and is restored
	/// afterwards.
	/// </summary>
	IEnumerator NextLevelTransitionRoutine ()
	{
		// disable collider for the duration of the animation (looks bad, but I prefer losing the 100 gems, rather than programming invulnerable player collider!
		var colliders = GetComponentsInChildren<Collider> ();
		foreach (var col in colliders)
			col.enabled = false;

		var oldEqSpeed = motion.verticalRotationEqualizerSpeed;

		motion.verticalRotationEqualizerSpeed = 180;
		yield return plane.PlayLevelFinishedAnimation ();
		motion.verticalRotationEqualizerSpeed = oldEqSpeed;

		yield return new WaitForSeconds (0.5f);

		foreach (var col in colliders)
			col.enabled = true;
	}

	/// <summary>
	/// Same sequence as NextLevelTransitionRoutine, with the collectables-wave animation.
	/// </summary>
	IEnumerator NextStarWaveTransition ()
	{
		// disable collider for the duration of the animation (looks bad, but I prefer losing the 100 gems, rather than programming invulnerable player collider!
		var colliders = GetComponentsInChildren<Collider> ();
		foreach (var col in colliders)
			col.enabled = false;

		var oldEqSpeed = motion.verticalRotationEqualizerSpeed;

		motion.verticalRotationEqualizerSpeed = 180;
		yield return plane.PlayCollectablesWaveFinishedAnimation ();
		motion.verticalRotationEqualizerSpeed = oldEqSpeed;

		yield return new WaitForSeconds (0.5f);

		foreach (var col in colliders)
			col.enabled = true;
	}

	/// <summary>
	/// Clears both descent flags so the pitch drifts back toward a climb during the transition.
	/// </summary>
	public void DoNextWaveTransition ()
	{
		movingDown = false;
		forcedMovement = false;
		transitionRoutine = StartCoroutine (NextStarWaveTransition ());
	}

	public void DoNextLevelTransition ()
	{
		movingDown = false;
		forcedMovement = false;
		transitionRoutine = StartCoroutine (NextLevelTransitionRoutine ());
	}

	/// <summary>
	/// A null prefab leaves the current plane in place. Assigning parent keeps the world transform,
	/// so the reference scale set just before stays the plane's world scale.
	/// </summary>
	public void SetPlane (BRARIVEL.Plane planePrefab)
	{
		if (planePrefab != null) {
			if (plane != null)
				DestroyImmediate (plane.gameObject);
			plane = Instantiate (planePrefab);
			plane.transform.localScale = Vector3.one * ARAnchorManager.referenceScaleFactor;
			plane.transform.parent = transform;

			SoundManager.self.SetEngineAudioSource (plane.engineAudioSource, false);
		}
	}

	/// <summary>
	/// Clears the crash flag when this object is reactivated after OnCollisionEnter deactivated it.
	/// </summary>
	void OnEnable ()
	{
		destroyed = false;
	}

	bool destroyed = false;

	/// <summary>
	/// Only the first collision counts; later callbacks return early until OnEnable clears the
	/// flag. The explosion appears at the first contact point and is removed after 3 seconds.
	/// </summary>
	void OnCollisionEnter (Collision collision)
	{
		if (destroyed)
			return;
		destroyed = true;
		this.gameObject.SetActive (false);
		var explosion = Instantiate (plane.explosionEffect);
		explosion.transform.position = collision.contacts [0].point;
		explosion.transform.localScale = Vector3.one * ARAnchorManager.referenceScaleFactor;

		SoundManager.PlayPlaneExplosion (plane.model.transform.position);

		GameManager.GameOver ();

		Destroy (explosion, 3f);
	}

	/// <summary>
	/// Button edges are read here because they last one rendered frame and FixedUpdate could miss
	/// them; movingDown carries the state across.
	/// </summary>
	void Update ()
	{
		if (Input.GetMouseButtonDown (0)) {
			MoveDown ();
		}
		if (Input.GetMouseButtonUp (0)) {
			CancelMoveDown ();
		}
	}
}
