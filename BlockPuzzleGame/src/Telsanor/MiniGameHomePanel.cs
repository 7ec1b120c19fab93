/*
 * The end panel of a healing mini-game. When enabled, it shows a localized message chosen by the
 * current scene and plays a sound. It closes when the button is clicked or after m_TimeClose
 * seconds. Closing heals the animal's disease, except in the shower scene, and then loads the
 * previous scene. If the previous scene was the mini-games menu, it first tries a rewarded ad and
 * loads the menu from either ad callback.
 */
using WelmeTix;
using UnityEngine;
using UnityEngine.UI;

namespace Telsanor
{
    public class MiniGameHomePanel : MonoBehaviour
    {
        [SerializeField] private SoundObject m_Sound;
        [SerializeField] private Button m_button;
        [SerializeField] private Text m_message;

        /// <summary>
        /// The number of seconds before the panel closes on its own.
        /// </summary>
        [SerializeField] private float m_TimeClose = 3;

        private bool m_closing;

        protected void Awake()
        {
            m_button.onClick.AddListener(OnButtonClicked);
            // Both the timer and the button call OnButtonClicked; only the first call takes effect.
            Invoke("OnButtonClicked", m_TimeClose);
        }

        protected void OnEnable()
        {
            // Runs on every enable, so re-enabling the panel refreshes the text and plays the clip
            // again.
            m_message.text = GetMessage();

            m_Sound.PlayAudioClip(0);
        }

        protected void OnDestroy()
        {
            m_button.onClick.RemoveListener(OnButtonClicked);
        }

        protected void Reset()
        {
            m_button = null;
            m_message = null;
        }

        private string GetMessage()
        {
            // The shower scene gets the healing1 text; every other scene uses healing2.
            if (LoadManager.CurrentScene == SceneNames.HealingShower)
            {
                return Singleton<LocalizationService>.Instance.GetTextByKey("healing1");
            }
            else
            {
                return Singleton<LocalizationService>.Instance.GetTextByKey("healing2");
            }
        }

        private void OnButtonClicked()
        {
            if (m_closing)
            {
                return;
            }
            m_closing = true;
            // Cancelling the pending timer matters when the button is clicked before it fires.
            CancelInvoke("OnButtonClicked");

            if (LoadManager.PreviousScene != SceneNames.MiniGames)
            {
                ExitFromGame();
            }
            else if (!UnityAdsController.ShowRewardedAd(ExitWithAds, ExitWithAds))
            {
                // Reached when ShowRewardedAd returns false. Otherwise, one of the two callbacks
                // passed to it calls ExitWithAds.
                ExitWithAds();
            }
        }

        private void ExitWithAds()
        {
            HealingDog();

            LoadManager.LoadLevelFromLoader(SceneNames.MiniGames, 30f);
        }

        private void ExitFromGame()
        {
            HealingDog();
            LoadManager.LoadLevelFromLoader(LoadManager.PreviousScene, 30f);
        }

        private void HealingDog()
        {
            // The shower scene does not heal. Other scenes heal only a disease that is neither
            // Normal nor already Healed.
            if (LoadManager.CurrentScene != SceneNames.HealingShower)
            {
                AnimalInfo animalInfo = SingletonManual<MainManager>.Instance.AnimalInfo;
                if (animalInfo.DiseaseValue != DiseaseState.Normal && animalInfo.DiseaseValue != DiseaseState.Healed)
                {
                    animalInfo.HealDisease();
                }
            }
        }
    }
}
