// Stand-in for the Unity engine: sends an engine message to every script on an object.
namespace UnityEngine
{
	internal static class Messages
	{
		internal static void SendToObject(GameObject go, string message, object arg)
		{
			if (!Object.IsAlive(go) || !go.activeInHierarchy)
				return;
			foreach (Component c in go.GetComponents<MonoBehaviour>()) {
				if (Object.IsAlive(c))
					MessageTable.Send(c, message, arg);
			}
		}
	}
}
