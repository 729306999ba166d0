/*
 * Raises the animator's "showing" flag when a view hides and lowers it when the next view appears,
 * only when the transition UI is requested.
 */
using UnityEngine;

public class UITransition : GameViewBehaviour, IViewTransitionHandler
{
	#region IBhaiviour
    private void Start()
    {
        // Centres the overlay on its parent when it starts.
        transform.localPosition = Vector3.zero;
    }
	#endregion

	public void OnHideViewUI(GameViewController.GameView view, GameViewController.GameView nextView, bool showTransitionUI)
	{
		if(showTransitionUI)
			animator.SetBool("showing", showTransitionUI);		
	}

	public void OnDisplayNewUI(GameViewController.GameView view, GameViewController.GameView oldView, bool showTransitionUI)
	{
		if(showTransitionUI)
			animator.SetBool("showing", false);		
	}
}
