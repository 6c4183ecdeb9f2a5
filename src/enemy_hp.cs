/*
 * Keeps an HP bar over the player's Head child, placing it each frame at the head's screen
 * position on the UI plane and scaling it against the distance measured at Start.
 */
using UnityEngine;

public class enemy_hp : MonoBehaviour {

	private UILabel EnemyLevel;
	private UILabel EnemyName;
	
	public Transform player;
	public Transform hp;

	private float distance;

	Transform Head;

	// Use this for initialization
	void Start ()
	{
		EnemyLevel = transform.Find("label_enemylevel").GetComponent<UILabel>();
		EnemyName = transform.Find("label_enemyname").GetComponent<UILabel>();
		
		Head = player.Find("Head");
		distance = Vector3.Distance(Head.position, Camera.main.transform.position);

		Info();
	}

	public void Info () {
		EnemyLevel.text = "Lv??";
		EnemyName.text = "enemy??";
		GetComponent<UISlider>().value = 1f;
	}

	// Update is called once per frame
	void Update () {

		// Scale is start distance over current distance: 10 at start and 20 now gives 0.5.
		float scale = distance / Vector3.Distance(Head.position, Camera.main.transform.position);
		hp.position = WorldToUI(Head.position);
		hp.localScale = Vector3.one * scale;

		// W and S move the player one unit per frame along its own forward axis.
		if (Input.GetKey(KeyCode.W))
		{
			player.Translate(Vector3.forward);
		}

		if (Input.GetKey(KeyCode.S))
		{
			player.Translate(Vector3.back);
		}
	}

	public static Vector3 WorldToUI(Vector3 pos)
	{
		Vector3 screenPos = Camera.main.WorldToScreenPoint(pos);
		Vector3 viewPos = UICamera.mainCamera.ScreenToWorldPoint(screenPos);

		viewPos.z = 0;
		return viewPos;
	}
}
