// Stand-in for the Unity engine: WindZone, holds its main wind strength.
namespace UnityEngine
{
	public class WindZone : Component
	{
		public float windMain = 1f;
	}
}
