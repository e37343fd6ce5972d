using UnityEngine;

// A horizontal scroller of full-width pages
public class PagedScroll : MonoBehaviour {
	public RectTransform content;
	public int childrenCount;

	public void scrollTo (float pos, float fullWidth) {
		content.anchoredPosition = new Vector2(-Mathf.Clamp(pos, 0, fullWidth), content.anchoredPosition.y);
	}
}
