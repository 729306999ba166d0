/*
 * Sets a sorting order of 10000 on the renderer of whichever particle component the object
 * carries, so its particles draw above sprites with lower orders.
 */
using UnityEngine;

public class ParticlesOnTop : MonoBehaviour {

	// Use this for initialization
	void Start () {
        var particleSystem = GetComponent<ParticleSystem>();
        var particleEmitter = GetComponent<ParticleEmitter>();

        if (particleSystem != null)
        {
            particleSystem.GetComponent<Renderer>().sortingOrder = 10000;
        }
        if (particleEmitter != null)
        {
            particleEmitter.GetComponent<Renderer>().sortingOrder = 10000;
        }
	}
}
