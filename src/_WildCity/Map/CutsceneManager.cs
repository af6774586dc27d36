/*
 * Plays the intro cutscene and announces its end through IntroCutsceneFinished. While the cutscene
 * runs, the player is flagged dead and the game camera is disabled. The finished handler
 * unsubscribes, restores both, hides the scene, raises the event, shows the tap tutorial and
 * records that the scene has played. Once played, a call with LevelReached at -1 goes straight to
 * the finish.
 */
using System;
using CinemaDirector;
using THUtils;
using UnityEngine;
using Random = UnityEngine.Random;

#pragma warning disable 0649
namespace _WildCity.Map
{
    internal class CutsceneManager : ScriptableSingleton<CutsceneManager>
    {
        [SerializeField] private Transform _introScenePrefab;

        private Cutscene _cutscene;
        private Transform _introSceneInstance;
        /// <summary>
        /// Static, so the played state is kept across instances for the rest of the run.
        /// </summary>
        private static bool _hasPlayedScene;

        public static bool HasPlayedScene { get { return _hasPlayedScene; } }

        public event Action IntroCutsceneFinished;

        public void PlayIntro()
        {
            if (HasPlayedScene && CloudOnce.CloudVariables.LevelReached == -1)
            {
                FinishIntroScene();
                return;
            }

            Singleton<Player>.Instance.IsDead = true;
            Singleton<CameraController>.Instance.DisableCam();
            _introSceneInstance = Instantiate(_introScenePrefab);
            _cutscene = _introSceneInstance.GetComponentInChildren<Cutscene>();
            _cutscene.CutsceneFinished += CutsceneOnCutsceneFinished;
        }

        
        void CutsceneOnCutsceneFinished(object sender, CutsceneEventArgs cutsceneEventArgs)
        {
            // Unsubscribing first stops a later finish event from running this handler again.
            _cutscene.CutsceneFinished -= CutsceneOnCutsceneFinished;
            Singleton<CameraController>.Instance.EnableCam();
            Singleton<Player>.Instance.IsDead = false;
            _introSceneInstance.gameObject.SetActive(false);

            FinishIntroScene();

            Singleton<TutorialManager>.Instance.ShowTapTutorial();
            _hasPlayedScene = true;
        }

        private void FinishIntroScene()
        {
            if (IntroCutsceneFinished != null)
            {
                IntroCutsceneFinished();
            }
            // The skip panel is hidden on both paths, whether the scene played or was bypassed.
            Singleton<SkipCutcenePanel>.Instance.gameObject.SetActive(false);
        }

        public void SkipIntroScene()
        {
            if (_cutscene)
            {
                // Audio is muted for the skip, then set to 1 by a zero-delay call on the camera
                // controller.
                AudioListener.volume = 0;
                _cutscene.Skip();
                Singleton<CameraController>.Instance.DelayExec(0, () => AudioListener.volume = 1);
            }
        }
    }
}
