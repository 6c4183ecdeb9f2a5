/*
 * Turns a drag on this widget into movement steps: OnPress captures the touch and its local start
 * point, and Update reports each step to DeltaCall until release clears the state.
 */
using UnityEngine;

public class cross_screen : MonoBehaviour {
	public delegate void DeltaHandleCall (GameObject go,Vector2 delta);
	public DeltaHandleCall DeltaCall;
	UICamera.MouseOrTouch touch;
	Vector3 firstVec;
	Vector3 intervalVec;
	bool isHolding = false;

	void OnPress(bool isPress){
		if(isPress){
			isHolding = true;
			if(touch==null){
				touch = UICamera.currentTouch;
				firstVec = UICamera.mainCamera.ScreenToWorldPoint(touch.pos);
				firstVec = transform.InverseTransformPoint(firstVec);
			}
		}
		else{
			isHolding = false;
			firstVec = Vector3.zero;
			intervalVec = Vector3.zero;
			touch = null;
		}
	}

	void Update () {
		if(isHolding==false)
			return;
		if(touch!=null && touch.dragged!=null){
			Vector3 newpos = UICamera.mainCamera.ScreenToWorldPoint(touch.pos);
			newpos = transform.InverseTransformPoint(newpos);
			float delte = (newpos-firstVec).magnitude;
			// Steps of 0.01 local units or less are not reported, but the point still advances so
			// they do not add up.
			if(delte>0.01f){
				intervalVec = newpos-firstVec;
				// Lerp clamps t to 1, and t here is never below 1, so the full step is kept.
				intervalVec = Vector3.Lerp(Vector3.zero,intervalVec,delte<1 ? 1 : delte);
				firstVec = newpos;
				if(DeltaCall!=null)
					DeltaCall(gameObject,intervalVec);
			}
			else
				firstVec = newpos;
		}
	}

	/// <summary>
	/// 设置按压状态 
	/// </summary>
	/// <param name="state"></param>
	public void SetHoldingState (bool state) 
	{
		isHolding = state;
	}
}
