/*
 * Builds small combat scenes and checks how a guard (ia) loses life, falls asleep and starts
 * tracking the hero. Guard creates a calm guard on a character controller. Fight builds the
 * ground, the hero and a guard inside World.Level, enables and equips an item, then waits past the
 * fade-in so input counts. Fight stores the hero in the static field, and the bo test reads its
 * Animator from there; the last test skips Fight and calls SetDamage directly.
 */
using UnityEngine;
using Xunit;

public class CombatTests
{
	/// <summary>
	/// Replaced on every Fight call, so it only points at the hero of the latest level.
	/// </summary>
	static GameObject hero;

	/// <summary>A guard like the tutorial's Bob: tagged Guard, on a character controller, kept calm.</summary>
	static ia Guard (Vector3 at)
	{
		GameObject g = new GameObject("guard");
		g.tag = "Guard";
		g.transform.position = at;
		CharacterController c = g.AddComponent<CharacterController>();
		c.radius = 0.5f;
		c.height = 2f;
		c.center = Vector3.up;
		ia guard = g.AddComponent<ia>();
		// Calm means the guard stays Idle; the tracking test reads Idle first, then clears this
		// flag.
		guard.keepCalm = true;
		return guard;
	}

	/// <summary>The hero at the origin facing +z with the item as primary, a guard ahead, past the fade-in.</summary>
	static ia Fight (ItemName item, float guardDistance)
	{
		ia guard = null;
		World.Level(() => {
			World.Box("ground", new Vector3(0f, -0.5f, 0f), new Vector3(40f, 1f, 40f));
			hero = World.Hero(Vector3.zero);
			guard = Guard(new Vector3(0f, 0f, guardDistance));
		});
		SaveData.hero.EnableItem(item);
		SaveData.controls.primary = item;
		// 4.5 s passes the fade-in; before it, Fire1 would not be read.
		Engine.Run(4.5f);
		return guard;
	}

	[Fact]
	public void BoSlashesPutAGuardToSleep ()
	{
		ia guard = Fight(ItemName.Bo, 1.2f);
		Animator animator = hero.GetComponentInChildren<Animator>();
		// Each pass presses Fire1 for a frame and raises AttackHitR so the blow lands, taking life
		// from 3 to 2, 1 and then 0. It then raises AttackEnd for a frame so the slash ends before
		// the next one.
		for (int i = 0; i < 3; i++) {
			Assert.NotEqual(ia.State.Sleep, guard.GetState());
			Engine.SetButton("Fire1", true);
			Engine.Frame();
			Engine.SetButton("Fire1", false);
			animator.SetFloat("AttackHitR", 1f);
			Engine.Run(0.2f);
			Assert.Equal(2 - i, guard.life);
			animator.SetFloat("AttackHitR", 0f);
			animator.SetFloat("AttackEnd", 1f);
			Engine.Frame();
			animator.SetFloat("AttackEnd", 0f);
			Engine.Run(0.2f);
		}
		Assert.Equal(ia.State.Sleep, guard.GetState());
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void AnArrowTheHeroShootsHitsAGuard ()
	{
		ia guard = Fight(ItemName.Arrow, 6f);
		// Read before the shot, so the test checks a drop of one whatever the starting count.
		int ammo = SaveData.hero.items[(int)ItemName.Arrow].ammo;
		Engine.SetButton("Fire1", true);
		Engine.Run(0.2f);
		Engine.SetButton("Fire1", false);
		Engine.Frame();
		GameObject arrow = GameObject.Find("arrowRoot(Clone)");
		Assert.True(arrow);
		Assert.Equal(ammo - 1, SaveData.hero.items[(int)ItemName.Arrow].ammo);
		Engine.Run(0.5f);
		// A destroyed Unity object converts to false, so within 0.5 s the arrow hit and was
		// removed.
		Assert.False(arrow);
		Assert.Equal(2f, guard.life);
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void AGuardTracksTheHeroItSeesUnlessKeptCalm ()
	{
		ia guard = Fight(ItemName.None, 6f);
		Assert.Equal(ia.State.Idle, guard.GetState());
		guard.keepCalm = false;
		Engine.Run(1f);
		Assert.Equal(ia.State.Track, guard.GetState());
		// The guard started at z 6, so under 5 means it moved toward the hero at the origin.
		Assert.True(guard.transform.position.z < 5f);
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void TheSameHitNumberTwiceHurtsOnce ()
	{
		World.Reset();
		ia guard = Guard(Vector3.zero);
		// The repeated hit number 7 is ignored and the new number 8 hurts: 3 → 2 → 2 → 1.
		guard.SetDamage(1f, Vector3.zero, 7, "bo");
		guard.SetDamage(1f, Vector3.zero, 7, "bo");
		Assert.Equal(2f, guard.life);
		guard.SetDamage(1f, Vector3.zero, 8, "bo");
		Assert.Equal(1f, guard.life);
	}
}
