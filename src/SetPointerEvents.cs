/*
 * Tracks a serve-button press in the gesture manager's shared serveButtonPressStart flag: set on
 * press, cleared on release or disable. In network play a press also goes straight to the
 * NetworkBall.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class SetPointerEvents : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IPointerUpHandler, IPointerDownHandler
{
		
		public void OnPointerDown (PointerEventData eventData)
		{
				ManagerGame.instance.managerGesture.serveButtonPressStart = true;
		if (ManagerVolleyGame.instance().playMode == ManagerGesture.GestureMode.MODE_NETWORK)
			(ManagerGame.instance.ball as NetworkBall).ServeButtonPressed ();
		}
		
		public void OnPointerEnter (PointerEventData eventData)
		{
		}
		
		public void OnPointerExit (PointerEventData eventData)
		{
				// Leaving the button while it is still held counts as clicking the serve icon and
				// starts its flicker on this object.
				if (ManagerGame.instance.managerGesture.serveButtonPressStart) {
						ManagerGame.instance.managerGesture.m_Serve.actionState1.clickedIcon = true;
						StartCoroutine (ManagerGame.instance.managerGesture.buttonFlicker (this.gameObject));
						return;
				}
		}
		
		public void OnPointerUp (PointerEventData eventData)
		{
				ManagerGame.instance.managerGesture.serveButtonPressStart = false;
		}
		
		/// <summary>
		/// Clearing the flag here stops it from staying set if the button is disabled mid-press.
		/// </summary>
		public void OnDisable() {
				ManagerGame.instance.managerGesture.serveButtonPressStart = false;
		}

}
