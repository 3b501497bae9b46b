using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A tooltip (menu or HUD): a title and a description shown at a screen position.
/// </summary>
public class TooltipView : MonoBehaviour
{
	public void ShowTooltip (string text, string description, Vector3 position)
	{
		gameObject.SetActive (true);
		transform.FindChild ("TooltipText").GetComponent<Text> ().text = text;
		transform.FindChild ("TooltipDescription").GetComponent<Text> ().text = description;
		transform.position = position;
	}

	public void HideTooltip ()
	{
		gameObject.SetActive (false);
	}
}
