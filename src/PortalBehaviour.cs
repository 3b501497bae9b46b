using UnityEngine;

/// <summary>
/// The level exit. While active, the player entering its trigger finishes the level, once until
/// the next Activate. The child "Light" shows whether it is open.
/// </summary>
public class PortalBehaviour : Singleton<PortalBehaviour>
{
	public bool isActive;
	bool isEntered;

	public void Activate ()
	{
		isActive = true;
		isEntered = false;
		transform.FindChild ("Light").gameObject.SetActive (true);
	}

	public void Deactivate ()
	{
		isActive = false;
		transform.FindChild ("Light").gameObject.SetActive (false);
	}

	void OnTriggerStay2D (Collider2D other)
	{
		if (isActive && !isEntered && other.gameObject.tag == "Player") {
			isEntered = true;
			GameController.Instance.FinishLevel ();
		}
	}
}
