/*
 * Base for singleton menus that hide themselves on Awake. ChangeCanvasState switches the
 * GameObject along with the CanvasGroup's alpha, raycast blocking and interactivity, and needs a
 * CanvasGroup on the same object.
 */
using THUtils;
using UnityEngine;

namespace _WildCity.Menu
{
    public class MenuBase<T> : Singleton<T> where T : Singleton<T>
    {
        protected CanvasGroup _canvasGroup;

        protected override void Awake()
        {
            base.Awake();

            _canvasGroup = GetComponent<CanvasGroup>();
            gameObject.SetActive(false);
        }

        protected void ChangeCanvasState(bool show)
        {
            gameObject.SetActive(show);
            _canvasGroup.alpha = show ? 1 : 0;
            _canvasGroup.blocksRaycasts = show;
            _canvasGroup.interactable = show;
        }
    }
}
