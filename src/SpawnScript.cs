/*
 * Spawns chasing enemies and ground traps on timers until Hero.End is set, and each enemy spawn
 * makes later enemies come sooner and move faster.
 */
using UnityEngine;

public class SpawnScript : MonoBehaviour {

	public GameObject ArcadeEnemy;
	private float spawnEnemyTime;
	public float speed = 5.0f;
	public float speedMax = 10.0f;
	public float speedIncrease = 0.2f;
	public float spawnEnemyTimer = 5.0f;
	public float spawnEnemyTimerMin = 1.0f;
	public float spawnEnemyDecrease = 0.2f;

	public GameObject Trap;
	private float spawnTrapTime;
	public float spawnTrapTimer = 5.0f;
	public float spawnTrapX = 16.0f;
	public float spawnTrapY = -1.15f;
	public float spawnTrapZ = 7.0f;
	public float nbTrapMax = 20.0f;
	private float nbTrap;
	
	// Use this for initialization
	void Start () {
		spawnEnemyTime = 0.0f;
		spawnTrapTime = 0.0f;
		nbTrap = 0.0f;
	}
	
	// Update is called once per frame
	void Update () {
		if (Hero.End == true) {
			return;
		}
		SpawnEnemy ();
		SpawnTrap ();
	
	}

	void SpawnEnemy()
	{
		spawnEnemyTime += Time.deltaTime;
		if (spawnEnemyTime >= spawnEnemyTimer) {
			// rand is 0 or 1, so enemies appear at x -35 or 35 with equal odds, and z is an
			// integer from -7 to 6.
			int rand = Random.RandomRange(0, 2);
			float x = 0.0f;
			if(rand > 0.5f)
			{
				x = 35;
			}
			else
			{
				x = -35;
			}
				
			float z = Random.RandomRange(-7, 7);
			GameObject enemy = Instantiate (ArcadeEnemy, new Vector3(x, 1.4f, z), Quaternion.identity) as GameObject;
			enemy.GetComponent<NavMeshAgent>().speed = speed;
			spawnEnemyTime = 0;
			// Starting from an interval of 5 seconds and a speed of 5, about 20 spawns bring the
			// interval down to 1 and about 25 bring the speed up to 10. Each limit is checked
			// before its step, so a value can pass its limit by one step.
			if(spawnEnemyTimer > spawnEnemyTimerMin){
				spawnEnemyTimer -= spawnEnemyDecrease;
			}
			if(speed < speedMax){
				speed += speedIncrease;
			}
		}
	}

	void SpawnTrap()
	{
		if(nbTrap >= nbTrapMax)
		{
			return;
		}
		spawnTrapTime += Time.deltaTime;
		if (spawnTrapTime >= spawnTrapTimer) {
			Vector3 rand = new Vector3(Random.RandomRange(-spawnTrapX, spawnTrapX), 20.0f, Random.RandomRange(-spawnTrapZ, spawnTrapZ));
			RaycastHit hit; 
			// A trap is placed only where a downward ray from height 20 first hits Ground;
			// otherwise the timer is not reset, so a new point is tried on the next frame.
			if (Physics.Raycast(rand, -Vector3.up, out hit, 100) && hit.collider.gameObject.CompareTag("Ground")) {
				Instantiate(Trap, new Vector3(rand.x, spawnTrapY, rand.z), Quaternion.identity);
				nbTrap++;
				spawnTrapTime = 0;
			}
		}
	}
}
