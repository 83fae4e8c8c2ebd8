using UnityEngine;

public class WaterContact : MonoBehaviour {
	// Front end.
	bool isWalking, isJumping;
	Vector3 moveDirection = Vector3.zero;
	float inputMagnitude;

	// Animation particles.
	ParticleSystem[] rippleParticleSystems;
	ParticleSystem[] foamParticleSystems;
	ParticleSystem[] dropletsParticleSystems;
	ParticleSystem[] runSplashesParticleSystems;

	// Ripples.
	public GameObject ripples;	// Circular ripples
	public GameObject foam;	// Foam 
	public GameObject runSplashes;	// Water being splashed by

	// Values given by Hero.
	public float height = 1.6f;
	Vector3 waterRef = Vector3.zero;
	/// <summary>
	/// Starts large so droplets stay off until the hero first goes under the water.
	/// </summary>
	float timeSinceDry = 100f;
	float dropletDuration = 20f;		// Duration of droplets

	// Values given by Hero.
	public void SetParams( bool walk, bool jump, Vector3 direction, float magnitude ) {
		isWalking = walk;
		isJumping = jump;
		moveDirection = direction;
		inputMagnitude = magnitude;
	}
	
	// Hero specifies that it is on the ground.
	public void ReinitDryTime () {
		// Setting 100 again stops the droplets at once, since 100/20 clamps to 1.
		timeSinceDry = 100f;
	}

	// Rate of the water particles.
	void SetWaterParticlesRate ( float f ) {
		if ( rippleParticleSystems != null ) {
			foreach ( ParticleSystem ps in rippleParticleSystems ) {
				// A factor of 0 stops emission; arrays are null when the matching prefab or child
				// is missing.
				ps.emissionRate = 10f * f;
			}
		}
		if ( foamParticleSystems != null ) {
			foreach ( ParticleSystem ps in foamParticleSystems ) {
				ps.emissionRate = 100f * f;
			}
		}
	}

	// Rate of the water drops particles.
	void SetDropletsRate ( float f ) {
		if ( dropletsParticleSystems != null ) {
			foreach ( ParticleSystem ps in dropletsParticleSystems ) {
				ps.emissionRate = 20f * f;
			}
		}
	}

	// Rate of the water drops particles.
	void SetRunSplashesRate ( float f ) {
		if ( runSplashesParticleSystems != null ) {
			foreach ( ParticleSystem ps in runSplashesParticleSystems ) {
				ps.emissionRate = 100f * f;
			}
		}
	}

	void Start () {
		// Instantiate on water.
		if ( ripples != null ) {
			// Replaces the prefab reference with a scene instance, so later code moves the
			// instance and not the asset.
			ripples = (GameObject)Instantiate( ripples );
			rippleParticleSystems = ripples.GetComponentsInChildren<ParticleSystem>();
		}
		if( foam != null ) {
			foam = (GameObject)Instantiate( foam );
			foamParticleSystems = foam.GetComponentsInChildren<ParticleSystem>();
		}
		// Desactivate particles.
		SetWaterParticlesRate( 0f );

		// Instantiate on water (one for each).
		if ( runSplashes != null ) {
			runSplashes = (GameObject)Instantiate( runSplashes, Vector3.zero, Quaternion.identity );
			runSplashesParticleSystems = runSplashes.GetComponentsInChildren<ParticleSystem>();
		}
		// Desactivate particles.
		SetRunSplashesRate( 0f );

		// Instantiate on hero.
		if ( transform.Find( "droplets" ) ) {
			dropletsParticleSystems = transform.Find( "droplets" ).GetComponentsInChildren<ParticleSystem>();
		}
		// Desactivate particles.
		SetDropletsRate( 0f );
	}
	
	void Update () {
		// Update position of ripples.
		if ( ripples ) {
			// Effects stay under the hero at the last water height seen, lifted 0.005 to avoid
			// z-fighting with the surface.
			ripples.transform.position = new Vector3( transform.position.x, waterRef.y+0.005f, transform.position.z );
		}
		if ( foam ) {
			foam.transform.position = new Vector3( transform.position.x, waterRef.y+0.005f, transform.position.z );
		}
		if ( runSplashes ) {
			runSplashes.transform.position = new Vector3( transform.position.x, waterRef.y+0.005f, transform.position.z );
		}
		// Update rate of droplets.
		SetDropletsRate( 1f - Mathf.Clamp( timeSinceDry / dropletDuration, 0f, 1f ) );
		timeSinceDry += Time.deltaTime;
	}

	// TRIGGERS.
	void OnTriggerEnter ( Collider other ) {
		// Collision with water: create fx.
		if ( other.tag == "Water" ) {
			waterRef = other.transform.position;
			// Project on the water surface
			if ( isJumping && moveDirection.y < 1f ) {
				Vector3 newPos = new Vector3( transform.position.x, other.transform.position.y, transform.position.z );
				// Small splash.
				if ( Mathf.Abs( moveDirection.y ) < 3f ) {
					Instantiate( Resources.Load( "Prefabs/Effects/Particles/littleWaterSplashDroplets" ), newPos, Quaternion.identity );
				}
				// Big splash.
				else {
					Instantiate( Resources.Load( "Prefabs/Effects/Particles/waterSplashDroplets" ), newPos, Quaternion.identity );
				}
				// Sounds.
				Instantiate( Resources.Load( "Prefabs/Utils/waterSplashSound" ), newPos, Quaternion.identity );
			}
		}
	}
	void OnTriggerStay ( Collider other ) {
		// Collision with water: create fx.
		if ( other.tag == "Water" ) {
			waterRef = other.transform.position;

			// Reinit dry time.
			if ( transform.position.y < ( other.transform.position.y - 0.5f * height ) ) {
				timeSinceDry = 0f;
			}

			// Jump (don't show ripples above water).
			if ( isJumping && transform.position.y > ( other.transform.position.y - 0.2f * height ) ) {
				SetWaterParticlesRate( 0f );
			}
			// On the water (show ripples).
			else if ( transform.position.y > ( other.transform.position.y - height ) ) {
				SetWaterParticlesRate( 0.4f + 0.6f * inputMagnitude );
			}
			// Do not show ripples above water.
			else {
				SetWaterParticlesRate( 0f );
			}

			// Walk
			if ( isWalking ) {
				SetRunSplashesRate( inputMagnitude );
			}
			// Jump
			else {
				SetRunSplashesRate( 0f );
			}
		}
	}
	void OnTriggerExit ( Collider other ) {
		// Collision with water: create fx.
		if ( other.tag == "Water" ) {
			// Droplets are left alone, so they keep fading by the dry timer after leaving the
			// water.
			SetWaterParticlesRate( 0f );
			SetRunSplashesRate( 0f );
		}
	}
}
