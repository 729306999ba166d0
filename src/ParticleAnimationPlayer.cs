using UnityEngine;
using System.Collections.Generic;

public class ParticleAnimationPlayer : MonoBehaviour {
	public List<ParticleSystem> particleSystems;

	public void PlayParticleSystem (string systemName) {
		foreach (ParticleSystem currentEntity in particleSystems) 
		{
			// Case-insensitive match; every system with that name plays, none if unmatched.
			if(currentEntity.name.ToLower() == systemName.ToLower())
				currentEntity.Play();
		}
	}
}
