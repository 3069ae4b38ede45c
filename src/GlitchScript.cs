/*
 * Runs a spawn-in sequence: a placeholder model grows to a random size while the collider stays
 * off. Once the placeholder is gone, an explosion appears, the real model is shown at that size
 * with its collider enabled, and its texture starts scrolling in fixed steps.
 */
using UnityEngine;
using System.Collections;

public class GlitchScript : MonoBehaviour {

	public GameObject beforeModel;
	public GameObject Model;
	public GameObject GlitchExplosion;
	public GameObject GlitchSFX;

	public float modelScaleMin = 2.0f;
	public float modelScaleMax = 5.0f;

	private float modelScale = 4.0f;
	public float growSpeed = 20;

	public float offsetMove = 0.125f;
	public float offsetDelay = 0.1f;

	// Use this for initialization
	void Start () {
		beforeModel.SetActive (true);
		Model.SetActive (false);
		modelScale = Random.RandomRange (modelScaleMin, modelScaleMax);
		GetComponent<BoxCollider> ().enabled = false;
		StartCoroutine (GlitchStart ());
	}
	
	// Update is called once per frame
	void Update () {

	}

	IEnumerator GlitchAnim()
	{
		while (true) {
			yield return new WaitForSeconds (offsetDelay);
			// With offsetMove 0.125 the horizontal offset takes eight steps to wrap from 0 back to
			// 0.
			Model.GetComponent<Renderer>().material.mainTextureOffset = new Vector2 ((Model.GetComponent<Renderer>().material.mainTextureOffset.x + offsetMove)% 1, 0);
		}
	}

	IEnumerator GlitchStart()
	{
		// The loop ends only after Destroy takes effect at the end of the frame and the destroyed
		// object tests false; the log line in that same frame can still read its scale.
		while (beforeModel) {
			if (beforeModel.transform.localScale.x < modelScale) {
				beforeModel.transform.localScale = Vector3.MoveTowards (beforeModel.transform.localScale, new Vector3 (modelScale, modelScale, modelScale), Time.deltaTime * growSpeed);
			} else {
				Destroy(beforeModel);
			}
			Debug.Log (beforeModel.transform.localScale);
			yield return null;
		}
		GameObject explosion = Instantiate (GlitchExplosion, transform.position, Quaternion.identity) as GameObject;
		explosion.transform.localScale = new Vector3 (modelScale, explosion.transform.localScale.y, modelScale);
		Model.SetActive (true);
		Model.transform.localScale = new Vector3 (modelScale, modelScale, modelScale);
		GetComponent<BoxCollider> ().enabled = true;
		StartCoroutine (GlitchAnim ());
		Instantiate (GlitchSFX, transform.position, Quaternion.identity);
	}
}
