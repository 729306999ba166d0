// Stand-in for the Unity engine: Joint2D, holds its body (and the connected one) in place.
namespace UnityEngine
{
	[RequireComponent(typeof(Rigidbody2D))]
	public abstract class Joint2D : Behaviour
	{
		Rigidbody2D m_ConnectedBody;
		public bool enableCollision;

		// Force the joint gave in the last physics step to hold its bodies still.
		internal Vector2 lastReactionForce;

		internal override void EngineEnable() { Physics2DWorld.joints.Add(this); }
		internal override void EngineDisable() { Physics2DWorld.joints.Remove(this); }

		public Rigidbody2D connectedBody {
			get { return m_ConnectedBody; }
			set {
				m_ConnectedBody = value;
				OnConnect();
			}
		}

		internal virtual void OnConnect() { }

		public Vector2 GetReactionForce(float timeStep)
		{
			return lastReactionForce;
		}
	}
}
