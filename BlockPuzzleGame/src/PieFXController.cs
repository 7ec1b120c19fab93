/*
 * Keeps one randomly chosen puddle active and deactivates the rest when the object wakes.
 */
using UnityEngine;

public class PieFXController : MonoBehaviour
{
  [SerializeField]
  private GameObject[] m_Puddles;

  protected void Awake()
  {
    int randomObjectNum = Random.Range(0, m_Puddles.Length);

    for (int i = 0; i < m_Puddles.Length; ++i)
    {
      if (i != randomObjectNum)
      {
        m_Puddles[i].SetActive(false);
      } 
    }
  } 
}
