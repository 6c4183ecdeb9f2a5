/*
 * Restarts the TweenAlpha from its beginning when the object starts, and hides the object on
 * OnFadeOut.
 */
using UnityEngine;

public class interphone : MonoBehaviour {

	private TweenAlpha interphone_ta;

	// Use this for initialization
	void Start () {
		interphone_ta = transform.GetComponent<TweenAlpha> ();
		OnFadeIn ();
	}

	void OnFadeIn(){
		gameObject.SetActive (true);
		interphone_ta.enabled = true;
		interphone_ta.ResetToBeginning ();
	}

	public void OnFadeOut(){
		gameObject.SetActive (false);
	}
}
