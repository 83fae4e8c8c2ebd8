using UnityEngine;

public class Switch : MonoBehaviour {

	private bool isOpened = false;

	public string key = string.Empty;

	public bool IsOpened(){
		return isOpened;
	}

	// Use this for initialization
	void Start () {
	}

	// Update is called once per frame
	void Update () {

	}

	public void Open(){
		
		if (!isOpened) {

			// Opens every door under the same parent, including this switch's siblings.
			Door[] doors = transform.parent.GetComponentsInChildren<Door>();

			foreach( Door d in doors ){
				d.Open();
			}

			isOpened = true;

		}

	}

}
