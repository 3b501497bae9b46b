/*
 * Base for traps that run a wait, launch and recharge cycle from FixedUpdate. A player, or an
 * eligible enemy, in the trigger arms the trap. After waitDuration it damages for launchDuration,
 * then ignores triggers for rechargeDuration. Subclasses supply LaunchAction and may hook the
 * other phases.
 */
using UnityEngine;

public abstract class TrapBehaviour : MonoBehaviour
{
	public string displayName;
	public float damage;
	public bool isDamaging;
	public float waitDuration; 
	public float launchDuration;
	public float rechargeDuration;

	protected bool isActivated;
	protected float activatedTS;
	protected bool isLaunched;
	protected float launchedTS;
	protected float launchFinishedTS;

	public AudioClip activationSound;
	public AudioClip launchSound;

	public float throwbackSpeed;
	public float throwbackDuration;

	protected float maxVolume;

	protected abstract void LaunchAction();

	public void Start()
	{
		maxVolume = GetComponent<AudioSource>().volume;

		transform.parent = GameObject.Find("Traps").transform;
		SetSprites(false);
	}

	// Проверка срабатывания
	protected void OnTriggerStay2D(Collider2D other)
	{
		if (GameController.Instance.isControlDisabled())
			return;
		if (other.tag == "PlayerActivator" && !isActivated && Time.time > launchFinishedTS + rechargeDuration)
		{
			activatedTS = Time.time;
			isActivated = true;
			GetComponent<AudioSource>().PlayOneShot(activationSound);
			AdviceHelper.Instance.ShowAdvice("Traps");
		}	
		else if (other.tag == "EnemyActivator" && !isActivated && Time.time > launchFinishedTS + rechargeDuration)
		{
			EnemyBehaviour enemy = other.gameObject.GetComponentInParent<EnemyBehaviour>();
			if (enemy.HasPerk(11) || enemy.isDead)
				return;
			
			activatedTS = Time.time;
			isActivated = true;
		}
	}

	// Отслеживает срабатывание трапа и проигрывает анимацию
	protected void FixedUpdate()
	{
		GameObject player = GameObject.FindWithTag("Player");
		if (player)
		{
			float distance = Vector2.Distance(transform.position, player.transform.position);	
			// Volume falls linearly to zero at 9 units. A distance of 4.5 gives half of maxVolume,
			// and Mathf.Lerp clamps the negative factor beyond 9 to 0.
			float a = (9.0f - distance) / 9.0f;
			GetComponent<AudioSource>().volume = Mathf.Lerp(0.0f, maxVolume, a);
		}

		if (GameController.Instance.isControlDisabled())
		{
			SetSprites(false);
			// Timestamps keep counting while the phase logic is frozen, so a wait that ended
			// meanwhile launches on the first enabled step.
			return;
		}
		SetSprites(true);
		if (isActivated && !isLaunched)
		{
			WaitAction();
			if (Time.time > activatedTS + waitDuration)
			{
				isLaunched = true;
				launchedTS = Time.time;
				isDamaging = true;
				GetComponent<AudioSource>().PlayOneShot(launchSound);
			}
		}
		else if (isLaunched)
		{
			LaunchAction();
			if (Time.time > launchedTS + launchDuration)
			{
				isActivated = false;
				isLaunched = false;
				launchFinishedTS = Time.time;
				isDamaging = false;
				AfterLaunchAction();
			}
		}
		else if (Time.time < launchFinishedTS + rechargeDuration)
			RechargeAction();
	}

	protected void SetSprites(bool visible)
	{
		foreach (SpriteRenderer renderer in gameObject.GetComponentsInChildren<SpriteRenderer>())
			renderer.enabled = visible;
	}

	// Переопределяется в наследниках
	protected virtual void WaitAction()
	{}
	protected virtual void AfterLaunchAction()
	{}
	protected virtual void RechargeAction()
	{}
}
