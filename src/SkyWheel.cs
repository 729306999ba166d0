using UnityEngine;

[ExecuteInEditMode]
public class SkyWheel : MonoBehaviour 
{
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () 
	{
		// Tilt follows depth: each unit of z turns the sky 4 degrees backward around x.
		transform.rotation = Quaternion.Euler(transform.position.z * -4.0f, 0, 0);
	}
}
