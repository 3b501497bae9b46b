using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Drives the scene that the start builds, as a player would, with a fresh save folder per test.
/// </summary>
public abstract class TestGame : IDisposable
{
	protected readonly List<string> Log = new List<string>();
	protected readonly string SaveFolder;

	protected TestGame()
	{
		SaveFolder = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
		Engine.LogHandler = line => Log.Add(line);
		UnityEngine.Random.InitState(1);
		Host.Start(SaveFolder);
	}

	public void Dispose()
	{
		Engine.LogHandler = Console.WriteLine;
		if (Directory.Exists(SaveFolder))
			Directory.Delete(SaveFolder, true);
	}

	/// <summary>Types the commands, one a line.</summary>
	protected void Do(params string[] commands)
	{
		foreach (string command in commands)
			Host.Execute(command);
	}

	/// <summary>A new player's first run: the tutorial, then the first level once it is built.</summary>
	protected void StartRun()
	{
		Do("click StartGameButton", "click TutorialPanel", "wait 2.5");
	}

	/// <summary>Starts the scene again in the same save folder, as a new launch of the program.</summary>
	protected void Relaunch()
	{
		Host.Start(SaveFolder);
	}

	protected static PlayerController Player
	{
		get
		{
			GameObject go = GameObject.FindWithTag("Player");
			return go == null ? null : go.GetComponent<PlayerController>();
		}
	}

	protected static GameController Game
	{
		get { return GameController.Instance; }
	}

	protected static ProgressionHelper Progress => ProgressionHelper.Instance;
	protected static StatisticsHelper Stats => StatisticsHelper.Instance;
	protected static CollectibleHelper Collectibles => CollectibleHelper.Instance;
	protected static PortalBehaviour Portal => PortalBehaviour.Instance;
	protected static AudioSource Music => AmbientMusicPlayer.Instance.GetComponent<AudioSource>();
	protected static string Selected => UnityEngine.EventSystems.EventSystem.current.currentSelectedGameObject.name;

	protected static GameObject[] PickUps => LevelGenerator.Instance.pickUpPrefabs;
	protected static GameObject[] Traps => LevelGenerator.Instance.trapPrefabs;
	protected static GameObject Weapon(int i) => PickUps[i].GetComponent<WeaponPickUpBehaviour>().weapon;

	protected static EnemyBehaviour[] Enemies => GameObject.FindGameObjectsWithTag("Enemy").Select(g => g.GetComponent<EnemyBehaviour>()).ToArray();
	protected static EnemyBehaviour Enemy(string name) => Enemies.First(e => e.displayName == name);
	protected static float Hp(EnemyBehaviour e) => e.GetComponentInChildren<HealthBarBehaviour>(true).current;
	protected static DieOnTime Stun(EnemyBehaviour e) => e.transform.Find("EnemyHead").GetComponentInChildren<DieOnTime>();

	protected static void KillAll()
	{
		foreach (EnemyBehaviour enemy in Enemies)
			enemy.GetDamage(10000, 0);
	}

	protected void EnterPortal()
	{
		Player.transform.position = Portal.transform.position;
		Do("wait 0.1");
	}

	protected void Die(string killer)
	{
		Player.Damage(1000, killer);
		Do("wait 0.5");
	}

	protected static T Spawn<T>(GameObject prefab, Vector3 at) where T : Component
	{
		return ((GameObject)Object.Instantiate(prefab, at, Quaternion.identity)).GetComponent<T>();
	}

	protected static void DestroyAll<T>() where T : Component
	{
		foreach (T c in Object.FindObjectsOfType<T>())
			Object.Destroy(c.gameObject);
	}

	/// <summary>Destroys the level's inner walls around the start (|x| &lt; 8, |y| &lt; 5).</summary>
	protected static void ClearInnerWalls()
	{
		foreach (LevelObjectBehaviour w in Object.FindObjectsOfType<LevelObjectBehaviour>())
			if (Mathf.Abs(w.transform.position.x) < 8 && Mathf.Abs(w.transform.position.y) < 5)
				Object.Destroy(w.gameObject);
	}

	/// <summary>Runs frame by frame until done, for at most max seconds.</summary>
	protected void Until(Func<bool> done, float max)
	{
		for (float t = 0; t < max && !done(); t += 0.02f)
			Do("wait 0.02");
	}

	/// <summary>A number as the commands read it.</summary>
	protected static string S(float f) => f.ToString(CultureInfo.InvariantCulture);

	protected void Aim(Vector3 at)
	{
		Do("aim " + S(at.x) + " " + S(at.y));
	}

	/// <summary>The last object of the path's first name, shown or not, then down the path.</summary>
	protected static GameObject Get(string path)
	{
		string[] names = path.Split('/');
		GameObject go = Engine.SceneObjects().Last(o => o.name == names[0]);
		return names.Length == 1 ? go : go.transform.Find(path.Substring(names[0].Length + 1)).gameObject;
	}

	/// <summary>The element's component; null while the element is hidden.</summary>
	static T Ui<T>(string path) where T : Component
	{
		GameObject go = Get(path);
		return go.activeInHierarchy ? go.GetComponent<T>() : null;
	}

	protected static string Text(string path) => Ui<Text>(path)?.text;
	protected static string Sprite(string path) => Ui<Image>(path)?.sprite.name;

	protected static bool Shown(string name)
	{
		GameObject go = null;
		foreach (GameObject candidate in Engine.SceneObjects())
		{
			if (candidate.name == name && candidate.activeInHierarchy)
				go = candidate;
		}
		return Host.IsShown(go);
	}

	protected bool Logged(string text)
	{
		return Log.Exists(line => line.Contains(text));
	}
}
