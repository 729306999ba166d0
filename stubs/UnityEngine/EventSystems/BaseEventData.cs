// Stand-in for the Unity engine: BaseEventData.
namespace UnityEngine.EventSystems
{
	public class BaseEventData
	{
		public EventSystem eventSystem { get; private set; }

		public BaseEventData(EventSystem eventSystem) { this.eventSystem = eventSystem; }
	}
}
