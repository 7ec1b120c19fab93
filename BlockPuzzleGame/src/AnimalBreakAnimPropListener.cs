/*
 * Swaps a toy child for its broken twin. SetBreakValue must run first to find the children and
 * hide the broken one; OnBreakFrame then does the swap if the toy is marked broken.
 */
using UnityEngine;

public class AnimalBreakAnimPropListener : MonoBehaviour {
    public void SetBreakValue(ToyType toyType, bool isBroken) {
        m_isBroken = isBroken;
        var toy = toyType.ToString().ToLower();
        // Children are found by name, so ToyType.Ball looks for "ball" and "ball_broken". If a
        // child is missing, Find returns null and the following line throws.
        var brokenToy = toy + BrokenPostfix;

        if(isBroken){
            var toyTransform = transform.Find(toy);
            m_toy = toyTransform.gameObject;
        }

        var brokenToyTransform = transform.Find(brokenToy);
        m_brokenToy = brokenToyTransform.gameObject;
        m_brokenToy.gameObject.SetActive(false);
    }

    public void OnBreakFrame(){
        if(m_isBroken){
            m_toy.gameObject.SetActive(false);
            m_brokenToy.gameObject.SetActive(true);
        }
    }

    #region private

    private bool m_isBroken;
    private GameObject m_toy;
    private GameObject m_brokenToy;

    private const string BrokenPostfix = "_broken";

    #endregion

}
