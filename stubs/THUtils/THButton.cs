// Stand-in for THUtils.THButton (the studio's library is not here): a Button that also reports clicks while it is
// not interactable.
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace THUtils
{
    public class THButton : Button
    {
        public UnityEvent OnDisabledClick = new UnityEvent();

        // From here on, listeners are runtime ones (see UnityEventBase), as for onClick.
        protected override void Awake()
        {
            base.Awake();
            if (OnDisabledClick != null) OnDisabledClick.OwnerAwoke();
        }

        public override void OnPointerClick(PointerEventData eventData)
        {
            if (!IsInteractable())
            {
                OnDisabledClick.Invoke();
                return;
            }
            base.OnPointerClick(eventData);
        }
    }
}
