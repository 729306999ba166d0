// Stand-in for the Unity engine: JointAngleLimits2D.
namespace UnityEngine
{
	public struct JointAngleLimits2D
	{
		public float min;
		public float max;
	}
}
