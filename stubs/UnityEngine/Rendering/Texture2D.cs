// Stand-in for the Unity engine: Texture2D.
using System;

namespace UnityEngine
{
	public class Texture2D : Texture
	{
		Texture2D() { }

		public Texture2D(int width, int height)
		{
			m_Width = width;
			m_Height = height;
		}

		// Lays the textures side by side in one row; this texture takes the row's size and the
		// result is each texture's rectangle in 0..1 coordinates.
		public Rect[] PackTextures(Texture2D[] textures, int padding)
		{
			int w = 0, h = 0;
			foreach (Texture2D t in textures) {
				w += t.width + padding;
				h = Math.Max(h, t.height);
			}
			m_Width = Math.Max(1, w - padding);
			m_Height = Math.Max(1, h);
			var rects = new Rect[textures.Length];
			int x = 0;
			for (int i = 0; i < textures.Length; i++) {
				rects[i] = new Rect((float)x / m_Width, 0f, (float)textures[i].width / m_Width, (float)textures[i].height / m_Height);
				x += textures[i].width + padding;
			}
			return rects;
		}
	}
}
