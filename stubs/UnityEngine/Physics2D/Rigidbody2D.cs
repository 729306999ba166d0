// Stand-in for the Unity engine: Rigidbody2D, a body that Physics2DWorld moves by velocity and gravity.
namespace UnityEngine
{
	public class Rigidbody2D : Component
	{
		public float mass = 1f;
		public float drag;
		public float gravityScale = 1f;
		public float angularVelocity;
		public Vector2 velocity;
		public bool isKinematic;
		public bool simulated = true;

		// Forces gathered until the next physics step.
		internal Vector2 force;

		internal override void EngineAwake() { Physics2DWorld.bodies.Add(this); }
		internal override void EngineDestroy() { Physics2DWorld.bodies.Remove(this); }

		public Vector2 position {
			get { return transform.position; }
			set { transform.position = new Vector3(value.x, value.y, transform.position.z); }
		}

		public float rotation {
			get { return transform.eulerAngles.z; }
			set { transform.eulerAngles = new Vector3(0f, 0f, value); }
		}

		public void AddForce(Vector2 force, ForceMode2D mode = ForceMode2D.Force)
		{
			if (mode == ForceMode2D.Impulse)
				velocity += force / mass;
			else
				this.force += force;
		}

		public void AddRelativeForce(Vector2 relativeForce, ForceMode2D mode = ForceMode2D.Force)
		{
			AddForce(transform.TransformDirection(relativeForce), mode);
		}

		// The force acts on the body as a whole: bodies here do not turn from off-centre forces.
		public void AddForceAtPosition(Vector2 force, Vector2 position, ForceMode2D mode = ForceMode2D.Force)
		{
			AddForce(force, mode);
		}

		public void MovePosition(Vector2 position)
		{
			this.position = position;
		}
	}
}
