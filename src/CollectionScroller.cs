using THUtils;
using UnityEngine;
using UnityEngine.UI;

public class CollectionScroller : Singleton<CollectionScroller>
{
	[SerializeField]
	private ScrollRect _scrollRect;
	[SerializeField]
	private Transform _animalsHolder;
	[SerializeField]
	private Transform _powerupsHolder;

	public void ScrollToAnimals()
	{
		ScrollTo(_animalsHolder);
	}

	public void ScrollToPowerups()
	{
		ScrollTo(_powerupsHolder);
	}

	private void ScrollTo(Transform scrollTo)
	{
		this.DelayExec(0, () =>
		{
			// Offset of the target from the content origin in the scroll rect's space. Only the
			// vertical part is applied, with 200 units of margin.
			Vector2 diff = _scrollRect.transform.InverseTransformPoint(_scrollRect.content.position) - _scrollRect.transform.InverseTransformPoint(scrollTo.position);
			diff.x = 0;
			diff.y -= 200;
			_scrollRect.content.anchoredPosition = diff;
		});
	}
}
