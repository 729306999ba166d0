// Stand-in for the Unity engine: UI Image, holds its sprite and fill amount.
namespace UnityEngine.UI
{
	public class Image : MaskableGraphic
	{
		public Sprite sprite;
		float m_FillAmount = 1f;

		public float fillAmount {
			get { return m_FillAmount; }
			set { m_FillAmount = Mathf.Clamp01(value); }
		}

		// The sprite's pixel size at the reference 100 pixels per unit.
		public void SetNativeSize()
		{
			if (sprite != null)
				rectTransform.sizeDelta = sprite.rect.size * (100f / sprite.pixelsPerUnit);
		}
	}
}
