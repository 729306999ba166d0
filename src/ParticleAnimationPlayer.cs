/*
 * Plays each listed particle system whose name matches the requested name, ignoring letter case.
 */
using UnityEngine;
using System.Collections.Generic;

public class ParticleAnimationPlayer : MonoBehaviour {
	public List<ParticleSystem> particleSystems;

	public void PlayParticleSystem (string systemName) {
		foreach (ParticleSystem system in particleSystems) 
		{
			// Several systems sharing one name all play, since the loop does not stop at the first
			// match.
			if(system.name.ToLower() == systemName.ToLower())
				system.Play();
		}
	}
}
