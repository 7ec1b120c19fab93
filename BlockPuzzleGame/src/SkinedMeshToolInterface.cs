/*
 * Replaces an animal's clothing meshes with this prefab's ones. ChangeDress destroys the animal's
 * dress objects, then SetSkins rebinds the prefab's skinned meshes and body mesh onto the animal's
 * skeleton through SkinnedMeshTools.
 */
using System.Collections.Generic;

using UnityEngine;

public class SkinedMeshToolInterface : MonoBehaviour
{
    [SerializeField]
    private GameObject                 m_BodyMesh;

    [SerializeField]
    private List<GameObject>           m_SkinedMeshes = new List<GameObject>();

    public void ChangeDress(AnimalIdentifier animal)
    {
        foreach (var obj in animal.SkinedMeshes)
        {
            Destroy(obj);
        }

        // SetSkins starts a fresh SkinedMeshes list, so the destroyed objects are not kept in it.
        SetSkins(m_SkinedMeshes, animal.RootBone, animal);
    }

    /// <summary>
    /// Установить шкуру на животное
    /// </summary>
    /// <param name="skinObjects">Лист объектов, содержащих SkinnedMeshRenderer</param>
    /// <param name="rootBone">Корневая кость, к которой будут прицеплены мешы</param>
    /// <param name="animal">Животное</param>
    private void SetSkins(List<GameObject> skinObjects, Transform rootBone, AnimalIdentifier animal)
    {
        AnimalIdentifier ruleSkin = animal;
        animal.SkinedMeshes = new List<GameObject>();
        Material[] materials;
        List<GameObject> skinObjectsInst;
        foreach (GameObject skinObj in skinObjects)
        {
            // Materials are read from the root renderer of each source object; the i-th new child
            // renderer gets materials[i].
            materials = skinObj.GetComponent<SkinnedMeshRenderer>().sharedMaterials;
            // Passing false leaves the source object active.
            skinObjectsInst = SkinnedMeshTools.AddSkinnedMeshTo(skinObj, rootBone, false);
            for (int i = 0; i < skinObjectsInst.Count; ++i)
            {
                skinObjectsInst[i].GetComponent<SkinnedMeshRenderer>().material = materials[i];
            }
            ruleSkin.SkinedMeshes.AddRange(skinObjectsInst);
        }

        // The body keeps the animal's existing materials, so an applied skin texture survives the
        // mesh swap.
        materials = ruleSkin.BodyMesh.GetComponent<SkinnedMeshRenderer>().sharedMaterials;
        skinObjectsInst = SkinnedMeshTools.AddSkinnedMeshTo(m_BodyMesh, rootBone, false);
        for (int i = 0; i < skinObjectsInst.Count; ++i)
        {
            skinObjectsInst[i].GetComponent<SkinnedMeshRenderer>().material = materials[i];
        }

        // The old body is destroyed, and the first rebuilt body renderer becomes the new BodyMesh.
        Destroy(animal.BodyMesh);
        animal.BodyMesh = skinObjectsInst[0];
    }
}
