/// <summary>
/// A mission of the link menu. The name is a localization key, also the stem of its detail keys
/// (name + "Who", "Where", "What"); money is the reward shown with it.
/// </summary>
[System.Serializable]
public class Mission
{
	public string name;
	public bool enabled;
	public bool read;
	public bool done;
	public int money;

	public Mission(string name, int money)
	{
		this.name = name;
		this.money = money;
		enabled = false;
		read = false;
		done = false;
	}
}
