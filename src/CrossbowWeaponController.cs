/*
 * Fires a bolt only once the crossbow has reloaded. After Start and after each shot, FixedUpdate
 * runs a reload phase: the crossbow turns to a fixed angle, the Ammo child slides back and the
 * reload sound plays once. Then it eases back to zero local rotation, marks itself reloaded and
 * hands over to the base charge and attack cycle. Until then Charge and Attack do nothing. While
 * reloading, Update mirrors the crossbow by the side saved at the shot; afterwards it follows the
 * pivot angle.
 */
using UnityEngine;

public class CrossbowWeaponController : SecondaryWeaponController
{
	#region Private fields
	protected GameObject pivot;
	public bool isFlipped;
	#endregion

	#region Serialized properties
	public AudioClip reloadSound;
	private bool reloadSoundLaunched;

	private float reloadingStartedTS;
	private bool isReloaded;
	private bool lookedRight = true;
	private Quaternion savedRotation;

	private GameObject ammo;
	#endregion
	#region Inherited members
	public void Start()
	{
		pivot = transform.parent.gameObject;
		ammo = transform.Find("Ammo").gameObject;

		// Reloading
		isReloaded = false;
		reloadingStartedTS = Time.time;
		savedRotation = transform.rotation;

		// AfterAttackAction and Draw clear this flag, so only the reload after Start is silent.
		reloadSoundLaunched = true; // to no play at first draw
	}

	public override void Attack()
	{
		if (isReloaded)
		{
			base.Attack();
		}
	}

	/// <summary>
	/// Gates on isReloaded rather than the base reloadStartedTS check.
	/// </summary>
	public override void Charge()
	{
		if (isReloaded)
		{
			chargeStartedTS = Time.time;
			isCharging = true;
		}
	}

	protected override void ChargeAction()
	{
		// Nothing happens cos synced with animaion
	}

	protected override void AttackAction()
	{
		Launch();
	}

	protected override void AfterAttackAction()
	{
		isReloaded = false;
		reloadingStartedTS = Time.time;
		savedRotation = transform.rotation;
		// Saves the side at the moment of firing, so the reload pose and the mirroring stay on
		// that side.
		lookedRight = !isFlipped;
		reloadSoundLaunched = false;
	}

	protected void Launch()
	{
		gameObject.GetComponent<AudioSource>().Play();

		GameObject boltObj = Instantiate(projectile, ammo.transform.position, transform.rotation) as GameObject;
		boltObj.GetComponent<ProjectileBehaviour>().damage = damage;
		// chargeState runs from 0 to 1, so at half charge a speed of 20 gives the bolt 10.
		boltObj.GetComponent<ProjectileBehaviour>().speed = speed * chargeState;
		boltObj.GetComponent<ProjectileBehaviour>().throwBack = throwBack * chargeState;
	}

	public override void Draw()
	{
		if (!pivot)
		{
			Start(); // For some reason this method ocasionally fires before Start()
		}

		isCharging = false;
		chargeState = 0;
		isAttackAllowed = false;

		reloadingStartedTS = Time.time;
		reloadSoundLaunched = false;

		float z = pivot.transform.rotation.eulerAngles.z;

		// Uses a plain 90/270 split rather than the hysteresis bands used in Update.
		if (z > 270 || z < 90)
		{
			transform.localScale = new Vector3(1f, 1f, 1f);
			lookedRight = true;
		}
		else
		{
			lookedRight = false;
		}
	}

	protected override void FixedUpdate()
	{
		if (!isReloaded && Time.time - reloadingStartedTS < reloadDuration)
		{
			if (!GetComponentInParent<PlayerController>().isRotating)
			{
				// t reaches 1 after 0.1 s, so the crossbow quickly settles at -30 degrees facing
				// right or -150 degrees facing left. This is skipped while the player is rotating.
				transform.rotation = Quaternion.Lerp(savedRotation, Quaternion.Euler(0, 0, (lookedRight ? -30 : -150)), ((Time.time - reloadingStartedTS) / 0.1f));
			}

			// Ammo x moves from 0.7 to 0.25 over reloadDuration; halfway it is 0.475.
			ammo.transform.localPosition = new Vector3(Mathf.Lerp(0.7f, 0.25f, (Time.time - reloadingStartedTS) / reloadDuration), ammo.transform.localPosition.y, ammo.transform.localPosition.z);

			if (!reloadSoundLaunched)
			{
				GetComponent<AudioSource>().PlayOneShot(reloadSound);
				reloadSoundLaunched = true;
			}
		}
		else
		{
			// Each step closes a fixed fraction of the remaining angle, so it eases toward zero.
			// The base cycle runs only in this branch.
			transform.localRotation = Quaternion.Lerp(transform.localRotation, Quaternion.Euler(0, 0, 0), Time.fixedDeltaTime * 8f);

			isReloaded = true;
			base.FixedUpdate();
		}
	}

	// Flips cos ChickenCrossbowMan doesn't have rifle on a hand, but a hand and crossbos that is rotated manually
	protected void Update()
	{
		// Returns early so that the pivot angle is ignored until the reload finishes.
		if (!isReloaded)
		{
			if (lookedRight)
			{
				transform.localScale = new Vector3(1f, 1f, 1f);
				isFlipped = false;
			}
			else
			{
				transform.localScale = new Vector3(1f, -1f, 1f);
				isFlipped = true;
			}

			return;
		}

		float z = pivot.transform.rotation.eulerAngles.z;

		if (isFlipped)
		{
			if (z > 300 || z < 60)
			{
				transform.localScale = new Vector3(1f, 1f, 1f);
				isFlipped = false;
			}
		}
		else
		{
			if (z > 120 && z < 240)
			{
				transform.localScale = new Vector3(1f, -1f, 1f);
				isFlipped = true;
			}
		}
	}
	#endregion
}
