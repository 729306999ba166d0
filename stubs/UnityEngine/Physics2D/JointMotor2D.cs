// Stand-in for the Unity engine: JointMotor2D.
namespace UnityEngine
{
	public struct JointMotor2D
	{
		public float motorSpeed;
		public float maxMotorTorque;
	}
}
