/*
 * While enabled, turns and moves this object by the "move_joystick" axis, mapping axis x and y to
 * world x and z, scaled by speed and frame time.
 */
using UnityEngine;

public class joy_move : MonoBehaviour {
	
	public float speed = 5.0f;
	
	void OnEnable(){
		joystick.On_JoystickHolding += Joystick_On_JoystickHolding;
	}
	
	void OnDisable(){
		joystick.On_JoystickHolding -= Joystick_On_JoystickHolding;
	}
	
	void Joystick_On_JoystickHolding (joystick joy_stick) {
		if(joy_stick.JoystickName == "move_joystick"){
			transform.rotation = Quaternion.LookRotation(new Vector3(joy_stick.JoystickAxis.x,0,joy_stick.JoystickAxis.y));
			transform.Translate(new Vector3(joy_stick.JoystickAxis.x,0,joy_stick.JoystickAxis.y)*speed*Time.deltaTime, Space.World);
		}
	}
}
