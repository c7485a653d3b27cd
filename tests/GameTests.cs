/*
 * Tests drive a built GameScene through text commands (wait, down/move/up in pixels, key, resume),
 * and Run fails on any command the scene rejects. Private state of planes and of the controller is
 * read by name through GameScene.Get. NewScene sets the help flag and the stored best score to
 * zero and turns sound on before building, so a test starts with no help screens and an empty
 * best. Draw turns a plane's world position into pixels and strokes from there, and Refuelled is
 * the shared setup for tests that need a plane already serviced at the pad.
 */
using System.Collections;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;
using PlayerPrefs = PreviewLabs.PlayerPrefs;

/// <summary>
/// The game scene of the start, driven by its own commands. Pixel (400, 240) is world (0, 0), 80 pixels
/// a unit; the pad's checkpoints lie at pixels (160, 160) and (240, 160), the exit at (680, 80).
/// </summary>
public class GameTests
{
	/// <summary>
	/// Writes the prefs before Build, which reads them; with ShowHelp 0 no screen pauses the start,
	/// and with a best of 0 a score of 1 is a new best.
	/// </summary>
	static GameScene NewScene(RuntimePlatform platform = RuntimePlatform.LinuxPlayer)
	{
		PlayerPrefs.SetInt("ShowHelp", 0);
		PlayerPrefs.SetInt("TGHighScore0Score", 0);
		SoundManager.SetSoundEnabled(true);
		return GameScene.Build(platform);
	}

	static void Run(GameScene scene, params string[] commands)
	{
		// The command is the assert message, so a failing run names the step the scene refused.
		foreach (string command in commands)
			Assert.True(scene.Do(command), command);
	}

	static GameObject PlaneGO(object plane) { return GameScene.Get<GameObject>(plane, "m_planeGO"); }

	/// <summary>
	/// Single throws unless exactly one plane's object has this name.
	/// </summary>
	static object Plane(GameScene scene, string name) { return scene.Planes().Single(p => PlaneGO(p).name == name); }

	static bool Paused(GameScene scene) { return GameScene.Get<bool>(scene.m_controller, "m_bPause"); }

	/// <summary>
	/// Clip names in the order they were played, so tests can check both presence and count.
	/// </summary>
	static string[] Played() { return AudioSource.played.Select(c => c.name).ToArray(); }

	/// <summary>
	/// Presses on the object's screen point, moves through each pixel point in turn and releases on
	/// the last; an empty list makes Last throw.
	/// </summary>
	static void Draw(GameScene scene, GameObject from, params string[] to)
	{
		Vector3 p = scene.ToScreen(from);
		Run(scene, "down " + (int)p.x + " " + (int)p.y);
		foreach (string point in to)
			Run(scene, "move " + point);
		Run(scene, "up " + to.Last());
	}

	/// <summary>
	/// The first plane, drawn through the pad's checkpoints 1 then 2, landed and refuelled.
	/// </summary>
	static object Refuelled(GameScene scene)
	{
		// The first plane appears between 4.8 and 5.1 seconds, so 6.5 seconds leaves time for it
		// to be on screen.
		Run(scene, "wait 6.5");
		object plane = scene.Planes().Single();
		// A stroke from pixel x 96 to 320 along y 160 crosses checkpoint 1 at x 160 before
		// checkpoint 2 at x 240, which is the order the pad needs.
		Draw(scene, PlaneGO(plane), "96 160", "320 160");
		Run(scene, "wait 3.5");
		IList landing = GameScene.Get<IList>(scene.m_controller, "m_planesLanding");
		Assert.Contains(plane, landing.Cast<object>());
		// Polls for at most 100 × 0.05 = 5 more seconds until the plane has left the landing list.
		for (int i = 0; i < 100 && landing.Contains(plane); i++)
			Run(scene, "wait 0.05");
		return plane;
	}

	[Fact]
	public void APlaneAppearsAfterTheCreationTime()
	{
		GameScene scene = NewScene();
		// Checks both sides of the creation time: no plane at 4.8 seconds and one plane by 5.1
		// seconds.
		Run(scene, "wait 4.8");
		Assert.Empty(scene.Planes());
		Run(scene, "wait 0.3");
		GameObject plane = PlaneGO(scene.Planes().Single());
		Assert.True(plane.activeInHierarchy);
		Assert.InRange(plane.transform.position.y, 3.3f, 3.4f);
	}

	[Theory]
	[InlineData(RuntimePlatform.LinuxPlayer)]
	[InlineData(RuntimePlatform.Android)]
	public void ADrawnPathLaysDotsThePlaneFollows(RuntimePlatform platform)
	{
		GameScene scene = NewScene(platform);
		Run(scene, "wait 6.5");
		object plane = scene.Planes().Single();
		Vector3 start = PlaneGO(plane).transform.position;
		// Pixel (400, 240) is world (0, 0), so the stroke runs from the plane to the origin.
		Draw(scene, PlaneGO(plane), "400 240");
		GameObject[] dots = GameScene.Get<IList>(plane, "m_points").Cast<GameObject>().ToArray();
		// 12 to 14 dots at 0.2 apart give a path of roughly 2.4 to 2.8 units.
		Assert.InRange(dots.Length, 12, 14);
		for (int i = 1; i < dots.Length; i++)
			Assert.Equal(0.2f, Vector3.Distance(dots[i - 1].transform.position, dots[i].transform.position), 3);

		Run(scene, "wait 1.2");
		Assert.Empty(GameScene.Get<IList>(plane, "m_points"));
		// After 1.2 seconds every dot has been consumed and the plane has come down at least 2.4
		// units, but not below y -0.3.
		Assert.InRange(PlaneGO(plane).transform.position.y, -0.3f, start.y - 2.4f);

		// A stroke that starts away from every plane adds no dots, and the dot pool is expected to
		// hold 300 again.
		Run(scene, "down 100 100", "move 200 150", "up 200 150");
		Assert.Empty(GameScene.Get<IList>(plane, "m_points"));
		Assert.Equal(300, GameScene.Get<IList>(scene.m_controller, "m_dotsNotInGame").Count);
	}

	[Fact]
	public void ThePadRefuelsSendsCoinsToTheNearestPumpAndScores()
	{
		GameScene scene = NewScene();
		object plane = Refuelled(scene);
		Assert.Contains("RefillFuel", Played());
		Assert.Equal(1, GameScene.Get<float>(plane, "m_currentHealth"));
		Assert.False(GameScene.Get<bool>(plane, "m_bAutoMove"));
		Assert.Equal("Score: 1", scene.m_controller.m_currentScoreTextMesh.text);
		IList coins = GameScene.Get<IList>(scene.m_controller, "m_coins");
		Assert.Equal(5, coins.Count);
		Vector3 pump = scene.m_controller.m_pumps[0].transform.position;
		// Each of the 5 coins has its end point on the first pump, so that pump was the nearest.
		Assert.All(coins.Cast<object>(), coin => Assert.Equal(0, Vector3.Distance(pump, GameScene.Get<Vector3>(coin, "m_endPoint")), 3));
		Assert.Equal(1, Played().Count(s => s == "Applause"));
		Assert.True(scene.m_controller.m_newHighScoreTextMesh.activeSelf);
	}

	[Fact]
	public void ARefuelledPlaneLeavesThroughTheExitAndAnEmptyOneStops()
	{
		GameScene scene = NewScene();
		object plane = Refuelled(scene);
		// Pixel (680, 80) is the exit.
		Draw(scene, PlaneGO(plane), "680 80");
		Run(scene, "wait 2.5");
		Assert.Contains(plane, GameScene.Get<IList>(scene.m_controller, "m_planesDying").Cast<object>());
		Run(scene, "wait 1");
		Assert.False(PlaneGO(plane).activeSelf);
		Assert.Contains(plane, GameScene.Get<IList>(scene.m_controller, "m_planesNotInGame").Cast<object>());

		// Plane2 was never refuelled.
		object empty = Plane(scene, "Plane2");
		Draw(scene, PlaneGO(empty), "680 80");
		Run(scene, "wait 3");
		Assert.False(GameScene.Get<bool>(empty, "m_bAutoMove"));
		Assert.Empty(GameScene.Get<IList>(empty, "m_points"));
		// Exit pixel x 680 is world x (680 − 400) / 80 = 3.5, so the empty plane stops between 2.5
		// and that x, with auto move off and no dots left.
		Assert.InRange(PlaneGO(empty).transform.position.x, 2.5f, 3.5f);

		IList pool = GameScene.Get<IList>(scene.m_controller, "m_planesNotInGame");
		// Putting the used plane at the front of the pool makes it the next one taken; the loop
		// then waits up to 200 × 0.05 = 10 seconds for it to leave the pool.
		pool.Remove(plane);
		pool.Insert(0, plane);
		for (int i = 0; i < 200 && pool.Contains(plane); i++)
			Run(scene, "wait 0.05");
		// The reused plane is expected to have a normal speed of 0.4.
		Assert.Equal(0.4f, GameScene.Get<float>(plane, "m_normalSpeed"));
	}

	[Fact]
	public void PlanesThatTouchEndTheGameAndLoadHighScoresFiveSecondsLater()
	{
		GameScene scene = NewScene();
		// With no input the planes meet by themselves; waits at most 30 seconds for the resulting
		// pause.
		for (int i = 0; i < 300 && !Paused(scene); i++)
			Run(scene, "wait 0.1");
		Assert.Contains("CarHitsCar", Played());
		Assert.Single(GameObject.FindGameObjectsWithTag("Effect"), o => o.name == "Fire(Clone)");
		Assert.False(scene.m_controller.GetComponent<AudioSource>().isPlaying);
		// No level has loaded at 4.9 seconds, and HighScores has loaded by 5.1 seconds.
		Run(scene, "wait 4.9");
		Assert.Null(Application.loadedLevelName);
		Run(scene, "wait 0.2");
		Assert.Equal("HighScores", Application.loadedLevelName);
		string[] saved = File.ReadAllLines(PlayerPrefs.FileName);
		Assert.Contains("CurrentScore=0", saved);
		Assert.Contains("ShowReplay=1", saved);
	}

	[Fact]
	public void ANearMissShowsTheRingAndPlaysAHorn()
	{
		GameScene scene = NewScene();
		// Polls for at most 30 seconds until any plane's Ring child is shown.
		for (int i = 0; i < 300 && !scene.Planes().Any(p => PlaneGO(p).transform.Find("Ring").gameObject.activeSelf); i++)
			Run(scene, "wait 0.1");
		Assert.False(Paused(scene));
		Assert.Contains(Played(), s => s == "Horn1" || s == "Horn2");
	}

	[Fact]
	public void TheRingStaysWhileAnyPlaneIsNearAndShowsAgainOnTheNextNearMiss()
	{
		GameScene scene = NewScene();
		// The pause test shows that planes hold their positions after Escape, so the three planes
		// placed by hand below stay where they are put.
		Run(scene, "key Escape");
		GameObject[] planes = GameScene.Get<IList>(scene.m_controller, "m_planesNotInGame").Cast<object>().Take(3).Select(PlaneGO).ToArray();
		foreach (GameObject plane in planes)
			plane.SetActive(true);
		planes[0].transform.position = new Vector3(0, 0, -3);
		GameObject ring = planes[0].transform.Find("Ring").gameObject;
		// Zip pairs the positions as (1, −1), (10, −1), (10, −10), (1, −10) for planes 1 and 2
		// around plane 0 at x 0: both near, then only plane 2, then neither (ring hidden), then
		// plane 1 again (ring shown again).
		bool[] shown = new[] { 1f, 10f, 10f, 1f }.Zip(new[] { -1f, -1f, -10f, -10f }, (b, c) =>
		{
			planes[1].transform.position = new Vector3(b, 0, -3);
			planes[2].transform.position = new Vector3(c, 0, -3);
			Run(scene, "wait 0.05");
			return ring.activeSelf;
		}).ToArray();
		Assert.Equal(new[] { true, true, false, true }, shown);
	}

	[Fact]
	public void EscapeAndThePauseButtonPauseAndResumeContinues()
	{
		GameScene scene = NewScene();
		// At 5.5 seconds the first plane is on screen and still moving, so a frozen y shows the
		// pause.
		Run(scene, "wait 5.5", "key Escape");
		GameObject plane = PlaneGO(scene.Planes().Single());
		float y = plane.transform.position.y;
		Run(scene, "wait 1");
		Assert.True(Paused(scene));
		Assert.Equal(y, plane.transform.position.y);
		Assert.Single(GameObject.FindGameObjectsWithTag("Screen"), o => o.name == "PauseScreen(Clone)");

		Run(scene, "resume", "wait 1");
		Assert.False(Paused(scene));
		Assert.True(plane.transform.position.y < y);

		// Pixel (752, 360) is the pause button.
		Run(scene, "down 752 360", "up 752 360");
		Assert.True(Paused(scene));
		Assert.Single(GameObject.FindGameObjectsWithTag("Screen"), o => o.name == "PauseScreen(Clone)");
	}

	[Fact]
	public void TheHelpButtonPausesAndOpensHelp()
	{
		GameScene scene = NewScene();
		// Pixel (752, 276) is the help button.
		Run(scene, "down 752 276", "up 752 276");
		Assert.True(Paused(scene));
		Assert.Single(GameObject.FindGameObjectsWithTag("Screen"), o => o.name == "HelpScreen(Clone)");
	}

	[Fact]
	public void ReleasingEitherButtonReleasesBoth()
	{
		GameScene scene = NewScene();
		// Each button is pressed and released in turn, with a resume after each pause, before both
		// are checked.
		Run(scene, "down 752 360", "up 752 360", "resume", "down 752 276", "up 752 276", "resume");
		foreach (GameObject go in new[] { scene.m_controller.m_pauseButton, scene.m_controller.m_helpButton })
		{
			ButtonState button = go.GetComponent<ButtonState>();
			Assert.False(button.m_bPressed);
			// The unpressed look is m_texture1 on the shared material.
			Assert.Same(button.m_texture1, go.renderer.sharedMaterial.mainTexture);
		}
	}

	[Fact]
	public void ShowHelpShowsHelpAndTheIntroductionOnce()
	{
		// Builds directly rather than through NewScene, which would reset ShowHelp to 0.
		PlayerPrefs.SetInt("ShowHelp", 1);
		SoundManager.SetSoundEnabled(true);
		GameScene scene = GameScene.Build(RuntimePlatform.LinuxPlayer);
		Assert.True(Paused(scene));
		// Help comes first and then the introduction, both paused behind.
		Assert.Equal(new[] { "HelpScreen(Clone)", "IntroductionScreen(Clone)" }, GameObject.FindGameObjectsWithTag("Screen").Select(o => o.name));
		Assert.Contains("ShowHelp=0", File.ReadAllLines(PlayerPrefs.FileName));

		// The first build wrote ShowHelp=0, so a second build shows no screen.
		GameScene.Build(RuntimePlatform.LinuxPlayer);
		Assert.Empty(GameObject.FindGameObjectsWithTag("Screen"));
	}

	[Fact]
	public void TheScoreRaisesThePlaneLimitAndTheBestIsCheeredOnce()
	{
		GameScene scene = NewScene();
		// AddScore is private, so it is invoked through reflection.
		MethodInfo addScore = typeof(GameController).GetMethod("AddScore", BindingFlags.Instance | BindingFlags.NonPublic);
		// Scores add up to 1, 2, 6, 30, 85 and 95, and the limit read after each is 2, 4, 5, 9, 13
		// and 13.
		int[] limits = new[] { 1, 1, 4, 24, 55, 10 }.Select(score =>
		{
			addScore.Invoke(scene.m_controller, new object[] { score });
			return GameScene.Get<int>(scene.m_controller, "m_maxPlanesInGame");
		}).ToArray();
		Assert.Equal(new[] { 2, 4, 5, 9, 13, 13 }, limits);
		Assert.Equal("Score: 95", scene.m_controller.m_currentScoreTextMesh.text);
		// Applause plays once, even though the best is beaten again after the first add.
		Assert.Equal(1, Played().Count(s => s == "Applause"));
	}
}
