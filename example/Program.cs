// The start: plays the engine's part. Builds level 0 with blank art and silent clips, then reads
// "FRAMES [Name[=value]]..." lines from standard input and runs that many 1/60 s frames with that
// input held, printing the HUD, the lives left and the hero's position after each line.
using System;
using System.Globalization;
using System.Linq;
using UnityEngine;

// Loads level 0 once, then handles each input line in turn. Hold replaces the held buttons and
// axes, the engine steps that many frames, and a one-line summary is printed. Arena.Build creates
// the whole scene, then takes the templates out with Engine.Prefab and hands them to the scripts
// that instantiate them. One explosion and one damage sound are shared among the hero, the bullet
// and the enemy.
Arena.Load ();
string line;
while ((line = Console.ReadLine ()) != null) {
	// A rejected line runs no frames and prints only the error; whatever Hold set before failing
	// is cleared when the next line is read.
	if (!Hold (line, out int frames)) {
		Console.WriteLine ("cannot read: " + line);
		continue;
	}
	for (int i = 0; i < frames; i++)
		Engine.Step (1 / 60f);
	// Looked up again after every line: a level load kills every scene object and builds a new
	// hero, so a kept reference could point at a destroyed one.
	Hero hero = GameObject.FindGameObjectWithTag ("Hero").GetComponent<Hero> ();
	// HUD texts such as "Score\n200" hold a line break, which becomes a space so each report stays
	// on one line.
	string Text (GameObject g) => g.GetComponent<TextMesh> ().text?.Replace ('\n', ' ');
	Console.WriteLine ($"{Text (hero.ScoreTextWhite)} | {Text (hero.MunitionsTextWhite)} | lives {hero.LifeSprites.Count (s => s.activeSelf)} | hero {hero.transform.position}"
		+ (hero.GameOverText.activeSelf ? " | GAME OVER" : ""));
}

// A bare name is a held button, Name=value sets an axis.
static bool Hold (string line, out int frames) {
	// Input is replaced, not merged, so a button not named on this line is released. "30
	// Horizontal=-1 Jump" holds Jump with Horizontal at -1 for 30 frames; "0" runs nothing and
	// just prints the state; "-1" or "5 a=b=c" rejects the line.
	Input.buttons.Clear ();
	Input.axes.Clear ();
	string[] words = line.Split (' ', StringSplitOptions.RemoveEmptyEntries);
	if (words.Length == 0 || !int.TryParse (words[0], out frames) || frames < 0) {
		frames = 0;
		return false;
	}
	foreach (string word in words.Skip (1)) {
		string[] pair = word.Split ('=');
		if (pair.Length == 1)
			Input.buttons.Add (word);
		else if (pair.Length == 2 && float.TryParse (pair[1], NumberStyles.Float, CultureInfo.InvariantCulture, out float value))
			Input.axes[pair[0]] = value;
		else
			return false;
	}
	return true;
}

// Level 0: the ground, walls, the hero with its HUD, the camera, the spawner, one disco object
// and the prefabs the scripts instantiate.
public static class Arena {

	public static void Load () {
		// Stored under index 0, so this Load and any later reload of level 0 run the same Build.
		Engine.levels[0] = Build;
		Engine.Load (0);
	}

	static void Build () {
		// The ground spans x -40 to 40 and z -10 to 10, with its top at y = -1.5; each wall's
		// inner face lies on one of those edges.
		Box ("Ground", "Ground", new Vector3 (0, -2, 0), new Vector3 (80, 1, 20));
		Box ("Wall", "Wall", new Vector3 (-40.5f, 3, 0), new Vector3 (1, 10, 22));
		Box ("Wall", "Wall", new Vector3 (40.5f, 3, 0), new Vector3 (1, 10, 22));
		Box ("Wall", "Wall", new Vector3 (0, 3, -10.5f), new Vector3 (82, 10, 1));
		Box ("Wall", "Wall", new Vector3 (0, 3, 10.5f), new Vector3 (82, 10, 1));

		var heroObject = new GameObject ("Hero") { tag = "Hero" };
		// A CharacterController is 2 high here, so a centre at -0.5 puts the hero's bottom exactly
		// on the ground's top.
		heroObject.transform.position = new Vector3 (0, -0.5f, 0);
		heroObject.AddComponent<CharacterController> ();
		heroObject.AddComponent<Animator> ();
		heroObject.AddComponent<AudioSource> ();
		Hero hero = heroObject.AddComponent<Hero> ();
		hero.Sprite = new GameObject ("Sprite");
		hero.Sprite.transform.parent = heroObject.transform;
		hero.LifeSprites = Enumerable.Range (1, 5).Select (i => new GameObject ("LifeSprite" + i)).ToArray ();
		hero.ScoreTextWhite = With<TextMesh> ("ScoreTextWhite");
		hero.ScoreTextBlack = With<TextMesh> ("ScoreTextBlack");
		hero.MunitionsTextWhite = With<TextMesh> ("MunitionsTextWhite");
		hero.MunitionsTextBlack = With<TextMesh> ("MunitionsTextBlack");
		hero.GameOverText = With<TextMesh> ("GameOverText");
		hero.GameOverText.SetActive (false);
		GameObject explosion = Effect ("Explosion");
		GameObject damage = Sound ("DamageSFX");
		hero.Explosion = explosion;
		hero.LevelUp = Effect ("LevelUp");
		hero.JumpSFX = Sound ("JumpSFX");
		hero.JumpEndSFX = Sound ("JumpEndSFX");
		hero.GunLoadedSFX = Sound ("GunLoadedSFX");
		hero.GunErrorSFX = Sound ("GunErrorSFX");
		hero.ShootSFX = Sound ("ShootSFX");
		hero.DeathSFX = Sound ("DeathSFX");
		hero.DamageSFX = damage;

		// A new GameObject joins the scene at once, so each template must go through Engine.Prefab
		// before any frame, or its scripts would start as a live object.
		GameObject bullet = Box ("Bullet", "Bullet", Vector3.zero, new Vector3 (0.2f, 0.2f, 0.2f), true);
		bullet.AddComponent<BulletScript> ().Explosion = explosion;
		hero.Bullet = Engine.Prefab (bullet);

		new GameObject ("Camera").AddComponent<CamFollow> ().Unit = heroObject;
		With<Renderer> ("Disco").AddComponent<Disco> ();

		SpawnScript spawner = new GameObject ("Spawner").AddComponent<SpawnScript> ();
		GameObject enemy = Box ("Enemy", "EnemyAttack", Vector3.zero, new Vector3 (1, 5, 1), true);
		enemy.AddComponent<NavMeshAgent> ();
		ArcadeScript arcade = enemy.AddComponent<ArcadeScript> ();
		// As a child, the model is removed together with the enemy by Prefab, and each Clone gets
		// its own model, with arcade.Model pointing at that copy.
		arcade.Model = Child<Renderer> ("Model", enemy);
		arcade.touchedMaterial = new Material { color = Color.red };
		arcade.Explosion = explosion;
		arcade.ExplosionSFX = Sound ("ExplosionSFX");
		arcade.DamageSFX = damage;
		spawner.ArcadeEnemy = Engine.Prefab (enemy);

		// Dropped at y = -1.15, the box reaches a hero standing on the ground.
		GameObject trap = Box ("Trap", "Trap", Vector3.zero, new Vector3 (1, 1, 1), true);
		GlitchScript glitch = trap.AddComponent<GlitchScript> ();
		glitch.beforeModel = Child<Renderer> ("beforeModel", trap);
		glitch.Model = Child<Renderer> ("Model", trap);
		glitch.GlitchExplosion = Effect ("GlitchExplosion");
		glitch.GlitchSFX = Sound ("GlitchSFX");
		spawner.Trap = Engine.Prefab (trap);
	}

	/// <summary>
	/// Solid boxes stop CharacterController.Move; trigger boxes are passed through and only raise
	/// OnTriggerEnter.
	/// </summary>
	static GameObject Box (string name, string tag, Vector3 position, Vector3 size, bool trigger = false) {
		var g = new GameObject (name) { tag = tag };
		g.transform.position = position;
		BoxCollider box = g.AddComponent<BoxCollider> ();
		box.size = size;
		box.isTrigger = trigger;
		return g;
	}

	static GameObject With<T> (string name) where T : Component, new() {
		var g = new GameObject (name);
		g.AddComponent<T> ();
		return g;
	}

	static GameObject Child<T> (string name, GameObject parent) where T : Component, new() {
		GameObject g = With<T> (name);
		g.transform.parent = parent.transform;
		return g;
	}

	static GameObject Effect (string name) {
		GameObject g = With<Renderer> (name);
		g.AddComponent<Explosion> ();
		return Engine.Prefab (g);
	}

	// A silent half-second clip.
	static GameObject Sound (string name) {
		GameObject g = With<AudioSource> (name);
		g.AddComponent<SFX> ().Sounds = new[] { new AudioClip { length = 0.5f } };
		return Engine.Prefab (g);
	}
}
