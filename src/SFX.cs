/*
 * Plays one clip picked at random from Sounds, then destroys its object once that clip's length
 * has elapsed.
 */
using UnityEngine;

public class SFX : MonoBehaviour {

	//Sound list
	public AudioClip[] Sounds;

	// Use this for initialization
	void Start () {

		int rand = Random.RandomRange (0, Sounds.Length);
		GetComponent<AudioSource> ().clip = Sounds [rand];
		GetComponent<AudioSource> ().Play ();
		Destroy (gameObject, GetComponent<AudioSource> ().clip.length);
	}
}
