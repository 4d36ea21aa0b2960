/*
 * Sets this object's Canvas sorting order to the requested order plus OrderOffset.
 */
using UnityEngine;

public class CanvasOrderSetter : LayerOrderSetter
{
	Canvas canvas;
	
	void Awake()
	{
		canvas=GetComponent<Canvas>();
	}
	
	public override void SetSortingOrder(int order)
	{
		if(canvas!=null)
			canvas.sortingOrder=order+OrderOffset;
	}
}
