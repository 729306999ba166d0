// Stand-in for the Unity engine: waits until after the next fixed (physics) step.
namespace UnityEngine
{
	public sealed class WaitForFixedUpdate : YieldInstruction
	{
	}
}
