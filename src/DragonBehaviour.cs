/*
 * Configures a dragon enemy on top of EnemyBehaviour. Start copies the rage, throwback, slowdown
 * and regeneration values into base fields and offers six perks, none held at start. InflictDOTs
 * uses the acid burn and wound values to add poison and bleeding effects to the player. Die and
 * Revive switch the Wings animator off and on.
 */
using UnityEngine;
using UnityEngine.UI;

public class DragonBehaviour : EnemyBehaviour {

	[Header("Dragon special - Rage")]
	public float rageTreshold;
	public float rageDmgBonus;

	[Header("Dragon special - ThrowBack")]
	public float throwbackChance;
	public float throwbackSpeed;
	public float throwbackDuration;

	[Header("Dragon special - SlowDown")]
	public float slowdownChance;
	public float slowdownPenalty;
	public float slowdownDuration;


	[Header("Dragon special - BleedingWound")]
	public float woundChance;
	public float woundDamage;
	public float woundDuration;
	public float woundInterval;

	[Header("Dragon special - AcidBurn")]
	public float acidBurnChance;
	public float acidBurnDamage;
	public float acidBurnDuration;
	public float acidBurnInterval;


	[Header("Dragon special - Regeneration")]
	public float regenDelay;
	public float regenPeriod;
	public float healthPercentPerRegen;


	protected override void Start() {

		startingPerks = new int[0];
		availablePerks = new int[] { (int)PerkType.Enraging, (int)PerkType.BleedingAttack, (int)PerkType.PoisonAttack,
			(int)PerkType.SlowsDown, (int)PerkType.Regenerating, (int)PerkType.ThrowsBack };

		// These copies are made before base.Start() is called, so the base fields already hold the
		// dragon values when it runs.
		enragedDmgBonus = rageDmgBonus;
		enragedTreshold = rageTreshold;

		throwBackChance = throwbackChance;
		throwBackDuration = throwbackDuration;
		throwBackSpeed = throwbackSpeed;

		slowDownChance = slowdownChance;
		slowDownDuration = slowdownDuration;
		slowDownPenalty = slowdownPenalty;

		regenerationDelay = regenDelay;
		regenerationPeriod = regenPeriod;
		healthPercentPerRegeneration = healthPercentPerRegen;

		base.Start();
	}
	

	protected override void InflictDOTs() {
		
		//acidBurn and wound
		if (HasPerk((int)PerkType.PoisonAttack) && Random.Range(0,100) < acidBurnChance) {
			playerController.AddDOT("poison", acidBurnDuration, acidBurnInterval, acidBurnDamage, displayName);
			lastDamageEffectTS = Time.time;
		}
		if (HasPerk((int)PerkType.BleedingAttack) && Random.Range(0,100) < woundChance) {
			playerController.AddDOT("bleeding", woundDuration, woundInterval, woundDamage, displayName);
			lastDamageEffectTS = Time.time;
		}
	}


	protected override void Die() {
		base.Die();

		//deactivate animator
		head.transform.FindChild("Wings").gameObject.GetComponent<Animator>().enabled = false;  
	}


	public override void Revive(bool nextLevel = true) {
		base.Revive(nextLevel);

		//activate animator
		head.transform.FindChild("Wings").gameObject.GetComponent<Animator>().enabled = true;  
	}

}
