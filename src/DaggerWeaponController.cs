using UnityEngine;

/// <summary>
/// Thrusts the weapon along its local x axis: back for the charge, forward for the stab, then back
/// to rest.
/// </summary>
public class DaggerWeaponController : WeaponController
{
	[Header("Dagger parameters")]
	/// <summary> Weapon position offset from its basic place on the rest point. </summary>
	public float restPosition;
	/// <summary> Weapon position offset from its basic place on the charge point. </summary>
	public float chargePosition;
	/// <summary> Weapon position offset from its basic place on the utmost point of the attack. </summary>
	public float utmostPosition;

	#region Inherited members
	/// <summary> Lerps between rest position and charged position. </summary>
	protected override void ChargeAction()
	{
		float t1 = (Time.time - chargeStartedTS) / realChargeDuration;
		float x1 = Mathf.Lerp(restPosition, chargePosition, t1);
		weapon.transform.localPosition = new Vector2(x1, 0);
	}

	/// <summary> Lerps between charged position and utmost position, waits a bit and then makes a way back to rest position. </summary>
	protected override void AttackAction()
	{
		// Strict less-than here, unlike the axe and hammer, so the exact one-third mark already
		// counts as the return.
		if (Time.time - attackStartedTS < attackDuration / 3f)
		{
			isDamaging = true;

			float t1 = (Time.time - attackStartedTS) / (attackDuration / 3f);
			float x1 = Mathf.Lerp(chargePosition, utmostPosition, t1);
			weapon.transform.localPosition = new Vector2(x1, 0);
		}
		else
		{
			isDamaging = false;

			// With attackDuration 0.6: the return runs from 0.2 s to 0.6 s after the attack
			// starts.
			float t2 = (Time.time - (attackStartedTS + (attackDuration / 3f))) / (attackDuration / 3f * 2f);
			float x2 = Mathf.Lerp(utmostPosition, restPosition, t2);
			weapon.transform.localPosition = new Vector2(x2, 0);
		}
	}
	#endregion
}
