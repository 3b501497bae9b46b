/*
 * Adds bow sprite swaps on Hand2/Bow to the thrown-projectile cycle. Each Update resets the bow to
 * sprite, shows sprite1 once charging reaches minChargeDuration, and shows sprite2 when fully
 * charged but not yet launched. Draw restores sprite.
 */
using UnityEngine;

public class BowWeaponController : StoneWeaponController
{
	public Sprite sprite;
	public Sprite sprite1;
	public Sprite sprite2;

	#region Inherited members
	protected override void Update()
	{
		base.Update();

		GameObject bow = transform.FindChild("Hand2/Bow").gameObject;
		bow.GetComponent<SpriteRenderer>().sprite = sprite;


		if (isCharging)
		{
			if (Time.time - chargeStartedTS >= minChargeDuration)
			{
				bow.GetComponent<SpriteRenderer>().sprite = sprite1;
			}
		}

		// Checked last, so sprite2 wins over sprite1 at full charge.
		if (chargeState == 1f && !isAttackLaunched)
		{
			bow.GetComponent<SpriteRenderer>().sprite = sprite2;
		}
	}

	public override void Draw()
	{
		base.Draw();

		GameObject bow = transform.FindChild("Hand2/Bow").gameObject;
		bow.GetComponent<SpriteRenderer>().sprite = sprite;
	}
	#endregion
}
