/*
 * Drives an enemy that chases the object tagged Hero with a NavMeshAgent and halts when Hero.End
 * is set. Each Bullet trigger hit costs it one life and flashes its model, and when Life reaches
 * zero it destroys itself and adds 100 to Hero.Score.
 */
using UnityEngine;
using System.Collections;

public class ArcadeScript : MonoBehaviour {

	public int Life = 3;

	public GameObject Explosion;
	public GameObject ExplosionSFX;

	public GameObject Model;

	private Material modelMaterial;
	public Material touchedMaterial;

	private NavMeshAgent agent;

	private GameObject target;

	private bool isTouched;

	public GameObject DamageSFX;
	
	// Use this for initialization
	void Start () {
		// Caches the original material so Damaged can put it back after the 0.1 second flash.
		modelMaterial = Model.GetComponent<Renderer> ().material;
		isTouched = false;
		target = GameObject.FindGameObjectWithTag("Hero");
		agent = GetComponent<NavMeshAgent> ();
	}
	
	// Update is called once per frame
	void Update () {
		if (Hero.End == true) {
			agent.speed = 0;
			return;
		}
		agent.SetDestination(target.transform.position);
	}

	IEnumerator BulletExplosion(GameObject obj) {
		Instantiate(Explosion, obj.transform.position, Quaternion.identity);
		yield return null;
	}
	
	IEnumerator Damaged()
	{
		Instantiate(DamageSFX, transform.position, Quaternion.identity);
		isTouched = true;
		Model.GetComponent<Renderer> ().material = touchedMaterial;
		yield return new WaitForSeconds(0.1f);
		Model.GetComponent<Renderer> ().material = modelMaterial;
		isTouched = false;
	}

	void OnTriggerEnter(Collider other) {
		if (other.gameObject.CompareTag ("Bullet")) {
			StartCoroutine(BulletExplosion(other.gameObject));
			Destroy (other.gameObject); 

			// isTouched only gates the flash; Life still drops on every bullet, so three quick
			// hits kill an enemy with Life 3.
			if(!isTouched)
			{
				StartCoroutine(Damaged());
			}
		
			Life--;
			if (Life == 0) {
				Destroy (gameObject);
				Hero.Score+= 100;
				StartCoroutine(BulletExplosion(other.gameObject));
			}
		}
	}
}
