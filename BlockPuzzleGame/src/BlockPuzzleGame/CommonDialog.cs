namespace BlockPuzzleGame
{
    using UnityEngine;
    using UnityEngine.UI;

    public class CommonDialog : MonoBehaviour
    {

        public Text MessageText;

        /// <summary>
        /// Both buttons do the same thing: close the top window when InputManager.canInput allows
        /// it.
        /// </summary>
        public void OnCloseButtonPressed()
        {
            if (InputManager.instance.canInput(0.5f, true))
            {
                GameController.instance.OnCloseButtonPressed();
                InputManager.instance.AddButtonTouchEffect();
            }
        }

        public void OnOkButtonPressed()
        {
            if (InputManager.instance.canInput(0.5f, true))
            {
                GameController.instance.OnCloseButtonPressed();
                InputManager.instance.AddButtonTouchEffect();
            }
        }

    }
}
