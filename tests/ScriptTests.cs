/*
 * Tests single scripts on GameObjects built by hand under the test Engine, which each test resets
 * first. Awake copies how a scene wakes a script: its fields are set while the object is inactive,
 * and the script wakes when the object is activated. Sprite prepares a renderer with a fresh
 * material after an atlas named "atlas" has been read, and Shown returns the texture offset and
 * scale that a sprite script set on the material.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class ScriptTests
{
	/// <summary>
	/// A scene object holding T, woken once setup has set its fields, as the engine loads a scene.
	/// </summary>
	static T Awake<T>(string name, Action<T> setup) where T : Component
	{
		GameObject go = new GameObject(name);
		// While the object is inactive, adding T does not wake it, so setup runs before the wake.
		go.SetActive(false);
		T script = go.AddComponent<T>();
		setup(script);
		go.SetActive(true);
		return script;
	}

	static Renderer Sprite(string name)
	{
		// The atlas must be loaded by BackWork before the sprite scripts look up frames in it.
		Engine.Reset();
		Awake<BackWork>("BackWork", b => b.atlasJSONs = new[] { "atlas" });
		GameObject go = new GameObject(name);
		Renderer renderer = go.AddComponent<Renderer>();
		renderer.sharedMaterial = new Material();
		return renderer;
	}

	static float[] Shown(Renderer renderer)
	{
		Vector2 offset = renderer.sharedMaterial.GetTextureOffset("_MainTex"), scale = renderer.sharedMaterial.GetTextureScale("_MainTex");
		return new[] { offset.x, offset.y, scale.x, scale.y };
	}

	[Fact]
	public void BackWorkReadsTheAtlasAndStopsAtAMissingOne()
	{
		Engine.Reset();
		BackWork back = Awake<BackWork>("BackWork", b => b.atlasJSONs = new[] { "atlas" });
		// A frame is x, y, width and height in atlas pixels.
		Rect frame = back.GetRectFor("plane2.png", "atlas");
		Assert.Equal(new float[] { 48, 0, 48, 64 }, new[] { frame.x, frame.y, frame.width, frame.height });
		Assert.Equal(256, back.GetMetaDataFor("atlas").y);
		// A frame name the atlas lacks gives an empty rect instead of throwing.
		Assert.Equal(0, back.GetRectFor("plane9.png", "atlas").width);

		// The list starts with a missing atlas, so reading stops there and "atlas" gets no
		// metadata.
		BackWork stopped = Awake<BackWork>("Stopped", b => b.atlasJSONs = new[] { "missing", "atlas" });
		Assert.Equal(0, stopped.GetMetaDataFor("atlas").x);
	}

	[Fact]
	public void SpriteSheetShowsItsImage()
	{
		Renderer renderer = Sprite("Plane");
		SpriteSheet sheet = renderer.gameObject.AddComponent<SpriteSheet>();
		sheet.atlasFilePath = "atlas";
		sheet.imageFileName = new[] { "plane2.png" };
		Engine.Frame(0.1f);
		// The 48 × 64 frame on a 256-pixel atlas gives a scale of 48/256 = 0.1875 by 64/256 =
		// 0.25, and an offset y of 1 − 64/256 = 0.75.
		Assert.Equal(new[] { 0.1875f, 0.75f, 0.1875f, 0.25f }, Shown(renderer));
		// The local scale is the frame size in pixels divided by 100.
		Assert.Equal(new[] { 0.48f, 1, 0.64f }, new[] { sheet.transform.localScale.x, sheet.transform.localScale.y, sheet.transform.localScale.z });
	}

	[Fact]
	public void SpriteSheetAnimationStepsWithTimeAndByIndex()
	{
		Renderer renderer = Sprite("Coin");
		Material shared = renderer.sharedMaterial;
		SpriteSheetAnimation animation = renderer.gameObject.AddComponent<SpriteSheetAnimation>();
		animation.material = shared;
		animation.atlasFilePath = "atlas";
		animation.imageFileName = new[] { "coin1.png", "coin2.png", "coin3.png", "coin4.png" };
		animation.enableAnimation = true;
		animation.fps = 10;
		// At 10 fps, 0.25 seconds gives frame 2, which sits at offset x 0.25 with frames 0.125
		// wide. The renderer is expected to end up with a new material rather than the shared one.
		Engine.Frame(0.25f);
		Assert.NotSame(shared, renderer.sharedMaterial);
		Assert.Equal(0.25f, Shown(renderer)[0]);
		// After 0.35 seconds in total the animation shows frame 3, at offset x 0.375.
		Engine.Frame(0.1f);
		Assert.Equal(0.375f, Shown(renderer)[0]);
		animation.ChangeToImageIndex(0);
		Assert.Equal(new[] { 0f, 0.625f, 0.125f, 0.125f }, Shown(renderer));
	}

	[Fact]
	public void ButtonStateShowsPressAndToggleChangesOnlyThroughSetState()
	{
		Engine.Reset();
		Texture2D up = new Texture2D(64, 64), down = new Texture2D(64, 64);
		GameObject go = new GameObject("Button");
		go.SetActive(false);
		go.AddComponent<Renderer>().sharedMaterial = new Material();
		ButtonState button = go.AddComponent<ButtonState>();
		button.m_texture1 = up;
		button.m_texture2 = down;
		go.SetActive(true);
		Assert.Same(up, go.renderer.sharedMaterial.mainTexture);
		button.TouchDown();
		Assert.True(button.m_bPressed);
		Assert.Same(down, go.renderer.sharedMaterial.mainTexture);
		button.TouchUp();
		Assert.False(button.m_bPressed);
		Assert.Same(up, go.renderer.sharedMaterial.mainTexture);

		button.m_isToggle = true;
		// A toggle's press leaves the texture alone; only SetState changes it, where 2 shows
		// m_texture2 and 1 shows m_texture1.
		button.TouchDown();
		Assert.Same(up, go.renderer.sharedMaterial.mainTexture);
		button.SetState(2);
		Assert.Same(down, go.renderer.sharedMaterial.mainTexture);
		button.SetState(1);
		Assert.Same(up, go.renderer.sharedMaterial.mainTexture);
	}

	[Fact]
	public void SoundManagerKeepsTheSettingInThePrefs()
	{
		SoundManager.SetSoundEnabled(false);
		Assert.False(SoundManager.IsSoundEnabled());
		// The setting is written to the prefs file at once, as SoundDisabled=True or False.
		Assert.Contains("SoundDisabled=True", File.ReadAllLines(PreviewLabs.PlayerPrefs.FileName));
		SoundManager.SetSoundEnabled(true);
		Assert.True(SoundManager.IsSoundEnabled());
		Assert.Contains("SoundDisabled=False", File.ReadAllLines(PreviewLabs.PlayerPrefs.FileName));
	}

	[Fact]
	public void RandomNumberStaysWithinMinAndMaxAndReachesBoth()
	{
		// 300 draws make it all but certain that both ends of the inclusive range 3 to 5 appear.
		int[] numbers = Enumerable.Range(0, 300).Select(i => TGUnityUtilities.RandomNumber(3, 5)).ToArray();
		Assert.All(numbers, n => Assert.InRange(n, 3, 5));
		Assert.Contains(3, numbers);
		Assert.Contains(5, numbers);
	}

	[Fact]
	public void TextFieldSetsTheTextAndAllShadows()
	{
		Engine.Reset();
		GameObject go = new GameObject("Score");
		TTextField field = go.AddComponent<TTextField>();
		TextMesh[] meshes = Enumerable.Range(0, 5).Select(i => new GameObject("Text" + i).AddComponent<TextMesh>()).ToArray();
		field.m_main = meshes[0];
		field.m_shadow1 = meshes[1];
		field.m_shadow2 = meshes[2];
		field.m_shadow3 = meshes[3];
		field.m_shadow4 = meshes[4];
		field.SetText("Score: 7");
		Assert.All(meshes, m => Assert.Equal("Score: 7", m.text));
	}
}
