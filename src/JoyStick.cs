/*
 * An on-screen joystick that writes a static InputAxis in the range -1 to 1, shared by every
 * instance and readable without a reference. Releasing the pointer, leaving the area or ending a
 * drag zeroes it and recentres the knob, which is the first child image.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class JoyStick : MonoBehaviour,IDragHandler,IPointerUpHandler,IPointerDownHandler,IPointerExitHandler,IEndDragHandler {
	
	public static Vector2 InputAxis = new Vector2 ();
	Image bgImage;
	Image mImage;
	
	void Start()
	{
		mImage = transform.GetChild(0).GetComponent<Image>();
		bgImage = GetComponent<Image>();
	}
	public void ResetJoyStick()
	{
		InputAxis = Vector2.zero;
		if(mImage)
			mImage.rectTransform.anchoredPosition = Vector2.zero;
	}
	
	#region IDragHandler implementation

	public virtual void OnDrag (PointerEventData ped)
	{
		Vector2 position ;
		if (RectTransformUtility.
			ScreenPointToLocalPointInRectangle (bgImage.rectTransform, ped.position, ped.pressEventCamera, out position))
		{
			position.x = Mathf.Clamp (position.x, -110, 110);
			position.y = Mathf.Clamp (position.y, -110, 110);
			
			// The local position is clamped to ±110 and divided by 110, so a pointer 55 units
			// right of centre gives x = 0.5.
			InputAxis.x = (position.x / 110);
			InputAxis.y = (position.y / 110);


			mImage.rectTransform.anchoredPosition = position;
		}
	}
	#endregion
	#region IPointerDownHandler implementation

	/// <summary>
	/// Pressing counts as a drag, so the axis updates at once without waiting for movement.
	/// </summary>
	public virtual void OnPointerDown (PointerEventData ped)
	{
		OnDrag (ped);
	}

	#endregion

	#region IPointerUpHandler implementation

	public virtual void OnPointerUp (PointerEventData ped)
	{
		InputAxis = Vector2.zero;
		mImage.rectTransform.anchoredPosition = Vector2.zero;
	}

	#endregion

	#region IPointerExitHandler implementation

	public virtual void OnPointerExit (PointerEventData ped)
	{
		InputAxis = Vector2.zero;
		mImage.rectTransform.anchoredPosition = Vector2.zero;
	}

	#endregion

	#region IEndDragHandler implementation

	public virtual void OnEndDrag (PointerEventData ped)
	{
		InputAxis = Vector2.zero;
		mImage.rectTransform.anchoredPosition = Vector2.zero;
	}

	#endregion
}
