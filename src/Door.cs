/*
 * Slides a door's mesh sideways once Open is called. Start stores the rest position as both start
 * and target, so Update moves nothing until Open shifts the target.
 */
using UnityEngine;

public class Door : MonoBehaviour {

	private bool isOpened = false;
	Vector3 pos0;
	Vector3 pos1;
	GameObject mesh;

	public bool IsOpened(){
		return isOpened;
	}

	public bool HasSwitch(){
		Switch sw = GetComponentInChildren<Switch> ();
		if (sw != null) {
			return true;
		} else {
			return false;
		}
	}

	// Use this for initialization
	void Start () {

		mesh = GetComponentInChildren<MeshRenderer>().gameObject;
		
		pos0 = mesh.transform.position;
		pos1 = pos0;
	}
	
	// Update is called once per frame
	void Update () {

		if (mesh.transform.position != pos1) {
			// Each frame covers 5% of the remaining gap, so the door eases in and its speed
			// depends on frame rate.
			mesh.transform.position = Vector3.Lerp(mesh.transform.position, pos1,0.05f);
		}

	}

	public void Open(){
		if (!isOpened) {
			// The offset runs along the door's right axis, 1.75 times the collider's vertical
			// half-height; a half-height of 2 gives 3.5 units.
			pos1 = pos0 + transform.right * collider.bounds.extents.y * 1.75f;

			Debug.Log("going from " + pos0 + " to " + pos1 + " d=" + Vector3.Distance( pos0, pos1) 
			          + " ext=" + collider.bounds.extents);
			
			isOpened = true;

		}
	}

}
