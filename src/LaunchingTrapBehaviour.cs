using UnityEngine;

/// <summary>
/// The level's traps (dart, spear, axe, spikes): on launch the child "Blade" moves from its rest
/// place by launchOffset over launchDuration, and recharging brings it back over rechargeDuration.
/// </summary>
public class LaunchingTrapBehaviour : TrapBehaviour
{

	public Vector3 launchOffset;

	Transform blade;
	Vector3 restPosition;

	// Awake, as TrapBehaviour already owns Start.
	void Awake ()
	{
		blade = transform.FindChild ("Blade");
		restPosition = blade.localPosition;
	}

	protected override void LaunchAction ()
	{
		blade.localPosition = Vector3.Lerp (restPosition, restPosition + launchOffset, (Time.time - launchedTS) / launchDuration);
	}

	protected override void RechargeAction ()
	{
		blade.localPosition = Vector3.Lerp (restPosition + launchOffset, restPosition, (Time.time - launchFinishedTS) / rechargeDuration);
	}
}
