using UnityEngine;

/// <summary>
/// Thrown weapon: pulls the hand back while charging, pushes it forward on attack, and launches one
/// projectile per attack.
/// </summary>
public class StoneWeaponController : SecondaryWeaponController
{
	#region Serialized fields
	[Header("Animation parameters")]
	/// <summary> Weapon position offset from its basic place on the rest point. </summary>
	public float restPosition;
	/// <summary> Weapon position offset from its basic place on the charge point. </summary>
	public float chargePosition;
	/// <summary> Weapon position offset from its basic place on the utmost point of the attack. </summary>
	public float utmostPosition;

	/// <summary> Should projectile be thuown just at the begining of the attacking cycle. </summary>
	public bool isInstantLaunch;
	#endregion

	#region Private fields
	protected GameObject hand;
	protected GameObject pivot;
	public bool isFlipped;

	protected bool isLaunched;
	#endregion

	#region Unity methods
	public virtual void Start()
	{
		hand = transform.FindChild("Hand").gameObject;
		pivot = transform.parent.gameObject;
	}
	#endregion

	#region Inherited members
	protected override void ChargeAction()
	{
		isLaunched = false;

		// Uses chargeDuration, not realChargeDuration, so the hand reaches the charge position
		// only at full charge time.
		float t = (Time.time - chargeStartedTS) / chargeDuration;
		float x = Mathf.Lerp(restPosition, chargePosition, t);
		hand.transform.localPosition = new Vector2(x, 0);
	}

	protected override void AttackAction()
	{
		if (Time.time - attackStartedTS < attackDuration / 3f)
		{
			if (!isLaunched)
			{
				// Instant launch fires at attack start; otherwise the projectile leaves once the
				// forward third ends.
				if (isInstantLaunch)
				{
					Launch();
				}
			}

			float t1 = (Time.time - attackStartedTS) / (attackDuration / 3f);
			// Lerps from the current x, so each frame moves a fraction of the remaining distance
			// rather than along a fixed path.
			float x1 = Mathf.Lerp(hand.transform.localPosition.x, utmostPosition, t1);
			hand.transform.localPosition = new Vector2(x1, 0);
		}
		else
		{
			if (!isLaunched)
			{
				if (!isInstantLaunch)
				{
					Launch();
				}
			}

			float t2 = (Time.time - (attackStartedTS + (attackDuration / 3f))) / ((attackDuration / 3f) * 2f);
			float x2 = Mathf.Lerp(utmostPosition, restPosition, t2);
			hand.transform.localPosition = new Vector2(x2, 0);
		}
	}

	/// <summary>
	/// Launch hides the ammo; this restores it for the next attack.
	/// </summary>
	protected override void AfterAttackAction()
	{
		// In case there were no projectile available
		hand.transform.FindChild("Ammo").gameObject.SetActive(true);
	}

	// Flips, cos MicrowaveMan doesn't have rarms, but hand and MicrowaveGun that is rotated manually
	protected virtual void Update()
	{
		// The side is left unchanged while the player is rotating.
		if (GetComponentInParent<PlayerController>().isRotating)
		{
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

	#region Methods
	/// <summary> Instantiates projectile with different stats and effects sets. </summary>
	protected void Launch()
	{
		gameObject.GetComponent<AudioSource>().Play();

		isLaunched = true;

		Transform ammoPos = hand.transform.FindChild("Ammo");
		ammoPos.gameObject.SetActive(false);

		GameObject pebbleObj = Instantiate(projectile, ammoPos.position, transform.rotation) as GameObject;
		pebbleObj.GetComponent<ProjectileBehaviour>().damage = damage;
		// Speed and knockback scale with charge; a full charge gives the configured values.
		pebbleObj.GetComponent<ProjectileBehaviour>().speed = speed * chargeState;
		pebbleObj.GetComponent<ProjectileBehaviour>().throwBack = throwBack * chargeState;
	}

	public override void Draw()
	{
		// Draw can precede Start, leaving hand unset.
		if (!hand)
		{
			Start();
		}

		base.Draw();
		hand.transform.FindChild("Ammo").gameObject.SetActive(true);
		hand.transform.localPosition = new Vector2(restPosition, 0); // for first attack to do not slide, but appear properly

		if (displayName == "Stone")
		{
			AdviceHelper.Instance.ShowAdvice("StoneStun");
		}
	}
	#endregion
}
