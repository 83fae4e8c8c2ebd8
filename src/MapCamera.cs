/*
 * Builds a hidden top-down orthographic camera that renders into a 1024×1024 render texture. Each
 * frame it follows the player on the XZ plane from height 1000 and zooms with the scroll wheel.
 * Because the camera stays disabled, it only draws when RenderWithShader is called in Update,
 * which happens only while page 2 of the link menu is open. GetCamera returns null-free results
 * only after Start has created the camera object.
 */
using UnityEngine;

public class MapCamera : MonoBehaviour {
	public Shader mapShader;

	GameObject mapCamera;
	RenderTexture texture;

	GameObject player;

	public Camera GetCamera(){
		return mapCamera.camera;
	}

	// Use this for initialization
	void Start () {
		texture = new RenderTexture (1024, 1024, 16);
		mapCamera = new GameObject ();
		mapCamera.AddComponent<Camera> ();
		mapCamera.camera.isOrthoGraphic = true;
		mapCamera.camera.orthographicSize = 15.0f;
		mapCamera.camera.useOcclusionCulling = false;
		mapCamera.camera.targetTexture = texture;
		mapCamera.AddComponent<DontDestroyOnLoad> ();
		mapCamera.transform.rotation = Quaternion.Euler (90.0f, 0.0f, 0.0f);
		mapCamera.transform.position = new Vector3 (0.0f, 1000.0f, 0.0f);
		mapCamera.camera.nearClipPlane = 1.0f;
		mapCamera.camera.farClipPlane = 999.9f;
		mapCamera.camera.clearFlags = CameraClearFlags.SolidColor;
		mapCamera.camera.backgroundColor = new Color(0.0f, 0.0f, 0.0f, 0.5f);
		// Disabled so Unity never renders it on its own; the map texture changes only through the
		// explicit RenderWithShader call in Update.
		mapCamera.camera.enabled = false;

		mapCamera.camera.SetReplacementShader (mapShader, string.Empty);
	}

	// Update is called once per frame
	void Update () {
		if (!player)
			player = GameObject.FindGameObjectWithTag ("Player");
		if (!player)
			return;
		// While page 2 of the link menu is open, the camera keeps its last position, so the shown
		// map does not recenter on the player.
		if (GameManager.GetInGameState () == GameManager.InGameState.LinkMenu && SaveData.menu.linkCurrentMenu == 2) {
		} else {
			mapCamera.transform.position = new Vector3 (player.transform.position.x, 1000.0f, player.transform.position.z);
			mapCamera.camera.aspect = 1.0f;
		}
		// The factor works out to 1 - scroll/2: a scroll of 0 keeps the size, +0.1 gives 0.95
		// (zoom in) and -0.1 gives 1.05; the next line clamps the result to 3..300.
		mapCamera.camera.orthographicSize *= (-Input.GetAxis ("Mouse ScrollWheel") + 3)/2.0f-0.5f;
		mapCamera.camera.orthographicSize = Mathf.Clamp(mapCamera.camera.orthographicSize, 3.0f, 300.0f);

		GameObject[] guards = GameObject.FindGameObjectsWithTag ("Guard");
		// Layers 11, 15, 16 and 17 are left out of the map render.
		mapCamera.camera.cullingMask = ~((1<<11) | (1<<15) | (1<<16) | (1<<17));

		Shader.SetGlobalColor (Shader.PropertyToID ("_MapColor"), new Color (0.075f, 0.0375f, 0.0f, 1.0f));
		if ( GameManager.GetInGameState () == GameManager.InGameState.LinkMenu
		    && SaveData.menu.linkCurrentMenu == 2 ) {
			mapCamera.camera.RenderWithShader(mapShader, "RenderType");
		}
		mapCamera.camera.clearFlags = CameraClearFlags.SolidColor;
	}
}
