// Stand-in for the Unity engine: Renderer, holds materials and sorting (nothing is drawn).
namespace UnityEngine
{
	public class Renderer : Component
	{
		public bool enabled = true;
		public int sortingOrder;
		Material[] m_Materials = new Material[0];
		bool m_OwnMaterials;

		public Material[] sharedMaterials {
			get { return (Material[])m_Materials.Clone(); }
			set { m_Materials = (Material[])value.Clone(); m_OwnMaterials = false; }
		}

		public Material sharedMaterial {
			get { return m_Materials.Length > 0 ? m_Materials[0] : null; }
			set { m_Materials = new[] { value }; m_OwnMaterials = false; }
		}

		// Like Unity, reading the materials gives this renderer its own copies of them.
		public Material[] materials {
			get {
				if (!m_OwnMaterials) {
					for (int i = 0; i < m_Materials.Length; i++) {
						if (m_Materials[i] != null)
							m_Materials[i] = new Material(m_Materials[i]) { name = m_Materials[i].name + " (Instance)" };
					}
					m_OwnMaterials = true;
				}
				return (Material[])m_Materials.Clone();
			}
			set { m_Materials = (Material[])value.Clone(); m_OwnMaterials = true; }
		}

		public Material material {
			get { Material[] m = materials; return m.Length > 0 ? m[0] : null; }
			set { m_Materials = new[] { value }; m_OwnMaterials = true; }
		}
	}
}
