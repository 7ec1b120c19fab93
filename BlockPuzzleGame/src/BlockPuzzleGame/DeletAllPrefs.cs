using UnityEngine;

namespace BlockPuzzleGame
{
    public class DeletAllPrefs : MonoBehaviour
    {
        /// <summary>
        /// Erases every PlayerPrefs key each time an object with this script starts.
        /// </summary>
        void Start()
        {
            PlayerPrefs.DeleteAll();
        }
    }
}
