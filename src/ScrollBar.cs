/*
 * Moves this bar along local z to mirror myRenderer's scroll, mapping the content's position
 * within the scroll limits linearly onto minY..maxY.
 */
using UnityEngine;

public class ScrollBar : MonoBehaviour {
	
	public GuiAreaRenderer myRenderer;
	public float minY;
	public float maxY;
	
	Transform xForm;
	float maxRenderScroll;
	float maxScroll;
	Color myColor;
	
	void Start () {
		xForm = transform;
		maxRenderScroll = myRenderer.maxScrollLimit - myRenderer.minScrollLimit;
		maxScroll = maxY - minY;
	}
	
	void Update () {
		Vector3 nextPos = xForm.localPosition;
		// With limits 0..200 and content y 50, p is 0.25, so with minY 0 and maxY 8 the bar's z is
		// 2.
		float p = (myRenderer.myContent.transform.localPosition.y - myRenderer.minScrollLimit) / maxRenderScroll;
		nextPos.z = Mathf.Clamp(minY + (p * maxScroll),minY,maxY);
		xForm.localPosition = nextPos;
	}
}
