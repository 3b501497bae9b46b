/*
 * Adds a fire animation to the thrown-projectile cycle. The Animator on Hand/Ammo is switched off
 * and the Fire sprite cleared at Start, after each attack and on Draw, and the Animator is
 * switched on again while charging.
 */
using UnityEngine;

public class FireballWeaponController : StoneWeaponController
{
	private Animator animator;

	#region Inherited members
	public override void Start()
	{
		base.Start();

		animator = hand.transform.FindChild("Ammo").GetComponent<Animator>();
		if (animator)
		{
			animator.enabled = false;
			hand.transform.FindChild("Ammo").FindChild("Fire").GetComponent<SpriteRenderer>().sprite = null;
		}
	}

	protected override void ChargeAction()
	{
		base.ChargeAction();
		// Set on every charge step, after the base has moved the hand.
		animator.enabled = true;
	}

	protected override void AfterAttackAction()
	{
		base.AfterAttackAction();
		animator.enabled = false;
		hand.transform.FindChild("Ammo").FindChild("Fire").GetComponent<SpriteRenderer>().sprite = null;
	}

	public override void Draw()
	{
		base.Draw();
		animator.enabled = false;
		hand.transform.FindChild("Ammo").FindChild("Fire").GetComponent<SpriteRenderer>().sprite = null;
	}
	#endregion
}
