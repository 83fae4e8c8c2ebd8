/// <summary>
/// One of the hero's items: whether he has it, how much ammunition it has left (only arrows use
/// it) and how far it reaches when aimed, in world units.
/// </summary>
[System.Serializable]
public class Item
{
	public bool enabled;
	public int ammo;
	public float range;

	public Item(bool enabled, int ammo, float range)
	{
		this.enabled = enabled;
		this.ammo = ammo;
		this.range = range;
	}
}
