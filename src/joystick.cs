using UnityEngine;

/// <summary>
/// The on-screen stick: while pressed, it raises On_JoystickHolding every frame with its name and
/// its axis, the touch's offset from the stick's centre over radius, at most 1 long.
/// </summary>
public class joystick : MonoBehaviour {
	public delegate void JoystickHoldingHandler (joystick joy_stick);
	public static event JoystickHoldingHandler On_JoystickHolding;

	public string JoystickName;
	public float radius = 100f;
	public Vector2 JoystickAxis;
	UICamera.MouseOrTouch touch;

	void OnPress (bool isPress) {
		touch = isPress ? UICamera.currentTouch : null;
		JoystickAxis = Vector2.zero;
	}

	void Update () {
		if (touch == null)
			return;
		Vector2 center = UICamera.mainCamera.WorldToScreenPoint(transform.position);
		JoystickAxis = (touch.pos - center) / radius;
		if (JoystickAxis.magnitude > 1)
			JoystickAxis /= JoystickAxis.magnitude;
		if (On_JoystickHolding != null)
			On_JoystickHolding(this);
	}
}
