/*
 * Drives the hero's MainCharacterControl through small scenes built with World, feeds it axes and
 * buttons through Engine, then checks its state, its position and SaveData. Scene lays a floor,
 * places the hero, adds the extra geometry and waits out the fade-in. Wall, Place, RunAndJump and
 * EndAttack are the moves that several tests share. Scene sets the static hero field, and the
 * Control, State, At and Anim properties read through it, so Scene must run before any of them.
 * The tests cover movement, the bo, arrow, stone and grapple items, and the limits of slope,
 * climbable tag, ceiling and climb force.
 */
using UnityEngine;
using Xunit;

/// <summary>
/// The hero's movement and items in small scenes driven by the stand-in's input, then the rules its
/// controller rests on.
/// </summary>
public class HeroTests
{
	/// <summary>
	/// Set inside Scene; the properties below look it up again on each read, so they follow the
	/// current scene's hero.
	/// </summary>
	static GameObject hero;
	static MainCharacterControl Control { get { return hero.GetComponent<MainCharacterControl>(); } }
	static MainCharacterControl.State State { get { return Control.GetState(); } }
	static Vector3 At { get { return hero.transform.position; } }
	static Animator Anim { get { return hero.GetComponentInChildren<Animator>(); } }

	/// <summary>A floor, the hero at 'at' and what build adds, run until the fade-in ends and input counts.</summary>
	static void Scene (Vector3 at, System.Action build)
	{
		World.Level(() => {
			World.Box("floor", new Vector3(0f, -0.5f, 0f), new Vector3(40f, 1f, 40f));
			hero = World.Hero(at);
			build();
		});
		// Before the 4.5 s fade-in ends, input is not acted on.
		Engine.Run(4.5f);
	}

	static void Wall (Vector3 center, Vector3 size)
	{
		// Only walls with this tag are climbed; GroundWallAndCeilingLimits checks that an untagged
		// wall of the same size is not.
		World.Box("wall", center, size).tag = "Climbable";
	}

	/// <summary>Puts the hero somewhere new, past the wait before it may jump again.</summary>
	static void Place (Vector3 at)
	{
		Control.SetPosition(at);
		// Without this wait, a RunAndJump right after a move could press Jump before a new jump is
		// allowed.
		Engine.Run(0.3f);
	}

	/// <summary>Runs forward for a moment and jumps; Vertical stays held.</summary>
	static void RunAndJump ()
	{
		Engine.SetAxis("Vertical", 1f);
		// 0.3 s of running builds speed toward the wall before the jump.
		Engine.Run(0.3f);
		World.Press("Jump");
	}

	// Movement ---------------------------------------------------------------------------------

	[Fact]
	public void RunsWhereTheCameraLooksThenJumpsAndLands ()
	{
		Scene(Vector3.zero, () => {});
		// 30 frames at 3 degrees per unit of Mouse X turn the camera to look along +x.
		Engine.SetAxis("Mouse X", 1f);
		Engine.Run(0.6f);
		Engine.SetAxis("Mouse X", 0f);
		// Vertical now runs along the camera's new view, +x.
		Engine.SetAxis("Vertical", 1f);
		Engine.Run(1f);
		Engine.SetAxis("Vertical", 0f);
		// About 5 m in 1 s along +x, with z held near 0, shows that running follows the camera.
		Assert.InRange(At.x, 4f, 6f);
		Assert.InRange(At.z, -0.2f, 0.2f);

		World.Press("Jump");
		Engine.Run(0.3f);
		Assert.Equal(MainCharacterControl.State.Jump, State);
		// 0.3 s after the press the hero is still in Jump and above 0.8 m; a second later it is
		// back on the floor at y 0 and running.
		Assert.True(At.y > 0.8f);
		Engine.Run(1f);
		Assert.Equal(MainCharacterControl.State.Run, State);
		Assert.InRange(At.y, 0f, 0.01f);
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void SlidesDownASteepSlope ()
	{
		Scene(Vector3.zero, () => {
			// Tilted 70 degrees, its normal is only about 0.34 up, below the 0.5 that holds the
			// hero, so it slides.
			World.Box("slope", new Vector3(0f, 2f, 6f), new Vector3(4f, 0.5f, 6f)).transform.rotation = Quaternion.Euler(-70f, 0f, 0f);
		});
		// Dropped onto the slope's upper part; it slides within 0.2 s and ends up beyond the
		// slope's lower end (y under 0.2, z under 5).
		Control.SetPosition(new Vector3(0f, 3.5f, 6f));
		Engine.Run(0.2f);
		Assert.Equal(MainCharacterControl.State.Slide, State);
		Engine.Run(1.5f);
		Assert.Equal(MainCharacterControl.State.Run, State);
		Assert.True(At.y < 0.2f && At.z < 5f, "at the foot of the slope: " + At);
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void ClimbsAWallInStepsAndGetsUpOnTop ()
	{
		// The wall's face is at z 3 (centre 5, depth 4) and its top is at 4 m.
		Scene(Vector3.zero, () => Wall(new Vector3(0f, 2f, 5f), new Vector3(6f, 4f, 4f)));
		RunAndJump();
		Engine.Run(0.4f);
		Assert.Equal(MainCharacterControl.State.Climb, State);
		// Recorded so the check can show that 0.4 s of climbing lifts the hero over 0.4 m and
		// spends over 0.3 force.
		float y = At.y, force = SaveData.hero.climbForce;
		Engine.Run(0.4f);
		Assert.Equal(MainCharacterControl.State.Climb, State);
		Assert.True(At.y > y + 0.4f && SaveData.hero.climbForce < force - 0.3f);

		Engine.Run(0.3f);
		// Vertical is released once the climb is over the edge; the hero should stand above 3.99 m
		// and past the face at z 3.
		Engine.SetAxis("Vertical", 0f);
		Engine.Run(0.7f);
		Assert.Equal(MainCharacterControl.State.Run, State);
		Assert.True(At.y > 3.99f && At.z > 3f, "on top: " + At);
		force = SaveData.hero.climbForce;
		Engine.Run(2f);
		// After 2 s on top the force has grown by more than 0.4, so it refills on the ground.
		Assert.True(SaveData.hero.climbForce > force + 0.4f);
		Assert.Empty(Engine.Errors);
	}

	/// <summary>The hero walks from the floor's edge into a 4 m deep pool.</summary>
	static void WalkIntoThePool (bool swimEnabled)
	{
		// The start at z 18 is 2 m before the floor edge at z 20. The water spans z 20 to 30.
		Scene(new Vector3(0f, 0f, 18f), () => {
			World.Box("bottom", new Vector3(0f, -4.5f, 25f), new Vector3(40f, 1f, 10f));
			GameObject water = World.Box("water", new Vector3(0f, 0f, 25f), new Vector3(40f, 4f, 10f));
			water.tag = "Water";
			// Layer 4 is Unity's built-in Water layer.
			water.layer = 4;
			BoxCollider box = water.GetComponent<BoxCollider>();
			// Lowered 2 m, the trigger covers y −4 to 0, down to the top of the bottom box at −4.
			box.center = new Vector3(0f, -2f, 0f);
			box.isTrigger = true;
		});
		// Set after Scene, so it holds when the hero reaches the water.
		SaveData.hero.swimEnabled = swimEnabled;
		Engine.SetAxis("Vertical", 1f);
		// 1.2 s at full Vertical carries the hero from z 18 past the edge into the pool.
		Engine.Run(1.2f);
	}

	[Fact]
	public void SwimsInDeepWater ()
	{
		WalkIntoThePool(true);
		Assert.Equal(MainCharacterControl.State.Swim, State);
		float z = At.z;
		Engine.Run(1f);
		Engine.SetAxis("Vertical", 0f);
		Engine.Run(3f);
		Assert.Equal(MainCharacterControl.State.Swim, State);
		// More than 2 m gained and a float depth between −1.5 and −0.9 m, below the surface at 0.
		Assert.True(At.z > z + 2f);
		Assert.InRange(At.y, -1.5f, -0.9f);
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void DrownsAndComesBackToTheLastGround ()
	{
		WalkIntoThePool(false);
		Engine.SetAxis("Vertical", 0f);
		Assert.Equal(MainCharacterControl.State.Drown, State);
		Engine.Run(5f);
		Assert.Equal(MainCharacterControl.State.Run, State);
		// The last ground position is exactly the start point, and after 5 s the hero stands
		// within 1 cm of it.
		Assert.Equal(new Vector3(0f, 0f, 18f), Control.GetLastGroundPosition());
		Assert.True((At - Control.GetLastGroundPosition()).magnitude < 0.01f, "back at " + At);
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void StunnedWhenHurtAndBackToTheTitleAtNoLife ()
	{
		Scene(Vector3.zero, () => {});
		// A 1-point blow from +x takes life from 5 to 4, stuns the hero at once and pushes it more
		// than 0.5 m along x within 1 s.
		Control.Damage(1f, new Vector3(2f, 0f, 0f), -1, "guard");
		Assert.Equal(MainCharacterControl.State.Stunned, State);
		Assert.Equal(4f, SaveData.hero.life);
		Engine.Run(1f);
		Assert.Equal(MainCharacterControl.State.Run, State);
		Assert.True(At.x > 0.5f, "pushed by the blow: " + At);

		// Four more points bring life to 0; the hero stays Stunned, and 4.5 s later the title
		// level is loaded.
		Control.Damage(4f, Vector3.zero, -1, "guard");
		Engine.Run(1f);
		Assert.Equal(MainCharacterControl.State.Stunned, State);
		Engine.Run(4.5f);
		Assert.Equal("titleMenu", Application.loadedLevelName);
		Assert.Empty(Engine.Errors);
	}

	// Items ------------------------------------------------------------------------------------

	static void EndAttack ()
	{
		// AttackEnd is raised for one frame, then one more frame runs with it low, so a chained
		// attack or the return to Run is taken.
		Anim.SetFloat("AttackEnd", 1f);
		Engine.Frame();
		Anim.SetFloat("AttackEnd", 0f);
		Engine.Frame();
	}

	[Fact]
	public void SlashesACombo_AndAMegaAttackAfterAChargedPress ()
	{
		Scene(Vector3.zero, () => {});
		SaveData.hero.EnableItem(ItemName.Bo);
		SaveData.controls.primary = ItemName.Bo;
		World.Press("Fire1");
		Assert.Equal(MainCharacterControl.State.Slash, State);
		Assert.Equal(1, Anim.GetInteger("AttackNumber"));
		// Pressed again while the animation allows a next attack: chained when this one ends.
		Anim.SetFloat("AttackNext", 1f);
		World.Press("Fire1");
		Anim.SetFloat("AttackNext", 0f);
		EndAttack();
		Assert.Equal(2, Anim.GetInteger("AttackNumber"));
		EndAttack();
		Assert.Equal(MainCharacterControl.State.Run, State);

		// Held: a slash, then the charge; released after more than a second: the mega attack.
		Engine.SetButton("Fire1", true);
		Engine.Run(0.1f);
		EndAttack();
		// 1.1 s more of holding passes the one-second charge; the hero waits in Run until release.
		Engine.Run(1.1f);
		Assert.Equal(MainCharacterControl.State.Run, State);
		Engine.SetButton("Fire1", false);
		Engine.Run(0.1f);
		Assert.Equal(MainCharacterControl.State.Slash, State);
		// Number 100 marks the mega attack, and the bo's weapon deals 5 damage in it.
		Assert.Equal(100, Anim.GetInteger("AttackNumber"));
		Assert.Equal(5f, GameObject.Find("boRoot(Clone)").GetComponent<Weapon>().damage);
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void ShootsArrowsThatSpendAmmo_AndSlingStones ()
	{
		Scene(Vector3.zero, () => {});
		SaveData.hero.EnableItem(ItemName.Arrow);
		SaveData.hero.EnableItem(ItemName.Stones);
		SaveData.controls.primary = ItemName.Arrow;
		SaveData.controls.secondary = ItemName.Stones;
		Engine.SetButton("Fire1", true);
		Engine.Run(0.2f);
		Assert.True(Anim.GetBool("IsAiming"));
		Engine.SetButton("Fire1", false);
		Engine.Frame();
		GameObject arrow = GameObject.Find("arrowRoot(Clone)");
		Assert.Equal(9, SaveData.hero.items[(int)ItemName.Arrow].ammo);
		Engine.Frame();
		// One frame after release, the arrow is past z 0.5 along the camera's +z view.
		Assert.True(arrow.transform.position.z > 0.5f, "flies where the camera looks");

		Engine.SetButton("Fire2", true);
		Engine.Run(0.2f);
		Engine.SetButton("Fire2", false);
		Engine.Frame();
		Assert.NotNull(GameObject.Find("slingStoneRoot(Clone)"));
		// Unchanged after the stone, so slinging spends no arrows.
		Assert.Equal(9, SaveData.hero.items[(int)ItemName.Arrow].ammo);
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void GrapplesToAClimbableWall_TheCrosshairShowingWhereItCan ()
	{
		Scene(Vector3.zero, () => Wall(new Vector3(0f, 2f, 10f), new Vector3(10f, 6f, 1f)));
		SaveData.hero.EnableItem(ItemName.Grapple);
		SaveData.controls.primary = ItemName.Grapple;
		// The crosshair falls on the wall's foot: no room to climb there.
		Engine.SetButton("Fire1", true);
		Engine.Run(0.1f);
		// "redTarget" at the screen-centre rectangle marks an aim the grapple can't use; looking
		// up switches it to "target".
		Assert.Contains("50, 50) redTarget", Engine.Screen());
		// Looking up puts it higher on the wall.
		Engine.SetAxis("Mouse Y", 1f);
		Engine.Run(0.1f);
		Engine.SetAxis("Mouse Y", 0f);
		Engine.Frame();
		Assert.Contains("50, 50) target", Engine.Screen());
		Engine.SetButton("Fire1", false);
		Engine.Run(0.1f);
		Assert.Equal(MainCharacterControl.State.Graple, State);
		Engine.Run(0.3f);
		Assert.Equal(MainCharacterControl.State.Climb, State);
		// The wall's face is at z 9.5 (centre 10, depth 1), so z over 8.5 puts the hero against
		// it.
		Assert.True(At.z > 8.5f && At.y > 1f, "on the wall: " + At);
		Assert.Empty(Engine.Errors);
	}

	// Rules ------------------------------------------------------------------------------------

	[Fact]
	public void GroundWallAndCeilingLimits ()
	{
		Scene(Vector3.zero, () => {
			World.Box("slope", new Vector3(-12f, 2f, 0f), new Vector3(4f, 0.5f, 6f)).transform.rotation = Quaternion.Euler(-55f, 0f, 0f);
			// Same size as the climbable wall at x 12, but untagged.
			World.Box("plainWall", new Vector3(-4f, 3f, 3.5f), new Vector3(6f, 6f, 1f));
			// The ceiling's underside is at 2.3 m.
			World.Box("ceiling", new Vector3(4f, 2.8f, 0f), new Vector3(4f, 1f, 4f));
			Wall(new Vector3(12f, 3f, 3.5f), new Vector3(6f, 6f, 1f));
			// The roof spans y 4 to 5 and z 0.5 to 3.5, overhanging the climbable wall's face at z
			// 3.
			World.Box("roof", new Vector3(12f, 4.5f, 2f), new Vector3(6f, 1f, 3f));
		});
		// Ground: a normal at least 0.5 up (here 55 degrees) holds the hero.
		Control.SetPosition(new Vector3(-12f, 3f, 0f));
		Engine.Run(1f);
		Assert.Equal(MainCharacterControl.State.Run, State);
		// Rests on the slope between 1.5 and 3 m instead of sliding to the floor.
		Assert.InRange(At.y, 1.5f, 3f);

		// Only a wall tagged Climbable is climbed.
		Place(new Vector3(-4f, 0f, 0f));
		RunAndJump();
		Engine.Run(1f);
		Engine.SetAxis("Vertical", 0f);
		Assert.Equal(MainCharacterControl.State.Run, State);
		Assert.True(At.y < 0.01f);

		// A ceiling stops the jump at once.
		Place(new Vector3(4f, 0f, 0f));
		float top = 0f;
		World.Press("Jump");
		// Tracks the peak over 25 frames. A peak of 0.4–0.5 m, against over 0.8 m in open air,
		// shows that the ceiling cut the jump short.
		for (int i = 0; i < 25; i++) {
			Engine.Frame();
			top = Mathf.Max(top, At.y);
		}
		Assert.InRange(top, 0.4f, 0.5f);
		Assert.Equal(MainCharacterControl.State.Run, State);

		// A roof above the head stops the climb under it.
		Place(new Vector3(12f, 0f, 0f));
		RunAndJump();
		Engine.Run(2f);
		Assert.Equal(MainCharacterControl.State.Climb, State);
		// The climb stops between 1.4 and 2.2 m, below the roof.
		Assert.InRange(At.y, 1.4f, 2.2f);
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void ClimbForceDrainsToALetGo_AndRefillsUpToItsMaximumAfterASecondOnTheGround ()
	{
		Scene(Vector3.zero, () => Wall(new Vector3(0f, 3f, 3.5f), new Vector3(6f, 6f, 1f)));
		RunAndJump();
		// Set low so that 1 s of climbing drains it to 0.
		SaveData.hero.climbForce = 1f;
		Engine.Run(0.4f);
		Assert.Equal(MainCharacterControl.State.Climb, State);
		Engine.Run(1f);
		Assert.Equal(0f, SaveData.hero.climbForce);
		// At 0 force the hero leaves the wall in Eject.
		Assert.Equal(MainCharacterControl.State.Eject, State);
		Engine.SetAxis("Vertical", 0f);
		Engine.Run(1.5f);
		Assert.Equal(MainCharacterControl.State.Run, State);
		// Still 0 after 1.5 s: refilling waits until the hero has been on the ground for a second.
		Assert.Equal(0f, SaveData.hero.climbForce);
		Engine.Run(2f);
		Assert.InRange(SaveData.hero.climbForce, 0.4f, 1f);
		Engine.Run(10f);
		// After 10 s the force is capped at its maximum of 5.
		Assert.Equal(5f, SaveData.hero.climbForce);
		Assert.Empty(Engine.Errors);
	}
}
