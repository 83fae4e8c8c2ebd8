/*
 * Rebuilds a level at Start from an imported model hierarchy. Children named starting with "pp"
 * are markers replaced by prefabs looked up by name, children whose names contain "collider" get a
 * MeshCollider and the Climbable tag, and "norender" children are hidden. Results go under new
 * objects named after the model plus "Generated" and "Colliders", and an earlier Generated object
 * is destroyed first. loadDictionary must run before loadSimplePrefab.
 */
using UnityEngine;
using System.Collections.Generic;

public class LevelEditorManager : MonoBehaviour {
	/// <summary>
	/// Maps an object name to the first GameObject found with that name; later duplicates are
	/// ignored.
	/// </summary>
	private Dictionary<string, GameObject> prefabList = new Dictionary<string, GameObject>();

	public Transform	levelFbx;
	/// <summary>
	/// Suffix counter for generated names, reset at each generateLevel.
	/// </summary>
	private int 	  	nb;

	private void Start()
	{
		if (levelFbx != null)
		{
			generateLevel(levelFbx.gameObject);
		}
	}

	private void Update()
	{
	}

	private void loadDictionary()
	{
		this.prefabList.Clear();
		// FindObjectsOfTypeAll also returns loaded assets and inactive objects, so any loaded
		// GameObject can serve as a prefab source.
		GameObject[] objs = (GameObject[])Resources.FindObjectsOfTypeAll(typeof(GameObject));
		
		foreach (GameObject anObj in objs)
		{
			if (!this.prefabList.ContainsKey(anObj.name))
				this.prefabList.Add(anObj.name, anObj);
		}
	}
	/// <summary>
	/// The key is the marker name up to the first '_' or '.', without its first two characters and
	/// in lower case; for example, "ppTree_01" gives "tree". It falls back to the key plus "root"
	/// and returns null if neither exists.
	/// </summary>
	private GameObject loadSimplePrefab(Transform t, Transform parent)
	{
		string[]	splitted = t.gameObject.name.Split(new char[]{'_', '.'});
		string	name = splitted[0];
		name = name.Substring(2).ToLower();

		if (!prefabList.ContainsKey(name))
		{
			name = name + "root";
			if (!prefabList.ContainsKey(name))
			{
				return null;
			}
		}

		GameObject	obj = (GameObject)Instantiate(this.prefabList[name]);
		obj.transform.position = t.position;
		// Adds 90 degrees about X when the new object's rotation quaternion has an x component of
		// at most 0.1 in magnitude, otherwise 0, before copying the marker's angles.
		float	dr = Mathf.Abs(obj.transform.rotation.x) <= 0.1f ? 90 : 0;
		obj.transform.rotation = Quaternion.Euler(t.rotation.eulerAngles.x + dr, t.rotation.eulerAngles.y, t.rotation.eulerAngles.z);
		// The marker's Y and Z scales are swapped when copied.
		obj.transform.localScale = new Vector3(t.localScale.x, t.localScale.z, t.localScale.y);
		obj.transform.parent = parent;
		obj.name += nb.ToString();
		nb++;

		return obj;
	}
	private void generateLevel(GameObject g) //Proceeds to insertion of prefabs.
	{
		loadDictionary();
		//Destroy prefab markers to prepare for insertion and rebuild of level.

		List<GameObject>	deleteList = new List<GameObject>();
		List<Transform>		collidersList = new List<Transform>();
		GameObject			previousGenObject = GameObject.Find(g.name + "Generated");
		DestroyImmediate(previousGenObject);
		GameObject			genObject = new GameObject(g.name + "Generated");
		GameObject			genCollObject = new GameObject(g.name + "Colliders");
		nb = 0;
		// Only direct children are scanned; for a matched marker, one level of its children is
		// also converted and parented under the new prefab.
		foreach (Transform child in g.transform)
		{
			string nameObj = child.gameObject.name;

			if (nameObj[0] == 'p' && nameObj[1] == 'p') //Is a prefab
			{
				Debug.Log("Processing " + nameObj);
				GameObject genChild = loadSimplePrefab(child, genObject.transform);
				if (genChild != null)
				{
					foreach (Transform gChild in child.gameObject.transform)
					{
						this.loadSimplePrefab(gChild, genChild.transform);
					}
				}
				// Markers are destroyed after the loop, since destroying them while enumerating
				// g.transform would change the list being walked.
				deleteList.Add(child.gameObject);
			}
			else
			{
				if (nameObj.ToLower().Contains("collider"))
				{
					Debug.Log("Processing " + nameObj + "Add collider");
					child.gameObject.AddComponent(typeof(MeshCollider));
					child.gameObject.tag = "Climbable";
					collidersList.Add(child);
				}
				if (nameObj.ToLower().Contains("norender"))
				{
					child.gameObject.renderer.enabled = false;
				}
			}
		}

		// Collider objects are reparented after the loop for the same reason.
		foreach (Transform coll in collidersList)
		{
			coll.parent = genCollObject.transform;
		}

		foreach (GameObject del in deleteList)
		{
			DestroyImmediate(del);
		}
	}
}
