using UnityEngine;

/// <summary>
/// Base for secondary weapons: charge by holding, attack on release, optional ammo use, and a
/// reload wait between attacks.
/// </summary>
public abstract class SecondaryWeaponController : MonoBehaviour
{
	#region Public fields
	public string displayName;
	public GameObject sheathedObject;
	public Sprite interfaceSprite;

	[Header("Stats")]
	public float damage;
	public float throwBack;
	public float speed;
	public float rotationSpeed;

	// Attack cycle parameters
	///<summary> Time when the charge state started. </summary>
	protected float chargeStartedTS;
	///<summary> Time it takes to charge. </summary>
	public float chargeDuration;
	///<summary> Minimal time to charge. </summary>
	public float minChargeDuration;

	///<summary> Time when the attack state started. </summary>
	protected float attackStartedTS;
	///<summary> Time it takes to attack. </summary>
	public float attackDuration;

	public float reloadDuration;
	protected float reloadStartedTS;

	public GameObject pickUp;

	[Header("Ammo")]
	public GameObject projectile;
	public bool isNeedAmmo;
	public int currentAmmo;
	public int maxAmmo;
	public string ammoName;
	public bool isRechargable;
	public GameObject wasteObject;

	[Header("States")]
	///<summary> Is attack launched right now? </summary>
	public bool isAttackLaunched;
	#endregion

	#region Protected fields
	///<summary> Is charging process performed right now? </summary>
	protected bool isCharging;
	///<summary> Is attacking allowed right now. Attacking commands and automatical attacking are the operations with this one. </summary>
	protected bool isAttackAllowed;

	///<summary>
	///Set to 0 if not charged, 1 if fully charged and can be somewhere between 0 and 1 while charging.<para />
	///Also 0 means weapon is idle and nothing performs, != 0 means on charge or attack cycle.
	///</summary>
	public float chargeState;
	#endregion

	#region Public methods
	///<summary> Starts the charging prpcess if the weapon isnt charged already. </summary>
	public virtual void Charge()
	{
		// Blocks charging until reloadDuration has passed since the last attack ended.
		if (Time.time - reloadStartedTS < reloadDuration) // if not reloaded, no attack
		{
			return;
		}

		chargeStartedTS = Time.time;
		isCharging = true;
	}

	///<summary> Allowes weapon to attack after previous attack is finished. </summary>
	public virtual void Attack()
	{
		isAttackAllowed = true;
	}

	///<summary> Shows if weapon state isn't idle right now. </summary>
	public bool IsActive()
	{
		// Charging that has not reached minChargeDuration counts as active, though chargeState is
		// still 0.
		return isCharging || chargeState != 0;
	}
	#endregion

	#region Protected methods
	///<summary> Defines weapon visual act what is cycled while charing. </summary>
	protected abstract void ChargeAction();

	///<summary> Defines weapon visual act what is cycled while attacking has started. </summary>
	protected abstract void AttackAction();

	///<summary> Defines weapon visual act what is cycled aftep attack has finished. </summary>
	protected virtual void AfterAttackAction() { }
	#endregion

	#region Unity methods
	///<summary> Containes weapon logic itself. ChargeAction and AttackAction are the visual parts of it. </summary>
	protected virtual void FixedUpdate()
	{
		// Checking charging state
		if (isCharging)
		{
			ChargeAction();

			// Below minChargeDuration chargeState stays 0, so releasing early gives no attack.
			// With chargeDuration 2, holding 1 s gives 0.5.
			if (Time.time - chargeStartedTS >= minChargeDuration)
			{
				chargeState = ((Time.time - chargeStartedTS) / chargeDuration);
				if (chargeState > 1)
				{
					chargeState = 1f;
				}
			}

			if ((Time.time - chargeStartedTS) >= chargeDuration)
			{
				isCharging = false;
			}
		}

		// Is attack allowed, counting time during last attack
		if (chargeState != 0f && isAttackAllowed)
		{
			if (!isAttackLaunched)
			{
				isCharging = false;
				isAttackLaunched = true;
				attackStartedTS = Time.time;

				if (GetComponent<AudioSource>())
				{
					GetComponent<AudioSource>().Play();
				}

				// Decrements even when isNeedAmmo is false, but only ammo weapons act on the
				// count.
				currentAmmo--;
				if (isNeedAmmo && currentAmmo <= 0)
				{
					AdviceHelper.Instance.ShowAdvice("AmmoDepleted");
				}
			}

			if (Time.time - attackStartedTS <= attackDuration)
			{
				AttackAction();
			}
			else
			{
				AfterAttackAction();


				// Rechargeable weapons stay equipped at zero ammo; others are dropped after the
				// attack finishes.
				if (isNeedAmmo && currentAmmo <= 0 && !isRechargable)
				{
					Drop();
				}

				isAttackLaunched = false;
				isAttackAllowed = false;
				chargeState = 0f;

				//reload state
				reloadStartedTS = Time.time;
			}
		}
	}
	#endregion

	#region Public methods
	/// <summary> Resets all states. </summary>
	public virtual void Draw()
	{
		isCharging = false;
		chargeState = 0f;
		isAttackLaunched = false;
		isAttackAllowed = false;
	}
	#endregion

	#region Functional methods
	/// <summary> Drops currently equiped secondary weapon. </summary>
	protected void Drop()
	{
		// The waste object is optional and is spawned as an unparented leftover.
		if (wasteObject)
		{
			Instantiate(wasteObject, transform.position, transform.rotation);
		}

		gameObject.GetComponentInParent<PlayerController>().DropSecondary();
	}
	#endregion
}
