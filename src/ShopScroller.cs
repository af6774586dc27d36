/*
 * Scrolls the shop's scroll view to one section: lives, gold or chests. Each public method passes
 * its section holder to one shared routine, which moves the scroll content vertically so that
 * section comes into view.
 */
using Google2u;
using SmartLocalization;
using THUtils;
using UnityEngine;
using UnityEngine.UI;
using _WildCity.Rewards;

public class ShopScroller : Singleton<ShopScroller>
{
    [SerializeField]
    private ScrollRect _scrollRect;
    [SerializeField]
    private Transform _lifesHolder;
    [SerializeField]
    private Transform _goldHolder;
    [SerializeField]
    private Transform _chestHolder;

    public void ScrollToLifes()
    {
        ScrollTo(_lifesHolder);
    }

    public void ScrollToBoxes()
    {
        ScrollTo(_chestHolder);
    }

    public void ScrollToGold()
    {
        ScrollTo(_goldHolder);
    }

    private void ScrollTo(Transform scrollTo)
    {
        // The positioning runs inside DelayExec with a zero delay instead of running immediately.
        this.DelayExec(0, () =>
        {
            // Both points are converted into the scroll rect's local space, so diff is the content
            // origin minus the section's position. Using it as the anchored position lines the
            // section up with the scroll rect's origin.
            Vector2 diff = _scrollRect.transform.InverseTransformPoint(_scrollRect.content.position) - _scrollRect.transform.InverseTransformPoint(scrollTo.position);
            diff.x = 0;
            // The horizontal part is dropped, so the view only scrolls vertically. Taking 200 off
            // y moves the content down, which leaves the section 200 units below the aligned spot.
            diff.y -= 200;
            _scrollRect.content.anchoredPosition = diff;
        });
    }
}
