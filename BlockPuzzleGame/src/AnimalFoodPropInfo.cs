/*
 * Creates an animated prop and places a food model inside it. A new "Food" object is made under
 * the child at m_rootPath, then the food prefab is loaded from Resources and instantiated under
 * that object.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "FoodProp", menuName = "Configs/Animal/FoodProp")]
public class AnimalFoodPropInfo : AnimalAnimatedPropInfo {
    public AnimalFoodPropInfo() {
    }

    public GameObject CreateProp(FoodType foodType, Transform root) {
        var prop = base.CreateProp(root);
        var foodRoot = prop.transform.Find(m_rootPath);
        var foodGO = new GameObject(RootName);
        // Local position and scale are set after parenting, so they are relative to the food root.
        foodGO.transform.SetParent(foodRoot);
        foodGO.transform.localPosition = m_rootPosition;
        foodGO.transform.localRotation = Quaternion.identity;
        foodGO.transform.localScale = m_rootScale;

        // The path is the folder followed by the enum name: "Animal/Food/" plus foodType's name.
        var path = string.Format("{0}{1}", FoodPath, foodType);
        var foodPrefab = (Transform)Resources.Load(path, typeof(Transform));
        var food = Instantiate(foodPrefab, foodGO.transform);
        food.localRotation = Quaternion.Euler(0, 0, 0);
        food.localPosition = Vector3.zero;
        food.localScale = Vector3.one;

        return prop;
    }


    [SerializeField]
    private string m_rootPath;

    [SerializeField]
    private Vector3 m_rootPosition = Vector3.zero;
    [SerializeField]
    private Vector3 m_rootScale = Vector3.one;

    private const string RootName = "Food";
    private const string FoodPath = "Animal/Food/";
}
