using UnityEngine;

/// <summary>
/// The gamepad buttons and the right stick, read through Input.
/// </summary>
public static class GamepadHelper
{

	public static bool ZoomOut ()
	{
		return Input.GetKeyDown (KeyCode.JoystickButton4);
	}

	public static bool ZoomIn ()
	{
		return Input.GetKeyUp (KeyCode.JoystickButton4);
	}

	public static bool Start ()
	{
		return Input.GetKeyUp (KeyCode.JoystickButton7);
	}

	public static bool DrinkPotion ()
	{
		return Input.GetKeyDown (KeyCode.JoystickButton3);
	}

	public static bool Charge ()
	{
		return Input.GetKey (KeyCode.JoystickButton5);
	}

	public static bool SecondaryCharge ()
	{
		return Input.GetKey (KeyCode.JoystickButton2);
	}

	public static bool Interact ()
	{
		return Input.GetKeyDown (KeyCode.JoystickButton0);
	}

	// The right stick; inside the 0.2 dead zone it gives a zero vector, so the mouse aims.
	public static Vector3 GetAim ()
	{
		Vector3 aim = new Vector3 (Input.GetAxis ("RightStickX"), Input.GetAxis ("RightStickY"), 0);
		if (aim.magnitude < 0.2f)
			return Vector3.zero;
		return aim;
	}
}
