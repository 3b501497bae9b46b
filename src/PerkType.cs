/// <summary>
/// Perk ids, the indices of PerkHelper.perkInfo. Id 11 (does not arm traps) has no name here.
/// </summary>
public enum PerkType
{
	NightVision = 0,
	SlowsDown = 1,
	Bribeable = 2,
	Reviving = 3,
	Evading = 4,
	PoisonAttack = 5,
	BleedingAttack = 6,
	Invisibility = 7,
	Enraging = 8,
	DropsPoison = 9,
	Regenerating = 14,
	ThrowsBack = 16
}
