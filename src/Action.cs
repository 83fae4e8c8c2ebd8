/// <summary>
/// The contextual action the hero can do on what is in front of him; the HUD shows its prompt
/// instead of the primary item while it is not None.
/// </summary>
[System.Serializable]
public enum Action
{
	None,
	Save,
	Speak,
	Look,
	OpenDoor,
	OpenSwitch,
	OpenChest
}
