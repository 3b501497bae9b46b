using UnityEngine;

/// <summary>
/// A thrown stone or a bolt: flies along its facing and hits the first live enemy it touches;
/// walls stop it.
/// </summary>
public class ProjectileBehaviour : MonoBehaviour
{

	public float damage;
	public float speed;
	public float throwBack;
	public float stun;
	public float lifeTime = 2;

	bool isSpent;

	void Start ()
	{
		Destroy (gameObject, lifeTime);
	}

	void FixedUpdate ()
	{
		if (isSpent)
			return;
		transform.position += transform.right * speed * Time.fixedDeltaTime;
	}

	void OnTriggerStay2D (Collider2D other)
	{
		// Destroy waits for the end of the frame, so the flag keeps a projectile to one hit.
		if (isSpent)
			return;
		if (other.gameObject.layer == 13) {
			isSpent = true;
			Destroy (gameObject);
		} else if (other.gameObject.tag == "Enemy") {
			EnemyBehaviour enemy = other.gameObject.GetComponent<EnemyBehaviour> ();
			if (enemy && !enemy.isDead) {
				// An enemy hit from out of its sight goes looking where the player is.
				if (!enemy.isPlayerSeen) {
					enemy.ForceAggro (GameObject.FindWithTag ("Player").transform.position);
				}
				enemy.GetDamage (damage, throwBack, stun, true);
				isSpent = true;
				Destroy (gameObject);
			}
		}
	}
}
