// Stand-in for the Unity engine: layer bit masks over a fixed table of the layer names in use.
namespace UnityEngine
{
	public struct LayerMask
	{
		/// <summary>
		/// NameToLayer, LayerToName and GetMask see only this table, never the project's layer
		/// settings that Unity reads, so a layer added in the project stays unknown here until this
		/// table names it.
		/// </summary>
		static readonly string[] s_Names =
		{
			"Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "",
			"Rooms", "Pieces", "Ground", "Soldier", "SoldierFeet", "RoomFloors", "ConstructionSmalleInner", "Above UI",
			"Grid", "", "", "", "", "", "", "", "", "", "", "", "", "", "", ""
		};

		int m_Mask;

		public int value { get { return m_Mask; } set { m_Mask = value; } }

		public static implicit operator int(LayerMask mask) { return mask.m_Mask; }
		public static implicit operator LayerMask(int mask) { return new LayerMask { m_Mask = mask }; }

		public static int NameToLayer(string layerName)
		{
			for (int i = 0; i < s_Names.Length; i++)
				if (s_Names[i].Length > 0 && s_Names[i] == layerName) return i;
			return -1;
		}
		public static string LayerToName(int layer) { return layer >= 0 && layer < s_Names.Length ? s_Names[layer] : ""; }
		public static int GetMask(params string[] layerNames)
		{
			int m = 0;
			foreach (var n in layerNames)
			{
				var l = NameToLayer(n);
				if (l >= 0) m |= 1 << l;
			}
			return m;
		}
	}
}
