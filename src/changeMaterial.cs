using UnityEngine;

public class changeMaterial : MonoBehaviour {

	// Use this for initialization
	void Start () {
		Texture2D t = (Texture2D)Resources.Load ("Textures/planches");
		// A missing texture is only logged, and the assignment still runs.
		if (!t)
			Debug.Log ("Pb Texture!");
		renderer.material.SetTexture ("_MainTex", t);
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
