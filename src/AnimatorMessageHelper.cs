using UnityEngine;

/// <summary>
/// Lets a UI event with one bool (e.g. a Toggle) set a bool parameter of this object's Animator.
/// </summary>
[RequireComponent(typeof(Animator))]
public class AnimatorMessageHelper : MonoBehaviour
{
	/// <summary>
	/// The Animator parameter that SetBool1 sets.
	/// </summary>
	public string bool1 = "bool1";

	public void SetBool1(bool value)
	{
		GetComponent<Animator>().SetBool(bool1, value);
	}
}
