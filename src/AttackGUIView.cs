/*
 * When leaving the attack view, clears saved camera position prefs and saves troop housing after
 * the attack.
 */
using UnityEngine;

public class AttackGUIView : GUIViewController
{
    protected override void OnLeaveView()
    {
        base.OnLeaveView();
        PlayerPrefs.DeleteKey(cameraXPosPref);
        PlayerPrefs.DeleteKey(cameraYPosPref);
        SaveGameStateManager.GetSingleton().SaveTroopHousingDataAfterAttack();
    }
}
