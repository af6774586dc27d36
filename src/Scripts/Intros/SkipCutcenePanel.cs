using MiveRix;
using UnityEngine;
using UnityEngine.UI;

namespace _WildCity.Map
{
    /// <summary>
    /// Shown while the intro cutscene plays: its button skips the cutscene (CutsceneManager hides the panel when the
    /// cutscene has finished).
    /// </summary>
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
            _skipButton.interactable = false;
            CutsceneManager.Instance.SkipIntroScene();
        }
    }
}
