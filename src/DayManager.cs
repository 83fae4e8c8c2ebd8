using UnityEngine;

public class DayManager : MonoBehaviour {
	// Member sun/sky.
	Transform sun, moon;
	Light sunLight, moonLight;
	GameObject mainCamera;
	float blend;

	// Sun.
	public float sunScale = 100f;
	public float sunDistance = 700f;
	public float moonScale = 150f;
	public float moonDistance = 700f;
	public float sunMaxIntensity = 1f;
	public float moonMaxIntensity = 0.5f;	
	public Color ambientLight = new Color(0.2f, 0.2f, 0.2f, 1f);
	public Color nightAmbientLight = new Color(0.2f, 0.2f, 0.2f, 1f);
	
	//Variables to manage sun's movement during the day.
	public float period = 60f;
	public float normalizedTime;
	public float normalizedTransitionTime = 0.2f;
	
	public float sunAngleY;
	public float moonAngleY;

	// Accessor: get the blend value.
	float GetBlend () {
		return blend;
	}
	
	// Accessor: get the night factor.
	public float GetNightFactor () {
		// Returns 1 at full night and 0 at full day.
		return blend;
	}

	public float GetDayFactor () {
		return 1f - blend;
	}

	// Accessor: Get day manager.
	public static DayManager Get () {
		GameObject dayManager = GameObject.FindGameObjectWithTag( "DayManager" );
		if ( !dayManager ) {
			// Used when the scene has no tagged manager; the prefab must carry the DayManager tag
			// or each call instantiates another copy.
			dayManager = (GameObject)Instantiate( Resources.Load( "Prefabs/Utils/Managers/dayManager" ) );
		}
		return dayManager.GetComponent<DayManager>();
	}

	// Initialization.
	void Start () {
		sun = transform.Find("sun");
		sunLight = sun.GetComponent<Light>();

		moon = transform.Find("moon");
		moonLight = moon.GetComponent<Light>();
		
		// Set ambient light.
		RenderSettings.ambientLight = ambientLight;

		// Get camera following hero.
		mainCamera = GameObject.FindGameObjectWithTag( "MainCamera" );

		// Assign skybox material.
		Debug.Log( "Set skybox" );
		RenderSettings.skybox = (Material)Resources.Load( "Materials/skybox" );
	}
	
	// Update is called once per frame
	void Update () {
		// (Re)init.
		if ( !mainCamera || !RenderSettings.skybox ) {
			// Start is run again to re-find the camera or reload the skybox after either is lost.
			Start();
		}
		// Alive ?
		if ( !mainCamera || !RenderSettings.skybox ) {
			return;
		}

		//Convert time to skybox transition variable
		normalizedTime += Time.deltaTime/period;
		
		//loop day
		if(normalizedTime>1f)
			normalizedTime-=1f;
			
		// Default covers the last stretch after dusk, from lastDuskTimecode to 1, as full night.
		blend = 1f;
		
		//Update skybox according to timecode
		float firstDawnTimecode = 0.25f - 0.5f*normalizedTransitionTime;
		float lastDawnTimecode = 0.25f + 0.5f*normalizedTransitionTime;
		float firstDuskTimecode = 0.75f - 0.5f*normalizedTransitionTime;
		float lastDuskTimecode = 0.75f + 0.5f*normalizedTransitionTime;
		
		//dawn = night (blend=1) ... day (blend=0)
		if(normalizedTime < firstDawnTimecode)
			blend = 1f;
		else 
			if(normalizedTime < lastDawnTimecode)
				blend = 1f - (normalizedTime-firstDawnTimecode)/normalizedTransitionTime;
			else 
				if(normalizedTime < firstDuskTimecode)
					blend = 0f;
				else 
					if(normalizedTime < lastDuskTimecode)
						blend = (normalizedTime-firstDuskTimecode)/normalizedTransitionTime;
		
		// The skybox material must expose a _Blend float for this to take effect.
		RenderSettings.skybox.SetFloat("_Blend", blend);
		RenderSettings.ambientLight = Color.Lerp(ambientLight, nightAmbientLight, blend);
		
		//Rotate the sun (directional light) and its mesh around the Earth
		sun.transform.position = new Vector3( mainCamera.transform.position.x, 0f, mainCamera.transform.position.z );
		// The -90 offset makes the sun's pitch 0 at a quarter period (dawn) and 180 at three
		// quarters (dusk).
		sun.transform.rotation = Quaternion.Euler(normalizedTime * 360f - 90f, sunAngleY, 0f);
		sun.transform.position -= sun.transform.forward*sunDistance;
		sun.transform.localScale = new Vector3(sunScale,sunScale,sunScale);
		
		//Rotate the moon (directional light) and its mesh around the Earth
		moon.transform.position = new Vector3( mainCamera.transform.position.x, 0f, mainCamera.transform.position.z );
		// The moon is half a turn from the sun, so it is up while the sun is down.
		moon.transform.rotation = Quaternion.Euler(normalizedTime * 360f - 270f, moonAngleY, 0f);
		moon.transform.position -= moon.transform.forward*moonDistance;
		moon.transform.localScale = new Vector3(moonScale,moonScale,moonScale);
		
		// Fade light.
		float newMaxIntensity = (sunMaxIntensity*moonMaxIntensity)/(sunMaxIntensity+moonMaxIntensity);
		if(blend < 0.5f) {
			// Sun goes linearly from its maximum at blend 0 to the midpoint at 0.5, while the moon
			// climbs from 0.
			sunLight.intensity = -(sunMaxIntensity-newMaxIntensity)/0.5f * blend + sunMaxIntensity;
			moonLight.intensity = blend * newMaxIntensity/0.5f;
		}
		else {
			// Past 0.5 the sun fades from the midpoint to 0 and the moon rises to its maximum at
			// blend 1.
			sunLight.intensity = -(newMaxIntensity)/0.5f * (blend-0.5f) + newMaxIntensity;
			moonLight.intensity = (blend-0.5f)*(moonMaxIntensity-newMaxIntensity)/0.5f + newMaxIntensity;
		}
	}
}
