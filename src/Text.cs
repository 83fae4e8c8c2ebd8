/*
 * Treats the object as readable only when textName is "constructionPanel", and Look plays the
 * dialog with that key.
 */
using UnityEngine;

public class Text : MonoBehaviour {

	public string textName = string.Empty;

	private GameObject player;

	public bool IsReadable(){
				return GetStartDialogKey() != string.Empty;
		}

	private string GetStartDialogKey(){
		if (textName == "constructionPanel") {
			return "constructionPanel";		
		} else {
			return string.Empty;		
		}

	}

	public void Look(){

		MasterManager.GetDialogPlayer ().Play (GetStartDialogKey ());

		}

	// Update is called once per frame
	void Update () {
	
		}


}
