/*
 * Scales the attached WindZone's main strength every frame by a static multiplier shared by all
 * instances, taking the strength read at Start as the base.
 */
using UnityEngine;

public class WindZoneAdjuster : GameViewBehaviour
{
    public static float windPowerMultiplier;

    WindZone wz;
    float realPower;

	// Use this for initialization
	void Start ()
	{
	    wz = GetComponent<WindZone>();
	    
        realPower = wz.windMain;
	}

    void Update ()
    {
        wz.windMain = realPower * windPowerMultiplier;
    }
    
}
