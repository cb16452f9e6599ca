using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// The camera panel: a drag on it turns the view, except while the scope is in.
/// </summary>
public class UIRotate : MonoBehaviour, IDragHandler
{
	public static bool ScopedIn;
	public Follow mFollow;

	public void OnDrag (PointerEventData ped)
	{
		if (!ScopedIn)
			mFollow.Drag (ped.delta);
	}
}
