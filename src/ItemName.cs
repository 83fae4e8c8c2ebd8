/// <summary>
/// The hero's items. The values index HeroSaveData.items and the animator's GetItemNb, so they
/// must not change: None 0, Bo 1, Arrow 2, Stones 3, Grapple 4 (the last, which sizes the arrays).
/// </summary>
[System.Serializable]
public enum ItemName
{
	None = 0,
	Bo = 1,
	Arrow = 2,
	Stones = 3,
	Grapple = 4
}
