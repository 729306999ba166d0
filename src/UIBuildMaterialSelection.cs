/*
 * Highlight image for one build material: it is hidden on Awake, then shown only while the
 * material in each IBuildMaterialChangedHandler broadcast equals this component's buildMaterial.
 */
using UnityEngine;

public class UIBuildMaterialSelection : GameViewBehaviour, IBuildMaterialChangedHandler
{
    public GameViewData.BuildMaterial buildMaterial;
    
    void Awake()
    {
        base.Awake();
        GetComponent<UnityEngine.UI.Image>().enabled = false;
    }
   
    public void OnBuildMaterialChanged(GameViewData.BuildMaterial oldBuildMaterial, GameViewData.BuildMaterial newBuildMaterial)
    {
        GetComponent<UnityEngine.UI.Image>().enabled = newBuildMaterial == buildMaterial;
    }

}
