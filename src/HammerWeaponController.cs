using UnityEngine;

/// <summary>
/// Overhead smash: swings to upright (utmost angle 0), holds there while a charged hit spawns a
/// crack, dust and area damage, then returns.
/// </summary>
public class HammerWeaponController : WeaponController
{
	[Header("Hammer parameters")]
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
	private bool isCracked;
	#endregion

	#region Serialized fields
	private Transform crackPivot;
	public GameObject crackObject;
	public GameObject dustCloudObject;

	private GameObject AOECollider;
	#endregion

	#region Inherited members
	public override void Start()
	{
		base.Start();

		rightRestPosition = Quaternion.Euler(0, 0, attackArk / 2f);
		// Utmost is 0 on both sides, so the swing always ends pointing straight along the pivot.
		rightUtmostPosition = Quaternion.Euler(0, 0, 0);
		rightChargedPosition = Quaternion.Euler(0, 0, attackArk / 2f + chargeArk);

		leftRestPosition = Quaternion.Euler(0, 0, -attackArk / 2f);
		leftUtmostPosition = Quaternion.Euler(0, 0, 0);
		leftChargedPosition = Quaternion.Euler(0, 0, -(attackArk / 2f) - chargeArk);

		restPosition = rightRestPosition;
		chargedPosition = rightChargedPosition;
		utmostPosition = rightUtmostPosition;

		pivot = transform.parent.gameObject;

		// The weapon object needs children named "CrackPivot" and "AOECollider", or Start fails
		// here.
		crackPivot = weapon.transform.FindChild("CrackPivot");

		AOECollider = weapon.transform.FindChild("AOECollider").gameObject;
		AOECollider.SetActive(false);
	}

	/// <summary> Lerps between rest position and charged position. </summary>
	protected override void ChargeAction()
	{
		float t = (Time.time - chargeStartedTS) / realChargeDuration;
		weapon.transform.localRotation = Quaternion.Lerp(restPosition, chargedPosition, t);
	}

	/// <summary> Lerps between charged position and utmost position, waits a bit and then makes a way back to rest position. </summary>
	protected override void AttackAction()
	{
		// Timeline: first quarter swings down, up to half holds at utmost, second half returns to
		// rest.
		if (Time.time - attackStartedTS <= attackDuration / 4f)
		{
			isDamaging = true;

			float t1 = (Time.time - attackStartedTS) / (attackDuration / 4f);
			weapon.transform.localRotation = Quaternion.Lerp(chargedPosition, utmostPosition, t1);
		}
		else if (Time.time - attackStartedTS <= attackDuration / 2f)
		{
			weapon.transform.localRotation = utmostPosition;

			// DO DAMAGE
			if (!isCracked)
			{
				// Only graded (charged) hits crack; grade 0 hits deal ordinary swing damage only.
				if (currentGradeId != 0) // magic shit cos when charged - damagged gets triggered just like siple hit
				{
					GameObject crackSprite = Instantiate(crackObject, crackPivot.position, crackPivot.rotation) as GameObject;
					// Effects are parented under scene objects named "SplashObjects" and
					// "TemporaryObjects", which must exist or this throws.
					crackSprite.transform.parent = GameObject.Find("SplashObjects").transform;

					GameObject dustCloud = Instantiate(dustCloudObject, crackPivot.position, crackPivot.rotation) as GameObject;
					dustCloud.transform.parent = GameObject.Find("TemporaryObjects").transform;

					isCracked = true;
					damageDone = true;

					AOECollider.SetActive(true);

					// The area damage is half the current grade's damage: with damage 20, it is 10.
					damage = grades[currentGradeId].damage / 2f; // Activates respective damage states in trigger interaction
				}
			}

			// The area collider stays on for 0.05 s after impact, then damage reverts to the
			// current grade's damage for the next hit.
			if (Time.time - attackStartedTS >= attackDuration / 4f + 0.05f)
			{
				AOECollider.SetActive(false);

				isDamaging = false;
				damage = grades[currentGradeId].damage;
			}
		}
		else
		{
			isCracked = false;

			// With attackDuration 1: return runs from 0.5 s to 1 s after the attack starts.
			float t2 = (Time.time - attackStartedTS - (attackDuration / 2f)) / (attackDuration / 2f);
			weapon.transform.localRotation = Quaternion.Lerp(utmostPosition, restPosition, t2);
		}
	}
	#endregion

	#region Unity methods
	// Flips Hammer to stay in one side rather than rotating 360 degrees.
	protected void Update()
	{
		// Same side-flip bands as the axe: right below 60 or above 300, left between 120 and 240.
		float z = pivot.transform.rotation.eulerAngles.z;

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
