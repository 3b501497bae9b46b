using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ShowTooltip : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler {
	public string text;
	public string description;
	public bool isInMenu;

	// Start shows a tool tip.
	public void OnPointerEnter(PointerEventData eventData) {
		// No tips in interface.
		if (!isInMenu && !MainMenu.Instance.isPaused) { return; }

		if (text != string.Empty) {
			// The tooltip sits 20 pixels below the pointer.
			Vector3 positionName = eventData.position + new Vector2(0, -20);
			StartHover(positionName);
		}
	}
	
	// Turn of tool tip.
	public void OnPointerExit(PointerEventData eventData) {
		StopHover();
	}
	
	// Start the Hover
	void StartHover(Vector3 positionName) {
		MainMenu.Instance.GetTooltip(isInMenu).ShowTooltip(text, description, positionName);
	}
	
	// Shut down the Hover
	void StopHover() {
		MainMenu.Instance.GetTooltip(isInMenu).HideTooltip();
	}
}
