using UnityEngine;

/// <summary>
/// A wall of the level; its sprite comes from the current tile set.
/// </summary>
public class LevelObjectBehaviour : MonoBehaviour
{
	// Tile set ids start at 1: id n shows tileSets[n - 1].
	public Sprite[] tileSets;

	public void ChangeTileSet (int id)
	{
		GetComponent<SpriteRenderer> ().sprite = tileSets [id - 1];
	}
}
