/*
 * Fades the material alpha by one per second while growing the object, and destroys the object
 * once alpha reaches zero; a fully opaque start lasts one second.
 */
using UnityEngine;

public class Explosion : MonoBehaviour {

	private float scaleRate = 1;

	// Use this for initialization
	void Start () {
		scaleRate = Random.Range (5, 15);
	}
	
	// Update is called once per frame
	void Update () {
	
		float alpha = gameObject.GetComponent<Renderer> ().material.color.a;
		alpha = Mathf.MoveTowards(alpha, 0, Time.deltaTime);
		gameObject.GetComponent<Renderer> ().material.color = new Color (gameObject.GetComponent<Renderer> ().material.color.r, gameObject.GetComponent<Renderer> ().material.color.g, gameObject.GetComponent<Renderer> ().material.color.b, alpha);
		
		// The target is recomputed from the current scale every frame, so growth never settles;
		// scaleRate is an integer from 5 to 14.
		transform.localScale = Vector3.MoveTowards (transform.localScale, transform.localScale * scaleRate, Time.deltaTime * 10);
		
		if(alpha == 0)
		{
			Destroy(gameObject);
		}
	}
}
