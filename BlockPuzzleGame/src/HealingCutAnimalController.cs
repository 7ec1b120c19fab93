/*
 * At Start, puts the RenderTexture on the animal's body as its main texture; reading material
 * gives this renderer its own copy of the material.
 */
using UnityEngine;

public class HealingCutAnimalController : MonoBehaviour
{
    
    public MeshRenderer DogRender;
    public RenderTexture RenderTexture;
    public AnimalIdentifier Animal;
    
    
   void Start()
    {
        Initializer();
    }

    private void Initializer()
    {
        Animal.BodyMesh.GetComponent<SkinnedMeshRenderer>().material.SetTexture("_MainTex", RenderTexture);
    }
}
