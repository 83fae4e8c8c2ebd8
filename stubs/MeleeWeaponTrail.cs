// Stand-in for the asset-store melee trail script: only the Emit switch the game sets.
using UnityEngine;

public class MeleeWeaponTrail : MonoBehaviour
{
	public bool Emit = true;
}
