/*
 * Runs the game's ambient scripts in a test scene and checks the results. Each test builds objects
 * inside World.Level, moves time forward with Engine.Frame or Engine.Run, and then asserts on
 * light, audio, transform, material and particle values. The four tests cover the day cycle with
 * its sun, moon and lanterns, the screen fade driving music and sound volume, the level editor's
 * marker replacement and collider setup, and a wide set of small ambient effects. Each test ends
 * with Engine.Errors empty, so any entry there fails it.
 */
using UnityEngine;
using Xunit;

public class AmbientTests
{
	// A new object at the point, under the parent.
	static GameObject Obj (string name, Vector3 at, Transform parent = null)
	{
		GameObject g = new GameObject(name);
		g.transform.position = at;
		g.transform.parent = parent;
		return g;
	}

	/// <summary>
	/// Shorthand for an object at the world origin.
	/// </summary>
	static GameObject Obj (string name, Transform parent = null) { return Obj(name, Vector3.zero, parent); }

	/// <summary>
	/// The night ambient light is black, so ambient green is expected to fall linearly from 0.2 at
	/// full day to 0 at full night, which the 0.2 * (1 - night) check encodes.
	/// </summary>
	[Fact]
	public void DayAndNightLightTheWorldAndTheLanterns ()
	{
		Lantern lantern = null;
		SunControl sunControl = null;
		World.Level(() => {
			lantern = Obj("lantern").AddComponent<Lantern>();
			Obj("light", lantern.transform).AddComponent<Light>().gameObject.AddComponent<Halo>();
			Obj("fireflies", lantern.transform).AddComponent<ParticleSystem>();
			sunControl = Obj("sun").AddComponent<SunControl>();
		});
		DayManager day = DayManager.Get();
		day.nightAmbientLight = Color.black;
		day.period = 1e6f;
		Transform sun = day.transform.Find("sun"), moon = day.transform.Find("moon");
		Transform light = lantern.transform.Find("light");
		// time, night factor, sun and moon intensities
		foreach (float[] c in new[] { new[] { 0.25f, 0.5f, 1f / 3f, 1f / 3f }, new[] { 0.5f, 0f, 1f, 0f }, new[] { 0.75f, 0.5f, 1f / 3f, 1f / 3f }, new[] { 0f, 1f, 0f, 0.5f } }) {
			// For example, at time 0.25 the night factor is 0.5, so the sun and moon each give
			// 1/3, the lantern light gives 0.5 and the fireflies emit 1.5. At time 0, night is 1,
			// the sun gives 0, the moon gives 0.5 and the emission is 3.
			day.normalizedTime = c[0];
			Engine.Frame();
			Assert.Equal(c[1], RenderSettings.skybox.GetFloat("_Blend"), 2);
			Assert.Equal(0.2f * (1f - c[1]), RenderSettings.ambientLight.g, 2);
			Assert.Equal(c[2], sun.light.intensity, 2);
			Assert.Equal(c[3], moon.light.intensity, 2);
			Assert.Equal(c[1], light.light.intensity, 2);
			Assert.Equal(3f * c[1], lantern.GetComponentInChildren<ParticleSystem>().emissionRate, 2);
		}
		// The loop ends on time 0, full night, so the moon is high, the sun is low and the lantern
		// halo is on.
		Assert.True(moon.position.y > 600f && sun.position.y < -600f);
		Assert.True(light.GetComponent<Halo>().enabled);
		// Noon swaps the sun and moon and turns the halo off.
		day.normalizedTime = 0.5f;
		Engine.Frame();
		Assert.True(sun.position.y > 600f && moon.position.y < -600f);
		Assert.False(light.GetComponent<Halo>().enabled);

		Quaternion turn = sunControl.transform.rotation;
		Engine.Run(1f);
		// A 36 degree turn over one second means the sun control turns at 36 degrees per second.
		Assert.Equal(36f, Quaternion.Angle(turn, sunControl.transform.rotation), 1);
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void FadeScreenCarriesTheMusicAndTheSoundsFollowTheMasterVolume ()
	{
		AudioSource sound = null, random = null;
		World.Level(() => {
			MusicManager.Get();
			sound = Obj("sound").AddComponent<AudioSource>();
			sound.gameObject.AddComponent<SoundVariation>();
			random = Obj("random").AddComponent<AudioSource>();
			random.gameObject.AddComponent<RandomSoundPlay>();
		});
		// Fetched after the level is built, so these are the same managers the scene objects use.
		FadeScreenManager fade = FadeScreenManager.Get();
		AudioSource music = MusicManager.Get().audio;
		Engine.Run(4.1f);
		// After 4.1 seconds the fade factor has reached 1. The varied sound volume is then
		// expected near 0.1, and that value is the full level used below.
		Assert.Equal(1f, fade.GetFactor());
		float full = sound.volume;
		Assert.InRange(full, 0.09f, 0.11f);

		fade.FadeOut();
		Engine.Run(2f);
		// Halfway through the fade-out, the factor, the music volume and the scaled sound volume
		// are all halved. The factor is 0.5 after 2 of the roughly 4 seconds.
		Assert.Equal(0.5f, fade.GetFactor(), 2);
		Assert.Equal(0.5f, music.volume, 2);
		Assert.Equal(full / 2f, sound.volume, 2);
		Engine.Run(2.1f);
		Assert.Equal(0f, fade.GetFactor());
		Assert.Equal(0f, music.volume);

		fade.FadeIn();
		// Fading in sets the music straight back to 1, even though the fade factor is still 0.
		Assert.Equal(1f, music.volume);
		Engine.Run(1f);
		// The factor holds at 0 for the first second of the fade-in and is 0.5 two seconds later.
		Assert.Equal(0f, fade.GetFactor());
		Engine.Run(2f);
		Assert.Equal(0.5f, fade.GetFactor(), 2);

		// A sound with no clip is over at once, so another random one starts later.
		for (int i = 0; i < 10000 && random.playCount < 2; i++)
			Engine.Frame();
		// The 10000 frame cap bounds the wait, so a second play that never comes fails here
		// instead of hanging. Random plays are expected at volumes between 0 and 0.2.
		Assert.Equal(2, random.playCount);
		Assert.InRange(random.volume, 0f, 0.2f);
		Assert.Empty(Engine.Errors);
	}

	/// <summary>
	/// "pp" markers in the level become clones of matching scene objects inside an
	/// "islandGenerated" root, and the markers are removed. Collider objects move to
	/// "islandColliders". "NoRender" objects lose their renderer.
	/// </summary>
	[Fact]
	public void LevelEditorPutsPrefabsAtMarkersAndMakesClimbableColliders ()
	{
		GameObject level = null;
		World.Level(() => {
			// These two plain objects are the sources the clones are made from, as their "(Clone)"
			// names show.
			new GameObject("crate");
			new GameObject("lamproot");
			level = new GameObject("island");
			Transform marker = Obj("ppCrate_1", new Vector3(5, 0, 0), level.transform).transform;
			Obj("ppLamp.001", new Vector3(5, 2, 0), marker);
			Obj("wallCollider", level.transform);
			Obj("glassNoRender", level.transform).AddComponent<MeshRenderer>();
			level.AddComponent<LevelEditorManager>().levelFbx = level.transform;
		});
		Engine.Frame();
		GameObject generated = GameObject.Find("islandGenerated");
		Transform crate = generated.transform.GetChild(0);
		// The numeric suffix counts placements in order: the crate is 0 and the lamp nested under
		// it is 1.
		Assert.Equal("crate(Clone)0", crate.name);
		// Clones keep their marker's world position, including the lamp that was nested under the
		// crate marker.
		Assert.True(crate.position == new Vector3(5, 0, 0));
		Assert.Equal("lamproot(Clone)1", crate.GetChild(0).name);
		Assert.True(crate.GetChild(0).position == new Vector3(5, 2, 0));
		Assert.Null(GameObject.Find("island/ppCrate_1"));
		GameObject wall = GameObject.Find("islandColliders/wallCollider");
		Assert.True(wall.collider is MeshCollider);
		Assert.Equal("Climbable", wall.tag);
		Assert.False(GameObject.Find("island/glassNoRender").renderer.enabled);

		// A second manager on the same level replaces the earlier generated root instead of adding
		// a second one.
		level.AddComponent<LevelEditorManager>().levelFbx = level.transform;
		Engine.Frame();
		Assert.True(generated == null);
		Assert.NotNull(GameObject.Find("islandGenerated"));
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void AmbientEffectsMoveGrowAndFade ()
	{
		// Builds one object per ambient script and checks each after 0.4 seconds, then checks the
		// short-lived ones after 2.1 seconds.
		World.Level(() => {
			World.Box("floor", new Vector3(0, -0.5f, 0), new Vector3(40, 1, 40));
			GameObject cloud = Obj("cloud", new GameObject().transform);
			cloud.AddComponent<CloudControl>();
			Obj("mesh", cloud.transform).AddComponent<MeshRenderer>();
			CloudGenerator clouds = Obj("sky", new Vector3(0, 100, 0)).AddComponent<CloudGenerator>();
			clouds.cloud = cloud;
			clouds.nbClouds = 3;

			WindCurlGenerator curls = Obj("curls", new Vector3(50, 0, 0), new GameObject("wind").transform).AddComponent<WindCurlGenerator>();
			curls.transform.localScale = new Vector3(2, 1, 2);
			curls.period = 0.001f;
			curls.windCurl = new GameObject("windCurl");
			Obj("anim", curls.windCurl.transform).AddComponent<Animation>();

			foreach (string style in new[] { "rope", "chain" }) {
				GameObject line = Obj(style, new Vector3(0, 5, 0));
				line.AddComponent<LineRenderer>();
				MeshFilter mesh = line.AddComponent<MeshFilter>();
				mesh.sharedMesh = new Mesh();
				// The three vertices span two units, matching the texture scale of 2 checked
				// below.
				mesh.sharedMesh.vertices = new[] { Vector3.zero, Vector3.down, 2 * Vector3.down };
				line.AddComponent<Line>().SetLine(mesh, style);
			}

			GameObject wader = Obj("wader", new Vector3(10, 0, 0));
			wader.AddComponent<CharacterController>();
			Obj("droplets", wader.transform).AddComponent<ParticleSystem>();
			WaterContact contact = wader.AddComponent<WaterContact>();
			contact.ripples = Obj("ripples");
			contact.ripples.AddComponent<ParticleSystem>();
			contact.SetParams(true, false, Vector3.forward, 1f);
			GameObject water = World.Box("water", new Vector3(10, 1, 0), new Vector3(4, 2, 4));
			water.tag = "Water";
			water.collider.isTrigger = true;

			Obj("waterRipples", Obj("ripple").transform).AddComponent<MeshRenderer>();
			GameObject.Find("ripple").AddComponent<RippleControl>().delay = 1f;
			Obj("waterSplash", Obj("splash").transform).AddComponent<MeshRenderer>();
			GameObject.Find("splash").AddComponent<SplashControl>();
			Obj("foam", Obj("fall").transform).AddComponent<ParticleSystem>();
			GameObject.Find("fall").transform.localScale = new Vector3(2, 3, 4);
			GameObject.Find("fall").AddComponent<AudioSource>().gameObject.AddComponent<WaterFallFoam>();
			Obj("river").AddComponent<MeshRenderer>().gameObject.AddComponent<UvSinusMove>();
			Obj("magnetiteEngineHalo", Obj("engine").transform);
			GameObject.Find("engine").AddComponent<MagnetiteEngine>();
			Obj("bird").AddComponent<TrackTransform>().target = Obj("nest", new Vector3(0, 0, 50)).transform;
			Obj("sea", new Vector3(0, -5, 0)).AddComponent<PlaneFollow>();
			Obj("grass", Obj("tuft").transform).AddComponent<Animation>().AddClip(new AnimationClip(), "grassTuft_001_wind_1_250");
			GameObject.Find("tuft").AddComponent<GrassTuftControl>();
			Obj("smoke", Obj("ship").transform).AddComponent<ParticleSystem>().enableEmission = false;
			GameObject.Find("ship").AddComponent<EarthShip>();
			Obj("impact").AddComponent<Impact>();
			Obj("planks").AddComponent<MeshRenderer>().gameObject.AddComponent<changeMaterial>();
			Obj("box", new Vector3(-10, 3, 0)).AddComponent<CharacterController>().gameObject.AddComponent<debug>();
		});
		Engine.Run(0.4f);

		Transform sky = GameObject.Find("sky").transform, cloud0 = sky.GetChild(0);
		Vector3 d = cloud0.position - Camera.main.transform.position;
		// Three clouds are expected under the sky, each between 4300 and 4400 units from the
		// camera horizontally and at the sky's height of 100.
		Assert.Equal(3, sky.childCount);
		Assert.InRange(new Vector2(d.x, d.z).magnitude, 4300f, 4400f);
		Assert.Equal(100f, cloud0.position.y, 2);

		Transform wind = GameObject.Find("wind/curls").transform;
		// Expected to hold 20 curls after 0.4 seconds with the 0.001 period, each within 2 units
		// of the generator's x of 50.
		Assert.Equal(20, wind.childCount);
		Assert.InRange(wind.GetChild(1).position.x, 48f, 52f);

		foreach (string style in new[] { "rope", "chain" }) {
			LineRenderer line = GameObject.Find(style).GetComponent<LineRenderer>();
			Assert.Equal(style == "rope" ? 0.2f : 0.3f, line.startWidth);
			Assert.StartsWith(style, line.sharedMaterial.name);
			Assert.Equal(2f, line.material.mainTextureScale.x);
			Assert.NotEqual(0f, Quaternion.Angle(Quaternion.identity, line.transform.rotation));
		}

		GameObject ripples = GameObject.Find("ripples(Clone)");
		// The ripple clone appears at the water box's x and z.
		Assert.True(ripples.transform.position == new Vector3(10, 1.005f, 0));
		// Ripples emit at 10 and the wader's droplets at 20 while it stands in the water.
		Assert.Equal(10f, ripples.particleSystem.emissionRate);
		Assert.Equal(20f, GameObject.Find("wader/droplets").particleSystem.emissionRate);

		Transform ripple = GameObject.Find("ripple").transform, splash = GameObject.Find("splash").transform;
		// The ripple, with its one-second delay, is expected at alpha 0.6 and scale 0.9 at this
		// point.
		Assert.Equal(0.6f, ripple.Find("waterRipples").renderer.material.color.a, 2);
		Assert.Equal(0.9f, ripple.localScale.x, 2);
		Assert.True(splash.localScale.y > 0.5f && splash.Find("waterSplash").renderer.material.color.a < 0.5f);
		Assert.Equal(48f, GameObject.Find("fall/foam").particleSystem.emissionRate);
		Assert.Equal(2f, GameObject.Find("fall").audio.minDistance);
		Material river = GameObject.Find("river").renderer.material;
		// The river scrolls its main texture down and its second foam texture sideways, both at
		// 0.06 per second of game time.
		Assert.Equal(-0.06f * Time.time, river.mainTextureOffset.y, 4);
		Assert.Equal(0.06f * Time.time, river.GetTextureOffset("_Foam2Tex").x, 4);
		// 144 degrees after 0.4 seconds equals 360 degrees per second.
		Assert.Equal(144f, Quaternion.Angle(Quaternion.identity, GameObject.Find("engine/magnetiteEngineHalo").transform.rotation), 1);
		Transform bird = GameObject.Find("bird").transform;
		Assert.InRange(bird.position.x, 0.4f, 1.2f);
		Assert.True(bird.forward.z > 0.99f);
		Vector3 cam = Camera.main.transform.position;
		// The sea copies the camera's x and z and keeps its own height of -5.
		Assert.True(GameObject.Find("sea").transform.position == new Vector3(cam.x, -5, cam.z));
		Assert.Equal(0.5f, GameObject.Find("tuft/grass").animation["grassTuft_001_wind_1_250"].speed);
		Assert.InRange(GameObject.Find("tuft").transform.localScale.y, 0.5f, 1.5f);
		Assert.True(GameObject.Find("ship/smoke").particleSystem.enableEmission);
		Assert.Equal(2.2f, GameObject.Find("impact").transform.localScale.x, 2);
		Assert.Equal("planches", GameObject.Find("planks").renderer.material.GetTexture("_MainTex").name);

		// By 2.1 seconds in total, the ripple, splash and impact objects are expected to have
		// destroyed themselves.
		Engine.Run(1.7f);
		foreach (string gone in new[] { "ripple", "splash", "impact" })
			Assert.Null(GameObject.Find(gone));
		CharacterController box = GameObject.Find("box").GetComponent<CharacterController>();
		Assert.True(box.isGrounded);
		// The box starts at y 3 and settles on the floor, whose top is at y 0. With the default
		// controller height of 2, its centre rests at y 1.
		Assert.Equal(1f, box.transform.position.y, 1);
		Assert.Empty(Engine.Errors);
	}
}
