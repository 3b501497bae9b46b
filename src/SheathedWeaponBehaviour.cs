/*
 * At Start, sets the child "sprite" renderer to spritesPerGrade[grade], so grade must be a valid
 * index.
 */
using UnityEngine;

public class SheathedWeaponBehaviour : MonoBehaviour
{
	public Sprite[] spritesPerGrade;

	public int grade;

	#region Unity methods
	private void Start()
	{
		transform.FindChild("sprite").gameObject.GetComponent<SpriteRenderer>().sprite = spritesPerGrade[grade];
	}
	#endregion
}
