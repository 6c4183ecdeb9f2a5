using UnityEngine;

public class task_sign : MonoBehaviour {
	
	public Transform taskobject;
	public Transform UI_tasksign;
	
	private float distance;
	
	Transform taskobject_head;
	
	// Use this for initialization
	void Start () {
		taskobject_head = taskobject.Find("");
		distance = Vector3.Distance(taskobject_head.position, Camera.main.transform.position);
	}
	
	// Update is called once per frame
	void Update () {
		
		// Same scaling as the enemy label. With 10 units at start and 5 now, the sign shows at
		// double size.
		float scale = distance / Vector3.Distance(taskobject_head.position, Camera.main.transform.position);
		UI_tasksign.position = WorldToUI(taskobject_head.position);
		UI_tasksign.localScale = scale*Vector3.one;
	}
	
	public static Vector3 WorldToUI(Vector3 pos)
	{
		Vector3 screenPos = Camera.main.WorldToScreenPoint(pos);
		// Goes back through the UI camera, UICamera.mainCamera. z is zeroed to keep the sign on the
		// UI plane.
		Vector3 viewPos = UICamera.mainCamera.ScreenToWorldPoint(screenPos);
		
		viewPos.z = 0;
		return viewPos;
	}
}
