using UnityEngine;
using System.Collections;

public class Disco : MonoBehaviour {

	private int rand;
	private Material mat;

	// Use this for initialization
	void Start () {
		rand = 0;
		mat = GetComponent<Renderer> ().material;
		StartCoroutine (ColorSwap ());
	}

	// Update is called once per frame
	void Update () {
	
	}

	IEnumerator ColorSwap()
	{
		while (true) {
			// LerpUnclamped with a step of 10 * deltaTime overshoots when that exceeds 1, so exact
			// equality with white may take many frames.
			while (mat.color != Color.white) {
				mat.color = Color.LerpUnclamped(mat.color, Color.white, 10.0f *Time.deltaTime) ;
				yield return null;
			}
			// Cycles the five colours in order rather than at random.
			rand = ((rand+1)%5);
			Color randColor = Color.gray;
			Debug.Log(rand);
			switch(rand)
			{
			case 4 : randColor = new Color(0.9f, 0, 0.9f); break;
			case 3 : randColor = Color.green; break;
			case 2 : randColor = Color.yellow; break;
			case 1 : randColor = Color.blue; break;
			case 0 : randColor = Color.red; break;
			}
			while (mat.color != randColor) {
				// Color.Lerp approaches but relies on float rounding and Color's approximate
				// equality to end the loop.
				mat.color = Color.Lerp(mat.color, randColor, 10.0f *Time.deltaTime);
				yield return null;
			}
			yield return null;
		}
	}
}
