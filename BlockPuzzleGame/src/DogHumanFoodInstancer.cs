/*
 * On Start, loads a Transform prefab from Resources at "Animal/Food/" plus the CurrentFoodType
 * name (Burger gives "Animal/Food/Burger") and parents a copy under m_target with zero local
 * rotation and position and unit scale. None skips loading, OnDestroy sets the type back to None,
 * and Reset clears m_target.
 */
using UnityEngine;

public class DogHumanFoodInstancer : MonoBehaviour
{
    const string FoodPath = "Animal/Food/";
    public FoodType CurrentFoodType = FoodType.Burger;

    [SerializeField] Transform m_target;

    protected void Start()
    {
        if (CurrentFoodType == FoodType.None)
            return;
        string path = string.Format("{0}{1}", FoodPath, CurrentFoodType);
        
        Transform source = Resources.Load(path, typeof(Transform)) as Transform;
        Transform newObj = GameObject.Instantiate(source, m_target.transform);

        newObj.localRotation = Quaternion.Euler(0f, 0f, 0f);
        newObj.localPosition = Vector3.zero;
        newObj.localScale = Vector3.one;
    }

    protected void OnDestroy()
    {
        CurrentFoodType = FoodType.None;
    }

    protected void Reset()
    {
        m_target = null;
    }
}
