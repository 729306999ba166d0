// Stand-in for the Unity engine: Texture, an image size (no pixels are drawn).
namespace UnityEngine
{
	public class Texture : Object
	{
		internal int m_Width, m_Height;

		public virtual int width { get { return m_Width; } set { m_Width = value; } }
		public virtual int height { get { return m_Height; } set { m_Height = value; } }
	}
}
