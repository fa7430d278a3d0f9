/*
 * Logs a message at each stage of a UI drag (potential-drag setup, begin, every drag move and end)
 * without moving anything, which shows which drag events reach this object.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class DragHandler : MonoBehaviour, IInitializePotentialDragHandler, IBeginDragHandler, IEndDragHandler, IDragHandler
{
	public void OnInitializePotentialDrag (PointerEventData eventData)
	{
		MBUtils.Log("init pot drag!");
	}

	public void OnBeginDrag (PointerEventData eventData)
	{
		MBUtils.Log("B drag!");
	}

	public void OnDrag (PointerEventData eventData)
	{
		MBUtils.Log("ddd drag!");
	}

	public void OnEndDrag (PointerEventData eventData)
	{
		MBUtils.Log("e drag!");
	}
}
