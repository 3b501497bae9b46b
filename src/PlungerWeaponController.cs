/*
 * Adds a random pop sound to the sword swing, played once per attack on the first step that
 * damageDone is set. AfterAttackAction clears the flag for the next swing.
 */
using UnityEngine;

public class PlungerWeaponController : SwordWeaponController
{
	public AudioClip[] pops;

	private bool wasPopMade;

	#region Inherited members
	protected override void AttackAction()
	{
		base.AttackAction();

		if (!wasPopMade && damageDone)
		{
			GetComponent<AudioSource>().PlayOneShot(pops[Random.Range(0, pops.Length)]);
			wasPopMade = true;
		}
	}

	protected override void AfterAttackAction()
	{
		base.AfterAttackAction();

		wasPopMade = false;
	}
	#endregion
}
