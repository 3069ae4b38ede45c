using System;
using System.Linq;
using GameJolt.API;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

// The scripts and the engine stand-in keep static state: each test starts from a fresh level 0,
// built by the example's Arena, and steps its own 1/60 s frames.
public class JobTests {

	readonly Hero hero;
	readonly SpawnScript spawner;

	public JobTests () {
		Input.buttons.Clear ();
		Input.axes.Clear ();
		Hero.Score = 0;
		CamFollow.shake = 0;
		Scores.Table.Clear ();
		Manager.Instance.CurrentUser = null;
		Arena.Load ();
		Run (1);
		hero = Find<Hero> ();
		spawner = Find<SpawnScript> ();
	}

	static void Run (int frames) {
		for (int i = 0; i < frames; i++)
			Engine.Step (1 / 60f);
	}

	static T Find<T> () => Engine.scene.Select (g => g.GetComponent<T> ()).First (c => c != null);
	static GameObject[] Named (string name) => Engine.scene.Where (g => g.name == name).ToArray ();
	static GameObject Spawn (GameObject prefab, Vector3 position) => Object.Instantiate (prefab, position, Quaternion.identity);

	void Hit () {
		Spawn (spawner.ArcadeEnemy, hero.transform.position);
		Run (1);
	}

	[Fact]
	public void HeroMovesTurnsAndJumps () {
		Input.axes["Horizontal"] = -1;
		Run (30);
		// 30 frames are 0.5 s, so moving 1.5 means 3 units a second; a yaw of 270 faces negative
		// x.
		Assert.Equal (-1.5f, hero.transform.position.x, 2);
		Assert.Equal (270f, hero.transform.eulerAngles.y, 1);
		Assert.True (hero.GetComponent<AudioSource> ().isPlaying);
		Input.axes.Clear ();
		Input.buttons.Add ("Jump");
		Run (1);
		Assert.True (hero.transform.position.y > -0.5f);
		Assert.Single (Named ("JumpSFX(Clone)"));
		Input.buttons.Clear ();
		Run (60);
		// Back on the ground: a centre of -0.5 is the ground top at -1.5 plus half the
		// controller's height of 2.
		Assert.Equal (-0.5f, hero.transform.position.y, 3);
		Assert.Single (Named ("JumpEndSFX(Clone)"));
		Assert.False (hero.GetComponent<AudioSource> ().isPlaying);
	}

	[Fact]
	public void HeroShootsSpreadBulletsAndRerollsTheWeapon () {
		// A press in the first frame after loading fires nothing (see
		// NoShotWhileTurningOrWithoutAmmo), so ten frames pass before Shoot is held.
		Run (10);
		Input.buttons.Add ("Shoot");
		Run (1);
		GameObject[] bullets = Named ("Bullet(Clone)");
		Assert.Equal (hero.nbBullet + 1, bullets.Length);
		Assert.NotEqual (bullets[0].transform.eulerAngles.y, bullets[1].transform.eulerAngles.y);
		Assert.InRange (bullets[0].transform.eulerAngles.y, 85, 95);
		Assert.Equal (9, hero.munition);
		Assert.True (CamFollow.shake > 0.9f && hero.transform.position.x < 0);
		Run (10);
		// Shoot held for ten more frames spends no ammo, so each shot needs a fresh press.
		Assert.Equal (9, hero.munition);

		Input.buttons.Clear ();
		// With one round left, the next shot empties the gun and rerolls it: a loaded sound plays,
		// a LevelUp effect is parented to the hero, and the gun gets 5 to 19 rounds.
		hero.munition = 1;
		Run (30);
		Input.buttons.Add ("Shoot");
		Run (1);
		Input.buttons.Clear ();
		Run (2);
		Assert.Single (Named ("GunLoadedSFX(Clone)"));
		Assert.Same (hero.transform, Assert.Single (Named ("LevelUp(Clone)")).transform.parent);
		Assert.InRange (hero.munition, 5, 19);

		Run (30);
		hero.munition = 0;
		Run (1);
		Assert.Single (Named ("GunErrorSFX(Clone)"));
		// Still empty 51 frames after the error and refilled by 71, so the refill comes between
		// about 0.85 s and 1.2 s.
		Run (50);
		Assert.Equal (0, hero.munition);
		Run (20);
		Assert.InRange (hero.munition, 5, 19);
	}

	[Fact]
	public void NoShotWhileTurningOrWithoutAmmo () {
		Input.buttons.Add ("Shoot");
		Run (1);
		Assert.Empty (Named ("Bullet(Clone)"));
		Input.buttons.Clear ();
		Run (10);
		hero.munition = 0;
		Input.buttons.Add ("Shoot");
		Run (1);
		Assert.Empty (Named ("Bullet(Clone)"));
		Assert.Single (Named ("GunErrorSFX(Clone)"));
	}

	[Fact]
	public void EnemiesAndTrapsHurtTheHeroUntilGameOverPostsAGuestScore () {
		// Spawned on the hero, the enemy overlaps it at once, so the next frame's trigger check
		// costs a life, hides the fifth life sprite, blanks the hero's sprite and removes the
		// enemy.
		GameObject enemy = Spawn (spawner.ArcadeEnemy, hero.transform.position);
		Run (1);
		Assert.Equal (4, hero.Life);
		Assert.False (hero.LifeSprites[4].activeSelf || hero.Sprite.activeSelf || enemy);
		Assert.True (CamFollow.shake > 0);
		Run (31);
		Assert.True (hero.Sprite.activeSelf);

		GameObject trap = Spawn (spawner.Trap, new Vector3 (0, -1.15f, 0));
		// The trap's collider starts off (see GlitchTrapGrowsThenRevealsItsModel), so the damage
		// lands within these 30 frames once it turns on, and the trap itself survives.
		Run (30);
		Assert.Equal (3, hero.Life);
		Assert.True (trap);

		Hero.Score = 300;
		// Each 31-frame pause outlasts the blinking, so the three hits take lives 3, 2 and 1 and
		// end the game.
		for (int i = 0; i < 3; i++) {
			Run (31);
			Hit ();
		}
		Assert.True (Hero.End);
		Assert.Single (Named ("DeathSFX(Clone)"));
		Run (1);
		Assert.True (hero.GameOverText.activeSelf);
		Score posted = Assert.Single (Scores.Table);
		Assert.Equal (("Guest", 300), (posted.UserName, posted.Value));
	}

	[Fact]
	public void GameOverPostsTheScoreForTheSignedInUser () {
		Manager.Instance.CurrentUser = new User ("Ada");
		Hero.Score = 700;
		hero.Life = 1;
		// With Life at 1, this single hit ends the game, and Ada's post is already in the table
		// after the one frame Hit runs.
		Hit ();
		Score posted = Assert.Single (Scores.Table);
		Assert.Equal (("Ada", 700, "700"), (posted.UserName, posted.Value, posted.Text));
	}

	[Fact]
	public void HeroIsInvulnerableWhileBlinking () {
		Hit ();
		GameObject second = Spawn (spawner.ArcadeEnemy, hero.transform.position);
		Run (20);
		Assert.Equal (4, hero.Life);
		Assert.True (second);
		Run (15);
		// The second enemy still overlaps the hero, but the engine sends OnTriggerEnter only when
		// a pair starts touching, so a fresh enemy is needed for a hit once blinking ends.
		Hit ();
		Assert.Equal (3, hero.Life);
	}

	[Fact]
	public void HudShowsScoreAndAmmo () {
		Hero.Score = 200;
		hero.munition = 7;
		Run (1);
		Assert.All (new[] { hero.ScoreTextWhite, hero.ScoreTextBlack }, t => Assert.Equal ("Score\n200", t.GetComponent<TextMesh> ().text));
		Assert.All (new[] { hero.MunitionsTextWhite, hero.MunitionsTextBlack }, t => Assert.Equal ("Ammos\n7", t.GetComponent<TextMesh> ().text));
	}

	[Fact]
	public void RestartBuildsAFreshArenaAndKeepsTheScore () {
		Spawn (spawner.ArcadeEnemy, new Vector3 (10, 0, 0));
		hero.munition = 3;
		Hero.Score = 500;
		Hero.End = true;
		Input.buttons.Add ("Restart");
		// Two frames: a level load runs at the end of a frame and the new scripts start in the
		// next, after which the old hero reads as destroyed while the static Score keeps 500.
		Run (2);
		Hero fresh = Find<Hero> ();
		Assert.False (hero || Hero.End);
		Assert.Empty (Named ("Enemy(Clone)"));
		Assert.Equal ((500, 10, 5), (Hero.Score, fresh.munition, fresh.LifeSprites.Count (s => s.activeSelf)));
	}

	[Fact]
	public void EnemyChasesFlashesAndDiesForAHundredPoints () {
		GameObject enemy = Spawn (spawner.ArcadeEnemy, new Vector3 (10, -0.5f, 0));
		enemy.GetComponent<NavMeshAgent> ().speed = 4;
		ArcadeScript arcade = enemy.GetComponent<ArcadeScript> ();
		Run (30);
		// At speed 4 for 0.5 s, the enemy closes from x = 10 to 8.
		Assert.Equal (8f, enemy.transform.position.x, 2);

		GameObject bullet = Spawn (hero.Bullet, enemy.transform.position);
		// Each bullet is a new collider pair, so each spawn triggers once: the first flashes the
		// model with touchedMaterial, and the third kills the enemy for 100 points.
		Run (1);
		Assert.False (bullet);
		Assert.Same (arcade.touchedMaterial, arcade.Model.GetComponent<Renderer> ().material);
		Run (7);
		Assert.NotSame (arcade.touchedMaterial, arcade.Model.GetComponent<Renderer> ().material);
		Spawn (hero.Bullet, enemy.transform.position);
		Run (1);
		Assert.True (enemy);
		Spawn (hero.Bullet, enemy.transform.position);
		Run (1);
		Assert.False (enemy);
		Assert.Equal (100, Hero.Score);
		Assert.NotEmpty (Named ("Explosion(Clone)"));
	}

	[Fact]
	public void BulletFliesExplodesOnWallsAndExpires () {
		GameObject bullet = Object.Instantiate (hero.Bullet, new Vector3 (30, 0, 0), Quaternion.Euler (0, 90, 0));
		Run (15);
		// 5 units in 15 frames (0.25 s) is 20 units a second, which brings it to the wall face at
		// x = 40 by frame 30.
		Assert.Equal (35f, bullet.transform.position.x, 2);
		Run (15);
		Assert.False (bullet);
		Assert.Single (Named ("Explosion(Clone)"));

		GameObject idle = Spawn (hero.Bullet, new Vector3 (0, 5, 0));
		idle.GetComponent<BulletScript> ().Speed = 0;
		// An unmoving bullet lasts past 170 frames (about 2.83 s) but not past 190 (about 3.17 s).
		Run (170);
		Assert.True (idle);
		Run (20);
		Assert.False (idle);
	}

	[Fact]
	public void NothingSpawnsOrMovesAfterTheGameEnds () {
		GameObject enemy = Spawn (spawner.ArcadeEnemy, new Vector3 (10, -0.5f, 0));
		GameObject bullet = Spawn (hero.Bullet, new Vector3 (-10, 0, 0));
		Hero.End = true;
		Run (60);
		Assert.True (enemy.transform.position == new Vector3 (10, -0.5f, 0) && bullet.transform.position == new Vector3 (-10, 0, 0));
		Run (300);
		// 300 frames pass with no new enemy, though the spawner test sees one by frame 302.
		Assert.Single (Named ("Enemy(Clone)"));
		Assert.Empty (Named ("Trap(Clone)"));
	}

	[Fact]
	public void CameraFollowsBehindTheHeroAndShakes () {
		Transform cam = Find<CamFollow> ().transform;
		hero.transform.position = new Vector3 (3, -0.5f, 2);
		Run (1);
		// The camera's x follows the hero's 3 and its z sits 10 behind the hero's 2; y starts low
		// and climbs to 4.5, five above the hero.
		Assert.Equal ((3f, -8f), (cam.position.x, cam.position.z));
		Assert.InRange (cam.position.y, 0.01f, 1);
		Run (300);
		Assert.Equal (4.5f, cam.position.y, 2);
		Assert.True ((cam.rotation * Vector3.forward - (hero.transform.position - cam.position).normalized).magnitude < 1e-3f);

		Vector3 still = cam.position;
		CamFollow.shake = 1;
		Run (1);
		// One frame with shake at 1 moves the camera by less than 0.7; 62 frames later shake is 0
		// and x and z are back over the hero.
		Assert.InRange ((cam.position - still).magnitude, 1e-6f, 0.7f);
		Run (61);
		Assert.Equal (0, CamFollow.shake);
		Assert.Equal ((3f, -8f), (cam.position.x, cam.position.z));
	}

	[Fact]
	public void DiscoCyclesThroughWhiteAndFiveColours () {
		Material material = Find<Disco> ().GetComponent<Renderer> ().material;
		Color[] cycle = { Color.blue, Color.white, Color.yellow, Color.white, Color.green, Color.white, new Color (0.9f, 0, 0.9f), Color.white, Color.red, Color.white, Color.blue };
		foreach (Color colour in cycle) {
			// Each colour gets up to 200 frames to arrive; Color == allows only a tiny difference.
			for (int frames = 0; material.color != colour && frames < 200; frames++)
				Run (1);
			Assert.True (material.color == colour);
		}
	}

	[Fact]
	public void ExplosionFadesGrowsAndRemovesItself () {
		GameObject explosion = Spawn (hero.Explosion, Vector3.zero);
		Run (30);
		// Alpha is 0.5 after 30 frames, which is half a second; the object is gone by 61 frames.
		Assert.Equal (0.5f, explosion.GetComponent<Renderer> ().material.color.a, 2);
		Assert.True (explosion.transform.localScale.x > 2);
		Run (31);
		Assert.False (explosion);
	}

	[Fact]
	public void GlitchTrapGrowsThenRevealsItsModel () {
		GlitchScript glitch = Spawn (spawner.Trap, new Vector3 (10, -1.15f, 0)).GetComponent<GlitchScript> ();
		Run (1);
		Assert.True (glitch.beforeModel.activeSelf);
		Assert.False (glitch.Model.activeSelf || glitch.GetComponent<BoxCollider> ().enabled);
		Run (30);
		Assert.False (glitch.beforeModel);
		float scale = glitch.Model.transform.localScale.x;
		Assert.InRange (scale, 2, 5);
		Assert.True (glitch.Model.activeSelf && glitch.GetComponent<BoxCollider> ().enabled);
		Vector3 explosion = Assert.Single (Named ("GlitchExplosion(Clone)")).transform.localScale;
		Assert.Equal (scale, explosion.z / explosion.y, 3);
		Assert.Single (Named ("GlitchSFX(Clone)"));
		Material material = glitch.Model.GetComponent<Renderer> ().material;
		float offset = material.mainTextureOffset.x;
		Run (12);
		Assert.NotEqual (offset, material.mainTextureOffset.x);
	}

	[Fact]
	public void SfxPlaysAClipThenRemovesItself () {
		GameObject sound = Spawn (hero.ShootSFX, Vector3.zero);
		Run (1);
		AudioSource source = sound.GetComponent<AudioSource> ();
		Assert.True (source.isPlaying);
		Assert.Same (sound.GetComponent<SFX> ().Sounds[0], source.clip);
		// The clip is 0.5 s, or 30 frames; the object is gone after 32 frames in all.
		Run (31);
		Assert.False (sound);
	}

	[Fact]
	public void SpawnerSendsFasterEnemiesSoonerAndDropsTrapsOnTheGround () {
		// 302 frames, just over 5 s, bring one enemy near a side wall (|x| 34 to 35) at speed 5
		// and one trap dropped to y = -1.15 within x ±16.
		spawner.nbTrapMax = 2;
		Run (302);
		GameObject enemy = Assert.Single (Named ("Enemy(Clone)"));
		Assert.InRange (Math.Abs (enemy.transform.position.x), 34, 35);
		Assert.Equal (5, enemy.GetComponent<NavMeshAgent> ().speed);
		Vector3 trap = Assert.Single (Named ("Trap(Clone)")).transform.position;
		Assert.Equal (-1.15f, trap.y);
		Assert.InRange (trap.x, -16, 16);

		// A tiny trap timer lets traps come fast, yet only 2 exist after 290 more frames, the cap
		// set above; the latest enemy is faster, at 5.2.
		spawner.spawnTrapTimer = 0.1f;
		Run (290);
		Assert.Equal (5.2f, Named ("Enemy(Clone)").Last ().GetComponent<NavMeshAgent> ().speed, 3);
		Assert.Equal (2, Named ("Trap(Clone)").Length);
	}

	[Fact]
	public void NoTrapWhereTheRayMissesTheGround () {
		// Only the tag changes, so the ground's collider still blocks rays; 400 frames, more than
		// the 302 that bring a trap in the spawner test, bring none here.
		GameObject.FindGameObjectWithTag ("Ground").tag = "Untagged";
		Run (400);
		Assert.Empty (Named ("Trap(Clone)"));
	}
}
