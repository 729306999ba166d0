/*
 * Feeds a soldier's Animator the parent body's horizontal speed and attack flag, and randomizes
 * the animation phase on start and whenever walking starts or stops.
 */
using UnityEngine;
using System.Collections;

public class SoldierAnimator : MonoBehaviour {

	protected Animator animator;

	private bool isWalking = false;

	void Start () {
		animator = GetComponent<Animator>();
		StartCoroutine(SetupAnimation());
	}

	IEnumerator SetupAnimation() {
		
		// The integer range gives a speed from 0 to 19999, which skips the animation ahead by a
		// random amount within 0.05 s.
		animator.speed = Random.Range(0, 20000);
		yield return new WaitForSeconds(0.05f);
		animator.speed = 1;
	}

	private void Update(){
		bool oldIsWalking = isWalking;
		isWalking = Mathf.Abs (transform.parent.GetComponent<Rigidbody2D> ().velocity.x) > 0.1f;

		animator.SetFloat ("hSpeed", Mathf.Abs(transform.parent.GetComponent<Rigidbody2D> ().velocity.x));

		if (isWalking != oldIsWalking) {
			StartCoroutine (SetupAnimation ());
		}
	}

	public void DoAttack(){
		animator.SetBool ("attacking", true);
	}

	public void ClearAttack(){
		animator.SetBool ("attacking", false);
	}
}
