// Stand-in for the Unity engine: MeshFilter; reading mesh gives the filter its own copy.
namespace UnityEngine
{
	public class MeshFilter : Component
	{
		Mesh m_Mesh;
		bool m_Own;

		public Mesh sharedMesh {
			get { return m_Mesh; }
			set { m_Mesh = value; m_Own = false; }
		}

		public Mesh mesh {
			get {
				if (!m_Own) {
					m_Mesh = m_Mesh != null ? m_Mesh.Copy() : new Mesh();
					m_Own = true;
				}
				return m_Mesh;
			}
			set { m_Mesh = value; m_Own = true; }
		}
	}
}
