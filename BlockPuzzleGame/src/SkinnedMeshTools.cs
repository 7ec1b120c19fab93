using System.Collections.Generic;
using UnityEngine;

public static class SkinnedMeshTools
{
    public static List<GameObject> AddSkinnedMeshTo(GameObject obj, Transform root)
    {
        // By default the source object is deactivated after copying.
        return AddSkinnedMeshTo(obj, root, true);
    }

    /// <summary>
    /// Call with the object that has the skinned renderer you want to duplicate on a new skeleton
    /// </summary>
    /// <returns>Возвращает лист объектов (т.к. у объекта может быть несколько скиннедмешрендеров)</returns>
    public static List<GameObject> AddSkinnedMeshTo(GameObject obj, Transform root, bool hideFromObj)
    {
        // Returns one new object per SkinnedMeshRenderer found; if the object has none, the list
        // is empty.
        List<GameObject> ObjectsInstatiated = new List<GameObject>();
        // find all skinnedmeshrenderers in the objects children
        SkinnedMeshRenderer[] newRendes = obj.GetComponentsInChildren<SkinnedMeshRenderer>();

        // now run the processing
        foreach (SkinnedMeshRenderer SkinnedRenderer in newRendes)
        {
            ObjectsInstatiated.Add(ProcessBonedObject(SkinnedRenderer, root));
        }
        // then hide the original object.
        if (hideFromObj)
        {
            obj.SetActive(false);
        }

        return ObjectsInstatiated;
    }

    private static GameObject ProcessBonedObject(SkinnedMeshRenderer ThisRenderer, Transform root)
    {
        // create a new skinnedMeshRenderer
        GameObject NewObj = new GameObject(ThisRenderer.gameObject.name);

        // put new object in the armature
        NewObj.transform.parent = root;

        // The copy takes the skeleton's layer so that it renders with the same cameras as the
        // animal.
        NewObj.gameObject.layer = root.gameObject.layer;

        // add the renderer
        SkinnedMeshRenderer NewRenderer = NewObj.AddComponent( typeof(SkinnedMeshRenderer) ) as SkinnedMeshRenderer;

        // find the bones
        Transform[] MyBones = new Transform[ThisRenderer.bones.Length];

        for (int i = 0; i<ThisRenderer.bones.Length; i++)
        {
            // Bones are matched by name under the new skeleton. A name with no match leaves a null
            // bone, and duplicate names resolve to the first one found depth-first.
            MyBones[i]= FindChildByName( ThisRenderer.bones[i].name, root );
        }

        // connect this renderer to the bones existing in this renderer
        NewRenderer.bones = MyBones;

        // assign the root bone
        NewRenderer.rootBone = FindChildByName( ThisRenderer.rootBone.name, root );

        // connect the mesh
        NewRenderer.sharedMesh = ThisRenderer.sharedMesh;
        return NewObj;
    }

    /// <summary>
    /// Finds the child by name.
    /// </summary>
    /// <param name="ThisName">The child's name.</param>
    /// <param name="ThisGObj">The Object to search.</param>
    /// <returns>The Transform.</returns>
    private static Transform FindChildByName(string ThisName, Transform ThisGObj)
    {
        // This is a depth-first search that includes the root itself. It returns null if the name
        // is not found.
        if (ThisGObj.name == ThisName)
        {
            return ThisGObj.transform;
        }

        foreach (Transform child in ThisGObj)
        {
            Transform ret = FindChildByName(ThisName, child);
            if (ret != null)
            {
                return ret;
            }
        }

        return null;
    }
}
