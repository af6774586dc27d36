/*
 * Pauses by setting Time.timeScale to 0 and showing the menu; Hide restores 1. Through _pause,
 * both ignore repeated calls.
 */
using _WildCity.Map;
using THUtils;
using UnityEngine;

namespace _WildCity.Menu
{
    public class PauseMenu : MenuBase<PauseMenu>
    {
        [SerializeField] private GameObject _menuButton;

        private bool _pause;
        public bool IsPause { get { return _pause; } }

        public void Show()
        {
            if (_pause)
            {
                return;
            }

            _pause = true;
            Time.timeScale = 0;

            // The menu button is hidden only when LevelReached is negative and the current level
            // number is 0.
            bool canOpenMenu = !(CloudOnce.CloudVariables.LevelReached < 0 && Singleton<MapManager>.Instance.Parameters.LevelNumber == 0);
            _menuButton.SetActive(canOpenMenu);

            ChangeCanvasState(true);
        }

        public void Hide()
        {
            if (!_pause)
            {
                return;
            }

            _pause = false;
            Time.timeScale = 1;

            ChangeCanvasState(false);
        }
        
        public void OnDestroy()
        {
            // Restores normal time, so destroying the menu while paused doesn't leave the game
            // frozen.
            Time.timeScale = 1;
        }
    }
}
