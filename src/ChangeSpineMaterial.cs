/*
 * Before each render, edit mode included, it replaces every slot holding one shared material with
 * another. The edited array is then written back to the renderer.
 */
using UnityEngine;

[ExecuteInEditMode]
public class ChangeSpineMaterial : MonoBehaviour
{
    public Material materialToReplace;
    public Material meterialIWantToUse;
    public MeshRenderer meshRenderer;

    void OnWillRenderObject () {
        Material[] sharedMaterials = meshRenderer.sharedMaterials;
        for (int i = 0; i < sharedMaterials.Length; i++) {
            if (sharedMaterials[i] == materialToReplace) {
                sharedMaterials[i] = meterialIWantToUse;
            }
        }
        meshRenderer.sharedMaterials = sharedMaterials;
    }
}
