/*
 * Each LateUpdate places the camera distance units behind Unit along world -Z and eases its height
 * toward the unit's height plus height. It then aims at the unit and applies a random shake, whose
 * strength other scripts set through the static shake value.
 */
using UnityEngine;

public class CamFollow : MonoBehaviour {

	public GameObject Unit;
	public float height = 5.0f;
	public float heightDamping = 2.0f;
	public float rotationDamping = 3.0f;
	public float distance = 10.0f;
	private float wantedRotationAngleY;
	private float wantedHeight;
	private float currentRotationAngleY;
	private float currentRotationAngleX;
	private float currentRotationAngleZ;
	private float currentHeight;

	public float shakeAmount = 0.7f;
	public float decreaseFactor = 1.0f;
	public static float shake = 0;
	
	// Use this for initialization
	void Start () {
	
	}
	

	void LateUpdate () {

		if (!Unit) {
			return;
		}


		wantedRotationAngleY = Unit.transform.eulerAngles.y;
		wantedHeight = Unit.transform.position.y + height;
		

		currentRotationAngleY = transform.eulerAngles.y;
		currentHeight = transform.position.y;
		// Y is forced to 0 and X and Z stay at their default 0, so the offset rotation is identity
		// and the camera does not orbit when the unit turns.
		currentRotationAngleY = 0;

		currentHeight = Mathf.Lerp(currentHeight, wantedHeight, heightDamping * Time.deltaTime);
	

		Quaternion currentRotation = Quaternion.Euler(currentRotationAngleX, currentRotationAngleY, currentRotationAngleZ);

		transform.position = Unit.transform.position;
		transform.position -= currentRotation * Vector3.forward * distance;
		
		transform.position = new Vector3(transform.position.x, currentHeight, transform.position.z);

		transform.LookAt (Unit.transform);

		Shaking ();
	}

	void Shaking()
	{
		if (shake > 0) {
				
			transform.localPosition = transform.position + Random.insideUnitSphere * shakeAmount;
			// With decreaseFactor 1, a shake of 1 fades out in about one second.
			shake -=  Time.deltaTime * decreaseFactor;
				
		  } else {
			shake= 0;
		}

	}
}
