/// <summary>
/// The items bound to the action buttons, chosen in the weapon wheel: left click sets primary,
/// right click secondary, middle click tertiary.
/// </summary>
[System.Serializable]
public class ControlsSaveData
{
	public ItemName primary = ItemName.None;
	public ItemName secondary = ItemName.None;
	public ItemName tertiary = ItemName.None;
}
