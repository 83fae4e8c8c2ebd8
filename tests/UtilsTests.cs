/*
 * Checks Utils on hand-built hierarchies: full names, top parents, level names taken from a
 * Generated top object, and which tagged ancestor decides the side. It also checks FormatSeconds,
 * camera line of sight, and BackUp returning a fallen hero to its last recorded ground. Child
 * creates a named, tagged child so that each case builds exactly the hierarchy it needs.
 */
using UnityEngine;
using Xunit;

public class UtilsTests
{
	static GameObject Child (GameObject parent, string name, string tag)
	{
		GameObject go = new GameObject(name);
		go.tag = tag;
		go.transform.parent = parent.transform;
		return go;
	}

	[Fact]
	public void NamesSidesAndLevelsFollowTheHierarchy ()
	{
		World.Reset();
		GameObject level = new GameObject("eagleIslandGenerated");
		GameObject guard = Child(level, "guard", "Guard");
		GameObject bo = Child(Child(guard, "hand", "Untagged"), "bo", "Weapon");
		GameObject hero = Child(level, "hero", "Player");
		GameObject bow = Child(hero, "bow", "Untagged");

		Assert.Equal("eagleIslandGenerated/guard/hand/bo", Utils.GetFullName(bo));
		Assert.Same(level, Utils.GetTopParent(bo));
		// The level is the top parent's name without its Generated suffix: eagleIslandGenerated
		// gives eagleIsland.
		Assert.Equal("eagleIsland", Utils.GetLevelOf(bo));
		Assert.Same(guard, Utils.GetGuard(bo));
		// bo lies under the guard and not under the hero, so GetPlayer finds no player.
		Assert.Null(Utils.GetPlayer(bo));
		Assert.Same(hero, Utils.GetPlayer(bow));
		Assert.Null(Utils.GetGuard(bow));
		// The highest tag decides the side: the guard's weapon is on the guard's side.
		Assert.Same(guard, Utils.GetUpperTaggedObject(bo));
		Assert.Equal("Guard", Utils.UpperTag(bo));
		Assert.Equal("Player", Utils.UpperTag(bow));
		Assert.NotEqual(Utils.UpperTag(bo), Utils.UpperTag(bow));
	}

	[Fact]
	public void FormatSecondsShowsHoursMinutesAndSeconds ()
	{
		// Seconds are truncated, not rounded: 59.9 gives 0:00:59, and 3725.4, which is 1 hour, 2
		// minutes and 5.4 seconds, gives 1:02:05.
		Assert.Equal("0:00:59", Utils.FormatSeconds(59.9f));
		Assert.Equal("1:02:05", Utils.FormatSeconds(3725.4f));
	}

	[Fact]
	public void CameraSeesATargetInViewUnlessBehindOrHidden ()
	{
		World.Reset();
		GameObject cam = new GameObject("camera");
		cam.AddComponent<Camera>();
		Transform target = World.Box("target", new Vector3(0, 0, 10), Vector3.one).transform;
		// A new camera sits at the origin looking along +z, so a target at z 10 is in view and one
		// at z -10 is behind it.
		Assert.True(Utils.CameraSees(cam, target));

		target.position = new Vector3(0, 0, -10);
		Assert.False(Utils.CameraSees(cam, target));

		target.position = new Vector3(0, 0, 10);
		// A wall at z 5 lies between the camera and the target and blocks the view.
		World.Box("wall", new Vector3(0, 0, 5), new Vector3(3, 3, 1));
		Assert.False(Utils.CameraSees(cam, target));
	}

	[Fact]
	public void BackUpBringsADrownedHeroBackToItsLastGround ()
	{
		GameObject hero = null;
		World.Level(() => {
			World.Box("floor", new Vector3(0, -0.5f, 0), new Vector3(20, 1, 20));
			hero = World.Hero(new Vector3(2, 1, 3));
		});
		// The hero records its ground once a second, last at 1.02 s: gone at 1.1 s, it records no other.
		Engine.Run(1.1f);
		MainCharacterControl control = hero.GetComponent<MainCharacterControl>();
		Vector3 ground = control.GetLastGroundPosition();
		Assert.True(Vector3.Distance(ground, new Vector3(2, 0, 3)) < 1.5f);

		// The hero is moved far off and below the floor; BackUp runs as a coroutine on the hero
		// for 6 seconds and must return it to the recorded ground.
		hero.transform.position = new Vector3(40, -5, 0);
		control.StartCoroutine(Utils.BackUp());
		Engine.Run(6f);
		Assert.True(Vector3.Distance(ground, hero.transform.position) < 0.1f, hero.transform.position.ToString());
		Assert.Empty(Engine.Errors);
	}
}
