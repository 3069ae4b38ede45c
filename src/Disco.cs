/*
 * Endlessly cycles this renderer's material colour: it eases to white, then to the next of five
 * colours in the order blue, yellow, green, the case 4 colour and red, and repeats.
 */
using UnityEngine;
using System.Collections;

public class Disco : MonoBehaviour {

	private int colorIndex;
	private Material mat;

	// Use this for initialization
	void Start () {
		colorIndex = 0;
		mat = GetComponent<Renderer> ().material;
		StartCoroutine (ColorSwap ());
	}

	// Update is called once per frame
	void Update () {
	
	}

	IEnumerator ColorSwap()
	{
		while (true) {
			while (mat.color != Color.white) {
				// t is ten times the frame time, so at 60 fps each step closes about a sixth of
				// the remaining gap.
				mat.color = Color.LerpUnclamped(mat.color, Color.white, 10.0f *Time.deltaTime) ;
				yield return null;
			}
			// Cycles the five colours in order.
			colorIndex = ((colorIndex+1)%5);
			Color nextColor = Color.gray;
			Debug.Log(colorIndex);
			switch(colorIndex)
			{
			case 4 : nextColor = new Color(0.9f, 0, 0.9f); break;
			case 3 : nextColor = Color.green; break;
			case 2 : nextColor = Color.yellow; break;
			case 1 : nextColor = Color.blue; break;
			case 0 : nextColor = Color.red; break;
			}
			while (mat.color != nextColor) {
				mat.color = Color.Lerp(mat.color, nextColor, 10.0f *Time.deltaTime);
				yield return null;
			}
			yield return null;
		}
	}
}
