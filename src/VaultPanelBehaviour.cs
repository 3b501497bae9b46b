/*
 * A panel that, once launched, stays at least minimalDuration seconds and then closes through
 * MainMenu.HideVaultPanel on space, held mouse button, gamepad interact or charge, or as soon as
 * the player moves away from where they stood on the first frame closing was allowed. Nothing
 * happens while no object tagged Player exists.
 */
using UnityEngine;
using UnityEngine.UI;

public class VaultPanelBehaviour : MonoBehaviour {

	// Variables

	private Vector3 startPlayerPosition;
	public float minimalDuration;
	private float launchedTS;
	private bool isShown;
	/// <summary>
	/// Cleared on each close so the next showing records a fresh start position.
	/// </summary>
	private bool positionRecorded;

	// Methods

	public void Launch() {
		launchedTS = Time.time;
		isShown = true;
	}

	public void Update() {
		if (!isShown || Time.time < launchedTS + minimalDuration || !GameObject.FindWithTag("Player")) { return; }
		if (!positionRecorded) {
			startPlayerPosition = GameObject.FindWithTag("Player").transform.position;
			positionRecorded = true;
		}

		// Exit on space, click or interact.
		if (Input.GetKeyDown(KeyCode.Space) || GamepadHelper.Interact() || Input.GetKey(KeyCode.Mouse0) || GamepadHelper.Charge()) {
			positionRecorded = false;
			MainMenu.Instance.HideVaultPanel();
			isShown = false;
		}

		// Exit if player has moved.
		if (GameObject.FindWithTag("Player").transform.position != startPlayerPosition) {
			positionRecorded = false;
			MainMenu.Instance.HideVaultPanel();
			isShown = false;
		}
	}
}
