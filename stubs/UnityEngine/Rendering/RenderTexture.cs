// Stand-in for the Unity engine: RenderTexture; its size can change only while it is not created.
namespace UnityEngine
{
	public class RenderTexture : Texture
	{
		public int depth;
		bool m_Created;

		RenderTexture() { }

		public RenderTexture(int width, int height, int depth)
		{
			m_Width = width;
			m_Height = height;
			this.depth = depth;
		}

		public override int width { get { return m_Width; } set { if (CanResize()) m_Width = value; } }
		public override int height { get { return m_Height; } set { if (CanResize()) m_Height = value; } }

		bool CanResize()
		{
			if (m_Created)
				Debug.LogError("Setting the size of a RenderTexture that's already created is not supported.");
			return !m_Created;
		}

		public bool Create() { m_Created = true; return true; }
		public bool IsCreated() { return m_Created; }
		public void Release() { m_Created = false; }
	}
}
