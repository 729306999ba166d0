using UnityEngine;

/// <summary>
/// Component with no behaviour yet.
/// </summary>
public class StoreManager : MonoBehaviour
{
	// Use this for initialization
	void Start ()
	{
	
	}
	
	// Update is called once per frame
	void Update ()
	{
	}
}
