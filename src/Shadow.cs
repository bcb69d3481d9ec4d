using UnityEngine;

public class Shadow : MonoBehaviour
{
	public Transform body;
	float ground;

	void Start ()
	{
		ground = body.position.y;
	}
	
	void Update ()
	{
		//finds the scale we need for the given elevation,
		//interpolated over 0..3 elevation, which covers the expected range
		float bodyY = body.position.y;
		// Ground gives 0 and scale 1.056; three units up gives 1 and scale 0.485. Lerp clamps
		// outside that range.
		float sample = (bodyY - ground) / 3.0f;
		float scale = Mathf.Lerp (1.056002f, 0.4853905f, sample);
		transform.localScale = new Vector3 (scale, scale, scale);
	}
}
