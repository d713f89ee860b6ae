/*
 * An enemy that moves toward its shaman each frame and dies when a shaman's direction list
 * contains its own sequence as a contiguous run. setData must be called after spawning to set the
 * target, id, sequence and speed, and to build the child container that shows the sequence. Each
 * enabled instance listens to ShamanScript.OnListUpdated. A match raises matches, then EnemyDied,
 * and destroys the enemy, while touching a Shaman-tagged collider raises OnGameEnd.
 */
using UnityEngine;
using System.Collections.Generic;

public class DemonScript : MonoBehaviour {

	public delegate void EndGame ();
	public static event EndGame OnGameEnd;

	public delegate void EnemyDeath (int enemyId);
	public static event EnemyDeath EnemyDied;

	public delegate void firstMatch (int firstMatch, int enemyComboSize, int shamanId);
	public static event firstMatch matches;

	public GameObject target;
	public float speed = 1.0f;
	private int id;
	private bool died;
	private string comboText;

	List<Direction> movesList, enemy;
	DirectionContainerScript container;

	void OnEnable () {
		movesList = null;
		enemy = new List<Direction>();
		ShamanScript.OnListUpdated += ShamanScript_OnListUpdated;
	}

	private void OnDisable()
	{
		ShamanScript.OnListUpdated -= ShamanScript_OnListUpdated;
	}

	void ShamanScript_OnListUpdated (List<Direction> directionList, int shamanId)
	{
		movesList = directionList;
		if (movesList != null) {
			Kill (movesList, enemy, shamanId);
			if(died){
				Debug.Log("Enemy GG");
			}
		}
	}

	void Update () {
		transform.position = Vector3.MoveTowards(transform.position, target.transform.position, speed * Time.deltaTime);
	}

	public void setData(int id, GameObject shaman, List<Direction> enemy, float speed)
	{
		target = shaman;
		this.id = id;
		this.enemy = enemy;
		this.speed = speed;
		CreateDirectionObjects ();
    }

	void CreateDirectionObjects ()
	{
		container = Instantiate (GlobalObjects.directionContainerPrefab, Vector3.zero, Quaternion.identity);
		container.transform.SetParent (transform);
		container.transform.localPosition = Vector3.back;

		foreach (var item in enemy) {
			container.AddDirection (item);
		}
	}

	/// <summary>
	/// Slides the enemy sequence along combo at each start i from 0 to shamanSize - enemySize and
	/// stops at the first full match. For example, a combo of 5 and an enemy of 3 checks starts 0,
	/// 1 and 2. An empty enemy list matches at 0.
	/// </summary>
	public void Kill(List<Direction> combo, List<Direction> enemy, int shamanId){
		int enemySize = enemy.Count;
		int shamanSize = combo.Count;
		died = false;

		if (shamanSize >= enemySize) {
			for (int i = 0; i < shamanSize - enemySize + 1; i++) {
				int j;
				for(j = 0; j < enemySize; j ++){
					if(combo[i+j] != enemy[j]){
						break;
					}
				}
				// j reaches enemySize only when no element differed.
				if(j == enemySize){
					died = true;
					Debug.Log("first match: " + i + "size: " + enemySize);
					if(matches != null)
						matches(i, enemySize, shamanId);
					break;
				}
			}
		}

		if(died) {
			if(EnemyDied != null)
				EnemyDied(id);	
			// Destroy waits for the frame's end, so this stops another shaman's list from killing it again.
			enabled = false;
			Destroy(container.gameObject);
			Destroy(gameObject);
		}
	}

	void OnTriggerEnter2D(Collider2D coll)
	{
		if(coll.gameObject.tag.Equals("Shaman"))
		{
			Debug.Log("End Game!!!!!!!");
			if(OnGameEnd != null)
				OnGameEnd();
			// Disabling stops Update, so the enemy halts, and OnDisable unsubscribes it from list
			// updates.
			enabled = false;
		}
	}
}
