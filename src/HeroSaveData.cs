/// <summary>
/// The hero's saved state: life and climb force (the HUD draws one bar per unit of lifeMax),
/// money, items indexed by ItemName, and the missions the story can give.
/// </summary>
[System.Serializable]
public class HeroSaveData
{
	public float life;
	public float lifeMax;
	// Climbing drains one unit per second and standing refills it, so climbForceMax is the
	// number of seconds the hero can climb in a row.
	public float climbForce;
	public float climbForceMax;
	public bool swimEnabled;
	public int money;
	public Item[] items;
	public Mission[] missions;

	public HeroSaveData()
	{
		lifeMax = 5f;
		life = lifeMax;
		climbForceMax = 5f;
		climbForce = climbForceMax;
		swimEnabled = false;
		money = 0;

		items = new Item[(int)ItemName.Grapple + 1];
		items[(int)ItemName.None] = new Item(false, 0, 0f);
		items[(int)ItemName.Bo] = new Item(false, 0, 0f);
		items[(int)ItemName.Arrow] = new Item(false, 10, 40f);
		items[(int)ItemName.Stones] = new Item(false, 0, 30f);
		items[(int)ItemName.Grapple] = new Item(false, 0, 20f);

		missions = new Mission[]
		{
			new Mission("theEgg", 50),
			new Mission("thePirateWarehouse", 100)
		};
	}

	public void EnableItem(ItemName i)
	{
		items[(int)i].enabled = true;
	}

	/// <summary>
	/// Makes the mission appear in the link menu, unread, so the "new mission" note shows until it
	/// is viewed. A key that names no mission is ignored; enabling it again changes nothing.
	/// </summary>
	public void EnableMission(string key)
	{
		Mission m = GetMission(key);
		if (m == null || m.enabled)
			return;
		m.enabled = true;
		m.read = false;
	}

	public bool IsMissionComplete(string key)
	{
		Mission m = GetMission(key);
		return m != null && m.done;
	}

	public bool HasUnreadMission()
	{
		foreach (Mission m in missions)
		{
			if (m.enabled && !m.read)
				return true;
		}
		return false;
	}

	private Mission GetMission(string key)
	{
		foreach (Mission m in missions)
		{
			if (m.name == key)
				return m;
		}
		return null;
	}
}
