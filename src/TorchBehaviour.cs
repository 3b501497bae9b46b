using UnityEngine;

public class TorchBehaviour : MonoBehaviour
{
	// Puts the torch out; the next level destroys it.
	public void Clean ()
	{
		transform.FindChild ("Flame").gameObject.SetActive (false);
	}
}
