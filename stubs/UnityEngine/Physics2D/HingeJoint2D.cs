// Stand-in for the Unity engine: HingeJoint2D, motor and limits are kept as set.
namespace UnityEngine
{
	public class HingeJoint2D : AnchoredJoint2D
	{
		public bool useMotor;
		public bool useLimits;
		public JointMotor2D motor;
		public JointAngleLimits2D limits;
		float referenceAngle;

		float BodyAngle(Rigidbody2D rb)
		{
			return rb != null ? rb.rotation : 0f;
		}

		internal override void OnConnect()
		{
			referenceAngle = BodyAngle(connectedBody) - BodyAngle(GetComponent<Rigidbody2D>());
		}

		// How far the connected body has turned against this body since they were joined.
		public float jointAngle {
			get { return Mathf.DeltaAngle(referenceAngle, BodyAngle(connectedBody) - BodyAngle(GetComponent<Rigidbody2D>())); }
		}
	}
}
