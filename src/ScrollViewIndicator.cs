using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(ScrollRect))]
public class ScrollViewIndicator : MonoBehaviour
{

	public GameObject ArrowUp;                //These represent arrow objects, can also be images, buttons, etc.
	public GameObject ArrowDown;              //It's a way for the user to understand that the scrollRect content can be scrolled further.

	private ScrollRect scrollRect;
	private RectTransform contentTransform;     //Full scroll area
	private RectTransform scrollTransform;      //Scrollable parent
	private const float eps = 0.0001f;
	// Use this for initialization
	void Start()
	{
		scrollRect = GetComponent<ScrollRect>();
		scrollTransform = GetComponent<RectTransform>();
		contentTransform = scrollRect.content;
	}

	// Update is called once per frame
	void Update()
	{
		UpdateArrows();
		if (Mathf.Approximately(scrollRect.verticalNormalizedPosition, 0f) || scrollRect.verticalNormalizedPosition < 0f)
			scrollRect.verticalNormalizedPosition = 0f;
		if (Mathf.Approximately(scrollRect.verticalNormalizedPosition, 1f) || scrollRect.verticalNormalizedPosition > 1f)
			scrollRect.verticalNormalizedPosition = 1f;
	}

	private void UpdateArrows()
	{
		bool canScroll = contentTransform.rect.height > scrollTransform.rect.height;
		ArrowDown.SetActive(canScroll && scrollRect.verticalNormalizedPosition > eps);
		ArrowUp.SetActive(canScroll && scrollRect.verticalNormalizedPosition < 1f - eps);
	}

}
