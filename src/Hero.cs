/*
 * Controls the player: it moves a CharacterController from input, turns to face left or right,
 * fires spreads of bullets, loses life on trigger contact and submits the score when life runs
 * out. It shares state with the other scripts through the static Score, which enemies add to, and
 * End, which freezes enemies, bullets and spawning. Each time ammo runs out, initWeapon waits and
 * then re-rolls every weapon stat at random. Shooting is blocked while the hero is turning, and
 * turning is blocked while attacking.
 */
using UnityEngine;
using System.Collections;
using GameJolt;
using GameJolt.API;

public class Hero : MonoBehaviour {

	public static int Score;
	public int Life = 5;

	private CharacterController controller;

	/// <summary>
	/// The first empty magazine reloads with no wait and no error sound; later ones wait one
	/// second.
	/// </summary>
	public bool first = true;

	public GameObject Explosion;
	public GameObject GameOverText;

	public GameObject[] LifeSprites;
	public GameObject MunitionsTextWhite;
	public GameObject MunitionsTextBlack;
	public GameObject ScoreTextWhite;
	public GameObject ScoreTextBlack;
	
	private bool isAttacking;
	private bool inAir;
	private bool isRotating;

	private bool isTouched;
	private bool isReloading;


	public float speed = 3.0f;
	public float jumpSpeed = 8.0f;
	public float gravity = 20.0f;
	public GameObject Sprite;

	private Vector3 moveDirection = Vector3.zero;
	private Vector3 lookDirection = Vector3.zero;
	private Vector3 heading = Vector3.right;

	//Animator
	private Animator animator;

	//SFX
	public GameObject LevelUp;
	public GameObject JumpSFX;
	public GameObject JumpEndSFX;

	[Header("Weapon Parameters")]
	public float AimValue = 5.0f;
	public GameObject Bullet;
	public int munition = 10;
	public float reloadTime = 0.5f;
	private float reload;
	public int nbBullet = 1;
	public float speedBullet = 20.0f;
	private bool hasShoot;

	public GameObject GunLoadedSFX;
	public GameObject GunErrorSFX;
	public GameObject ShootSFX;
	public GameObject DeathSFX;
	public GameObject DamageSFX;

	/// <summary>
	/// Statics outlive a scene reload, so Start clears End again after Restart reloads the level.
	/// </summary>
	public static bool End = false;

	// Use this for initialization
	void Start () {
		End = false;
		GameOverText.SetActive (false);
		animator = GetComponent<Animator>();
		isAttacking = false;
		inAir = false;
		isRotating = false;
		hasShoot = false;
		isTouched = false;
		isReloading = false;
		// Starting the timer at reloadTime lets the first shot fire at once.
		reload = reloadTime;
	}
	
	// Update is called once per frame
	void Update ()
	{

		ScoreTextWhite.GetComponent<TextMesh> ().text = "Score\n" + Score.ToString ();
		ScoreTextBlack.GetComponent<TextMesh> ().text = "Score\n" + Score.ToString ();
		MunitionsTextWhite.GetComponent<TextMesh> ().text = "Ammos\n" + munition.ToString ();
		MunitionsTextBlack.GetComponent<TextMesh> ().text = "Ammos\n" + munition.ToString ();

		// This is checked before the End test, so the level can be restarted after game over.
		if (Input.GetButtonDown ("Restart")) {
			Application.LoadLevel(0);
		}

		if (End == true) {
						if(GameOverText.activeSelf == false){
							GameOverText.SetActive(true);
						}
						return;
				}

		reload += Time.deltaTime;


		// isReloading stops a second initWeapon from starting while one is still waiting.
		if (munition <= 0 && isReloading == false) {
			StartCoroutine(initWeapon());
		}

		// Holding Shoot starts Shoot every frame, and the reload timer inside it limits the real
		// rate of fire.
		if (isRotating == false && munition > 0) {
						if (Input.GetButton ("Shoot")) {
								isAttacking = true;
								StartCoroutine (Shoot ());
						} else {
								isAttacking = false;
								hasShoot = false;
						}
				}

		if (munition <= 0 && Input.GetButtonDown ("Shoot")) {
						Instantiate(GunErrorSFX, transform.position, Quaternion.identity);
		}

		Move ();
		Look ();
	}

	void Move()
	{
		controller = GetComponent<CharacterController> ();


		if (controller.isGrounded) {
			// Input is rebuilt only on the ground, so in the air the last horizontal motion and
			// the growing downward speed carry over; normalising keeps diagonal movement from
			// being faster.
			moveDirection = new Vector3 (Input.GetAxis("Horizontal"), 0, Input.GetAxis("Vertical"));
			moveDirection.Normalize();
			moveDirection *= speed;
			moveDirection.y = 0;
			if (Input.GetButtonDown ("Jump")) {
				Instantiate(JumpSFX, transform.position, Quaternion.identity);
				moveDirection.y = jumpSpeed;
			}
			// inAir is set on the airborne branch, so the landing sound plays once, on the first
			// grounded frame.
			if(inAir == true)
			{
				Instantiate(JumpEndSFX, transform.position, Quaternion.identity);
				inAir = false;
			}
			if(moveDirection != Vector3.zero && !GetComponent<AudioSource>().isPlaying)
			{
				GetComponent<AudioSource>().Play();
			}
			if(moveDirection == Vector3.zero && GetComponent<AudioSource>().isPlaying)
			{
				GetComponent<AudioSource>().Stop();
			}
			
		}
		else
		{
			if(GetComponent<AudioSource>().isPlaying)
			{
				GetComponent<AudioSource>().Stop();
			}
			inAir = true;
		}


		// On frames after a shot, one unit per second is added backward relative to the hero's
		// facing; in the air this adds up from frame to frame.
		if (hasShoot == true) {
			moveDirection += transform.TransformDirection(new Vector3(0, 0, -1));
		}
		moveDirection.y -= gravity * Time.deltaTime;
		controller.Move(moveDirection * Time.deltaTime);






		animator.SetFloat ("H_Velocity", Mathf.Abs (controller.velocity.x) + Mathf.Abs (controller.velocity.z));
		animator.SetFloat ("V_Velocity", controller.velocity.y);
		animator.SetBool ("Grounded", controller.isGrounded);

	}

	void Look()
	{
		if (isAttacking == true) {
			return;
		}

		lookDirection = new Vector3 (Input.GetAxis("Horizontal"), 0, Input.GetAxis("Vertical")).normalized;

		// Heading only changes with horizontal input, so the hero faces plus or minus X and keeps
		// its last side when only vertical input is given.
		if (lookDirection.x != 0) {
			heading = new Vector3 (lookDirection.x, 0, 0);
		}	

		Quaternion rot = Quaternion.LookRotation (heading);

		// At 1500 degrees per second a half turn takes 0.12 seconds, and during that time
		// isRotating keeps Update from shooting.
		if (Quaternion.Angle (transform.rotation, rot) > 0.01f) {
						transform.rotation = Quaternion.RotateTowards (transform.rotation, rot, 1500 * Time.deltaTime);
						isRotating = true;
				} else {
						transform.rotation = rot;
						isRotating = false;
				}
	}

	IEnumerator initWeapon()
	{
		float time = 0;
		if (first == false) {
			Instantiate (GunErrorSFX, transform.position, Quaternion.identity);
			time = 1;
		} else {
			first = false;
		}
		isAttacking = false;
		hasShoot = false;
		isReloading = true;
		yield return new WaitForSeconds(time);
		isReloading = false;
		Instantiate (GunLoadedSFX, transform.position, Quaternion.identity);
		GameObject levelup = Instantiate (LevelUp, transform.position, Quaternion.identity)as GameObject;
		levelup.transform.parent = transform;

		// Integer RandomRange excludes the maximum, so munition is 5 to 19, nbBullet 1 to 4,
		// AimValue 1 to 29 and speedBullet 5 to 29.
		AimValue = Random.RandomRange(1, 30);
		munition = Random.RandomRange(5, 20);
		reloadTime = Random.RandomRange(0.01f, 0.5f);
		nbBullet = Random.RandomRange(1, 5);
		speedBullet = Random.RandomRange(5, 30);

	}

	IEnumerator Shoot()
	{
		if (reload >= reloadTime) {
						// The loop runs nbBullet plus one times, so nbBullet 3 fires four bullets,
						// each yawed from the hero's heading by a random angle within plus or
						// minus AimValue.
						for (int i=0; i<=nbBullet; i++) {
								GameObject newBullet = Instantiate (Bullet, transform.TransformPoint (Vector3.forward + Vector3.up * -0.3f), Quaternion.identity)as GameObject;
								newBullet.GetComponent<BulletScript> ().Speed = speedBullet;
								newBullet.transform.eulerAngles += new Vector3 (0, Random.Range (-AimValue, AimValue) + transform.eulerAngles.y, 0);
						}
						Instantiate (ShootSFX, transform.position, Quaternion.identity);

						// One munition is spent per volley, whatever the bullet count.
						munition--;
						CamFollow.shake = 1;
						reload = 0;
						hasShoot = true;
		} else {
			hasShoot = false;
		}
		yield return null;
	}

	void OnTriggerEnter(Collider other) {

		if (End == true) {
						return;
				}

		if (other.gameObject.CompareTag ("EnemyAttack") && isTouched == false) {
			StartCoroutine(Damaged());
			Life--;
			// Life is decremented first, so the icon hidden is the one at the new value: going
			// from Life 5 to 4 hides LifeSprites[4].
			LifeSprites [Life].SetActive (false);
			Destroy (other.gameObject);
			StartCoroutine(BulletExplosion());
			if (Life == 0) {
				GamejoltScore ();
					Instantiate (DeathSFX, transform.position, Quaternion.identity);
					End = true;
					
				}
		}
		// Unlike EnemyAttack objects, traps are not destroyed, so they can hurt the hero again
		// once the invulnerability ends.
		if (other.gameObject.CompareTag ("Trap") && isTouched == false) {
			StartCoroutine(Damaged());
			Life--;
			LifeSprites [Life].SetActive (false);
			StartCoroutine(BulletExplosion());
			if (Life == 0) {
				GamejoltScore ();
				Instantiate (DeathSFX, transform.position, Quaternion.identity);
				End = true;
			}
		}
	}

	void GamejoltScore()
	{
		// Check if user is already authenticated on game jolt site.
		bool authenticated = Manager.Instance.CurrentUser != null;
		int score = Score;
		string scoreText = Score.ToString ();
		int tableID = 0;
		string extraData = string.Empty; 
		// Signed-in users post under their account and everyone else under the guest name; either
		// way the callback only logs the outcome.
		if(authenticated)
		{

			Scores.Add(score, scoreText, tableID, extraData, (bool success) =>
			           {
				Debug.Log(string.Format("Score Add {0}.", success ? "Successful" : "Failed" ));
			});
		} 
		else 
		{
			string guestName = "Guest"; 

			// Post score as a guest, with a specific table (optional)
			Scores.Add(score, scoreText, guestName, tableID, extraData, (bool success) =>
		    {
				Debug.Log(string.Format("Score Add {0}.", success ? "Successful" : "Failed" ));
			});
		
		}
	}

	IEnumerator BulletExplosion()
	{
		Instantiate (Explosion, transform.position, Quaternion.identity);
		yield return null;
	}

	/// <summary>
	/// The sprite flickers off and on three times at 0.1 second steps, which keeps isTouched set
	/// for 0.5 seconds; further hits are ignored during that window.
	/// </summary>
	IEnumerator Damaged()
	{
		CamFollow.shake = 1;
		Instantiate (DamageSFX, transform.position, Quaternion.identity);
		isTouched = true;
		Sprite.SetActive (false);
		yield return new WaitForSeconds(0.1f);
		Sprite.SetActive (true);
		yield return new WaitForSeconds(0.1f);
		Sprite.SetActive (false);
		yield return new WaitForSeconds(0.1f);
		Sprite.SetActive (true);
		yield return new WaitForSeconds(0.1f);
		Sprite.SetActive (false);
		yield return new WaitForSeconds(0.1f);
		Sprite.SetActive (true);
		isTouched = false;
	}
}
