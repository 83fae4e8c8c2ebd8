using UnityEngine;

public class Line : MonoBehaviour {

	LineRenderer line;
	public bool wind = true;
	public Vector3 rotationAxis;
	public Vector3 rotationPoint;
	public float period = 6.28f, length;
	float time;
	Quaternion rotation0;
	Vector3 position0;

	public void SetLine (MeshFilter meshFilter,string style) {
		
		//Get the LineRenderer component of the game object
		line = GetComponent<LineRenderer>();
		
		//Apply mesh vertex as point of line
		line.SetVertexCount(meshFilter.sharedMesh.vertices.Length);
		int lineVertexIndex = 0;
		length = 0;
		foreach ( Vector3 v in meshFilter.sharedMesh.vertices ) {
			line.SetPosition(lineVertexIndex, v);
			if(lineVertexIndex>0) {
				// Summed segment lengths, used in Start to tile the texture once per unit.
				length += Vector3.Distance(v,meshFilter.sharedMesh.vertices[lineVertexIndex-1]);	//Estimate the line length
				Debug.Log("Length "+ length);
			}
			lineVertexIndex++;
		}
		
		//Compute rotation axe and point
		rotationAxis = (transform.TransformPoint(meshFilter.sharedMesh.vertices[meshFilter.sharedMesh.vertices.Length-1]) - transform.TransformPoint(meshFilter.sharedMesh.vertices[0])).normalized;
		rotationPoint = transform.TransformPoint(meshFilter.sharedMesh.vertices[0]);
		
		// Scale for rope
		if ( style == "rope" ) {
			line.SetWidth(0.2f, 0.2f);
			line.sharedMaterial =(Material)Resources.Load( "Materials/rope" ); //Load material and particle effect
		}
		// Scale for chain
		else if ( style == "chain" ) {
			line.SetWidth(0.3f, 0.3f);
			line.sharedMaterial =(Material)Resources.Load( "Materials/chain" ); //Load material and particle effect
		}
		// Default
		else {
			line.SetWidth(0.2f, 0.2f);
			line.sharedMaterial =(Material)Resources.Load( "Materials/rope" ); //Load material and particle effect
		}
	}
	
	// Use this for initialization
	void Start () {
		// Get component.
		line = GetComponent< LineRenderer >();

		// Set up.
		position0 = transform.localPosition;
		rotation0 = transform.localRotation;
		time = Time.time;
		// Overrides the inspector value, so each line swings at its own random rate.
		period = Random.Range( 4f, 8f );
		// Relies on SetLine having run before Start; otherwise length is 0.
		line.material.mainTextureScale = new Vector2( length, 1.0f );
	}
	
	// Update is called once per frame
	void Update () {
		//Update position and rotation only if the line is supposed to move
		if(wind && rotationAxis != Vector3.zero) {
			//reinit rotation for continuous rotation with RotateAround
			transform.localRotation = rotation0;
			transform.localPosition = position0;

			//Update position and rotation
			time += Time.deltaTime;
			// Swing of up to ±10 degrees; angular rate is period/(2π), so larger period values
			// swing faster.
			transform.RotateAround(rotationPoint, rotationAxis, 10f*Mathf.Sin(time/Mathf.PI/2f*period));	//sinusoidal angle value.
		}
	}
}
