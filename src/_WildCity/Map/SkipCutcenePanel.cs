/*
 * Singleton UI panel whose button asks CutsceneManager to skip the intro scene. The button is
 * disabled on press and made interactable again whenever the panel is enabled.
 */
using THUtils;
using UnityEngine;
using UnityEngine.UI;

namespace _WildCity.Map
{
    public class SkipCutcenePanel : Singleton<SkipCutcenePanel>
    {
        [SerializeField] private Button _skipButton;

        protected override void Awake()
        {
            base.Awake();
            _skipButton.onClick.AddListener(Skip);
        }

        private void OnEnable()
        {
            _skipButton.interactable = true;
        }

        private void Skip()
        {
            // Disabled before the skip call, so further clicks do nothing until OnEnable runs
            // again.
            _skipButton.interactable = false;
            CutsceneManager.Instance.SkipIntroScene();
        }
    }
}
