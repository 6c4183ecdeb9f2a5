using UnityEngine;

public class GuideBgTigger : MonoBehaviour {

    // Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
    /// <summary>
    /// Fires the onClick handlers on press-down instead of release. It needs onClick to be
    /// assigned, or the call throws.
    /// </summary>
    void OnPress(bool isPressed)
    {
        if (isPressed)
        {
            UIEventListener.Get(this.gameObject).onClick(this.gameObject);
        }
    }
}
