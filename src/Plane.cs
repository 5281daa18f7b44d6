/*
 * Base for a purchasable plane that runs one animation sequence at a time and holds its model,
 * explosion effect, engine audio and fuel level. Each play or start method stops the routine
 * stored in animationRoutine before starting the subclass's sequence, then returns the new
 * Coroutine so a caller can yield on it and wait for the end. Subclasses supply the three
 * sequences and Reset, and may override the down-movement tilt.
 */
using System.Collections;

namespace BRARIVEL
{
	using UnityEngine;
	using CodeStage.AntiCheat.ObscuredTypes;

	public abstract class Plane : PurchaseableItem
	{
		public class PlaneStatistics
		{
			public int fuelUpgradeLevel = 1;
		}

		[Header("Plane")]
		public PlaneModel model;
		public GameObject explosionEffect;
		public PlaneStatistics statistics;
		public AudioSource engineAudioSource;
		[Range(1, 5)]
		public float fuelUpgradeLevel = 1;    // when fuel upgrade is 1, plane's turns are longer, 5 is the highest value.

		/// <summary>
		/// Shared by the three play methods, so starting any sequence cancels the one before it and
		/// two sequences don't drive the same transforms at once.
		/// </summary>
		Coroutine animationRoutine;


		protected abstract IEnumerator WaveFinishedAnimation ();

		protected abstract IEnumerator LevelFinishedAnimation ();

		protected abstract IEnumerator MainMenuFlyAwaySequence ();

		/// <summary>
		/// Virtual, so a subclass that overrides it must stop and store the routine itself to keep
		/// the one-at-a-time rule.
		/// </summary>
		public virtual Coroutine PlayCollectablesWaveFinishedAnimation ()
		{
			if (animationRoutine != null)
				StopCoroutine (animationRoutine);
			animationRoutine = StartCoroutine (WaveFinishedAnimation ());
			return animationRoutine;
		}

		public virtual Coroutine PlayLevelFinishedAnimation ()
		{
			if (animationRoutine != null)
				StopCoroutine (animationRoutine);
			animationRoutine = StartCoroutine (LevelFinishedAnimation ());
			return animationRoutine;
		}

		public Coroutine StartMainMenuFlyAwaySequence ()
		{
			if (animationRoutine != null)
				StopCoroutine (animationRoutine);
			animationRoutine = StartCoroutine (MainMenuFlyAwaySequence ());
			return animationRoutine;
		}

		public virtual void HandleDownMovementBehaviour (float angle)
		{
			// The angle becomes a pure local X rotation, so any local Y or Z rotation is reset to
			// zero.
			transform.localRotation = Quaternion.Euler (angle, 0, 0);
		}

		public abstract void Reset ();
	}
}
