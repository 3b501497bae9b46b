using UnityEngine;

/// <summary>
/// Swings alternately from one side to the other; each attack ends on the opposite side, ready for
/// the next.
/// </summary>
public class SwordWeaponController : WeaponController
{
	[Header("Sword parameters")]
	/// <summary> Range of the weapon swing. </summary>
	public float attackArk;
	/// <summary> Range of the weapon charge. </summary>
	public float chargeArk;

	#region Protected fields
	protected bool isOnLeft;
	protected Quaternion leftPosition;
	protected Quaternion leftChargedPosition;
	protected Quaternion rightPosition;
	protected Quaternion rightChargedPosition;
	#endregion

	public bool startOnLeft = true;

	#region Inherited methods
	public override void Start()
	{
		base.Start();

		// With attackArk 120 and chargeArk 30: left rest 60, charged 90; right rest -60, charged
		// -90.
		leftPosition = Quaternion.Euler(0, 0, attackArk / 2f);
		leftChargedPosition = Quaternion.Euler(0, 0, attackArk / 2f + chargeArk);
		rightPosition = Quaternion.Euler(0, 0, -attackArk / 2f);
		rightChargedPosition = Quaternion.Euler(0, 0, -attackArk / 2f - chargeArk);

		if (startOnLeft)
		{
			weapon.transform.localRotation = leftPosition;
			isOnLeft = true;
		}
		else
		{
			weapon.transform.localRotation = rightPosition;
			isOnLeft = false;
		}
	}

	/// <summary> Lerps between rest position and charge position. </summary>
	protected override void ChargeAction()
	{
		float t = (Time.time - chargeStartedTS) / realChargeDuration; // real charge duration
		Quaternion from = isOnLeft ? leftPosition : rightPosition;
		Quaternion to = isOnLeft ? leftChargedPosition : rightChargedPosition;
		weapon.transform.localRotation = Quaternion.Lerp(from, to, t);
	}

	/// <summary> Lerps between charged position and side(left or right) position. </summary>
	protected override void AttackAction()
	{
		isDamaging = true;

		float t1 = (Time.time - attackStartedTS) / attackDuration;
		Quaternion from = isOnLeft ? leftChargedPosition : rightChargedPosition;
		// The swing ends at the opposite side's rest angle, not its charged one.
		Quaternion to = isOnLeft ? rightPosition : leftPosition;

		weapon.transform.localRotation = Quaternion.Lerp(from, to, t1);
	}

	/// <summary> Flips the weapon. </summary>
	protected override void AfterAttackAction()
	{
		Quaternion to = isOnLeft ? rightPosition : leftPosition;
		weapon.transform.localRotation = to;
		// Toggling the side makes the next charge wind up from where this swing ended.
		isOnLeft = !isOnLeft;
	}
	#endregion

	/// <summary>
	/// Hands the current side to the next sword so it starts where this one stopped.
	/// </summary>
	protected override void AfterWearOutAction(GameObject next)
	{
		// CURSE: Switching weapons through QPressed will handle next slot as a primary
		// thus start on a fixed hand
		SwordWeaponController sword = next.GetComponent<SwordWeaponController>();
		if (sword)
		{
			sword.startOnLeft = isOnLeft;
		}
	}
}
