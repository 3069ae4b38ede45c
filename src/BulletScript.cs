/*
 * Moves a projectile along its local forward axis at Speed units per second and pauses while
 * Hero.End is set. It removes itself after three seconds or on touching Ground or Wall, where it
 * spawns an explosion.
 */
using UnityEngine;
using System.Collections;

public class BulletScript : MonoBehaviour {
	
	public GameObject Explosion;

	public float Speed = 20;

	public float Damage = 1;
	
	// Use this for initialization
	void Start () {
	
		Destroy (gameObject, 3);
	}
	
	// Update is called once per frame
	void Update () {	
		if (Hero.End == true) {
						return;
				}

		transform.Translate (Vector3.forward * Speed * Time.deltaTime);
	}

	void OnTriggerEnter(Collider other) {

		if (other.gameObject.CompareTag ("Ground") || other.gameObject.CompareTag ("Wall")) {
			StartCoroutine(BulletExplosion ());
		}
	}

	IEnumerator BulletExplosion()
	{
		Destroy (gameObject);
		Instantiate (Explosion, transform.position, Quaternion.identity);
		yield return null;
	}
}
