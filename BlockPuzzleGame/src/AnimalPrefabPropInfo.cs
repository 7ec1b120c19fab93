/*
 * Creates a prop by instantiating a plain prefab under the root with an identity local transform.
 * Unlike the animated variant, it leaves the layers as the prefab has them.
 */
using UnityEngine;

[CreateAssetMenuAttribute(fileName = "PrefabProp", menuName = "Configs/Animal/PrefabProp")]
public class AnimalPrefabPropInfo : AnimalPropInfo {
    public AnimalPrefabPropInfo() {
    }

    public override GameObject CreateProp(Transform root) {
        var prefab = Instantiate(m_prefab, root);
        prefab.transform.localPosition = Vector3.zero;
        prefab.transform.localRotation = Quaternion.identity;
        prefab.transform.localScale = Vector3.one;
        return prefab.gameObject;
    }

    [SerializeField]
    private GameObject m_prefab;
}
