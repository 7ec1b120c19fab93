using UnityEngine;

namespace BlockPuzzleGame
{
    /// <summary>
    /// Has no members, so attaching it adds no behaviour.
    /// </summary>
    public class AudioManager : MonoBehaviour
    {
    }
}
