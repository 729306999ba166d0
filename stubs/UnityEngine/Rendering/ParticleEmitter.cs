// Stand-in for the Unity engine: the legacy ParticleEmitter.
namespace UnityEngine
{
	public class ParticleEmitter : Component
	{
	}
}
