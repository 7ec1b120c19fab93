namespace BlockPuzzleGame
{
    using UnityEngine;
    using UnityEngine.UI;

    public class Store : MonoBehaviour
    {

        /// <summary>
        /// Both buttons only close the store window, when input is allowed.
        /// </summary>
        public void OnCloseButtonPressed()
        {
            if (InputManager.instance.canInput(0.5f, true))
            {
                GameController.instance.OnCloseButtonPressed();
            }
        }

        public void OnOkButtonPressed()
        {
            if (InputManager.instance.canInput(0.5f, true))
            {
                GameController.instance.OnCloseButtonPressed();
            }
        }
    }
}
