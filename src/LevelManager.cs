/*
 * Tracks which zone the active camera is in and passes the localized zone name to
 * NotificationManager when it changes. Each "Zone"-tagged object is a sphere with diameter equal
 * to its X scale, and the last match found wins. Checks wait one second after start and after each
 * level load, and run only in Game state.
 */
using UnityEngine;

public class LevelManager : MonoBehaviour
{
	private string		lastInZone = string.Empty;
	private string		inZone = string.Empty;
	/// <summary>
	/// Seconds to wait before checking, reset to 1 on every level load.
	/// </summary>
	private float		delay = 1f;

	void	Start ()
	{
	}
	public static LevelManager	Get()
	{
		GameObject	obj = GameObject.FindGameObjectWithTag("LevelManager");
		if (obj == null)
		{
			obj = (GameObject)Instantiate(Resources.Load("Prefabs/Utils/Managers/levelManager"));
		}
		return obj.GetComponent<LevelManager>();
	}
	void	Update()
	{

		if (delay > 0f)
		{
			delay -= Time.deltaTime;
			return ;
		}
		GameObject	cam = Utils.GetActiveCamera();
		if (cam == null)
			return ;
		if (GameManager.GetGameState() != GameManager.GameState.Game)
			return ;
		GameObject[]	zones = GameObject.FindGameObjectsWithTag("Zone");
		// Cleared each frame, so leaving every zone also counts as a change.
		inZone = string.Empty;
		foreach (GameObject obj in zones)
		{
			float dist = (cam.transform.position - obj.transform.position).magnitude;
			// For example, a localScale.x of 40 gives a radius of 20.
			if (dist < obj.transform.localScale.x / 2f)
			{
				inZone = Utils.GetLevelOf(obj);
			}
		}
		if (inZone != lastInZone)
		{
			string lk = MasterManager.Get().globalLocalization.GetLine(inZone);
			Debug.Log("ZOOOOOOOOOOOONE " + lk + " " + inZone);
			NotificationManager.Get().SetLocation(lk);
		}
		// Updated every frame so the notification fires only on transitions.
		lastInZone = inZone;
	}
	void	OnLevelWasLoaded(int level)
	{
		delay = 1f;
	}
}
