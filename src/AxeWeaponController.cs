/*
 * Swings the weapon object through z rotations: charging turns it from a rest angle back to a
 * charged angle, and attacking sweeps it to an utmost angle on the far side before returning it to
 * rest. Start builds two mirrored angle sets. Update picks the active set and mirrors the y scale
 * as the parent pivot turns. ChargeAction and AttackAction always read the active set, so they
 * follow whichever side Update last chose.
 */
using UnityEngine;

public class AxeWeaponController : WeaponController
{
	[Header("Axe parameters")]
	/// <summary> Range of the weapon swing. </summary>
	public float attackArk;
	/// <summary> Range of the weapon charge. </summary>
	public float chargeArk;

	#region Private fields
	private GameObject pivot;

	private Quaternion rightRestPosition;
	private Quaternion rightChargedPosition;
	private Quaternion rightUtmostPosition;

	private Quaternion leftRestPosition;
	private Quaternion leftChargedPosition;
	private Quaternion leftUtmostPosition;

	private Quaternion restPosition;
	private Quaternion chargedPosition;
	private Quaternion utmostPosition;

	private bool isFlipped;
	#endregion

	#region Inherited members
	public override void Start()
	{
		base.Start();

		// With attackArk 90 and chargeArk 30, the right set is rest 45, charged 75 and utmost -75,
		// so the strike covers 150 degrees. The left set is the same with the signs flipped.
		rightRestPosition = Quaternion.Euler(0, 0, attackArk / 2f);
		rightUtmostPosition = Quaternion.Euler(0, 0, -(attackArk / 2f) - chargeArk);
		rightChargedPosition = Quaternion.Euler(0, 0, attackArk / 2f + chargeArk);

		leftRestPosition = Quaternion.Euler(0, 0, -attackArk / 2f);
		leftUtmostPosition = Quaternion.Euler(0, 0, (attackArk / 2f) + chargeArk);
		leftChargedPosition = Quaternion.Euler(0, 0, -(attackArk / 2f) - chargeArk);

		// Starts on the right set, which matches isFlipped being false.
		restPosition = rightRestPosition;
		chargedPosition = rightChargedPosition;
		utmostPosition = rightUtmostPosition;

		pivot = transform.parent.gameObject;
	}

	/// <summary> Lerps between rest position and charged position. </summary>
	protected override void ChargeAction()
	{
		// Quaternion.Lerp clamps t to 0..1, so the weapon holds the charged angle once
		// realChargeDuration has passed.
		float t = (Time.time - chargeStartedTS) / realChargeDuration;
		weapon.transform.localRotation = Quaternion.Lerp(restPosition, chargedPosition, t);
	}

	/// <summary> Lerps between charged position and utmost position, waits a bit and then makes a way back to rest position. </summary>
	protected override void AttackAction()
	{
		// The first third of attackDuration sweeps and deals damage, and the other two thirds
		// return with damage off. With 0.9 s, the sweep runs 0 to 0.3 s, and at 0.6 s the return
		// has t2 = 0.3 / 0.6 = 0.5.
		if (Time.time - attackStartedTS <= attackDuration / 3f)
		{
			isDamaging = true;

			float t1 = (Time.time - attackStartedTS) / (attackDuration / 3f);
			weapon.transform.localRotation = Quaternion.Lerp(chargedPosition, utmostPosition, t1);
		}
		else
		{
			isDamaging = false;

			float t2 = (Time.time - attackStartedTS - (attackDuration / 3f)) / ((attackDuration / 3f) * 2f);
			weapon.transform.localRotation = Quaternion.Lerp(utmostPosition, restPosition, t2);
		}
	}
	#endregion

	#region Unity methods
	// Flips Axe to stay in one side rather than rotating 360 degrees.
	protected void Update()
	{
		float z = pivot.transform.rotation.eulerAngles.z;

		// The two bands differ, so between 60 and 120 degrees or 240 and 300 degrees the current
		// side is kept and the weapon does not flicker near vertical.
		if (isFlipped)
		{
			if (z > 300 || z < 60)
			{
				weapon.transform.localScale = new Vector3(1f, 1f, 1f);

				restPosition = rightRestPosition;
				chargedPosition = rightChargedPosition;
				utmostPosition = rightUtmostPosition;
				isFlipped = false;
			}
		}
		else
		{
			if (z > 120 && z < 240)
			{
				weapon.transform.localScale = new Vector3(1f, -1f, 1f);

				restPosition = leftRestPosition;
				chargedPosition = leftChargedPosition;
				utmostPosition = leftUtmostPosition;
				isFlipped = true;
			}
		}

		// These snap to the active set's angle, so a side switch made above is applied in the same
		// frame.
		if (onRestPoint)
		{
			weapon.transform.localRotation = restPosition;
		}

		if (onChargePoint)
		{
			weapon.transform.localRotation = chargedPosition;
		}
	}
	#endregion
}
