/*
 * Health bar for one soldier. Each frame it computes the remaining health fraction from forceTaken
 * and healthPoints, fills and colors the bar, and follows the soldier on screen only while
 * injured.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIUnitHud : GameViewBehaviour {

    private SoldierBaseController soldier;
    public Image bar;
    public Gradient healthGradient;

    internal void SetUnit(SoldierBaseController soldier) {
        this.soldier = soldier;
    }

    private void Update() {
        if (soldier == null) {
            return;
        }

        float healthFraction = 1 - soldier.forceTaken / soldier.healthPoints;

        bool injured = healthFraction < 1;
        animator.SetBool("injured", injured);
        bar.fillAmount = healthFraction;
        // The gradient is sampled by damage taken, so 0 is full health and 1 is no health left.
        bar.color = healthGradient.Evaluate(1 - healthFraction);

        if (injured) {
            AnchorUIElementToWorldSpace(transform, soldier.transform, 0, 100, 0.2f);
        }
    }

    internal SoldierBaseController GetSoldier() {
        return soldier;
    }
}
