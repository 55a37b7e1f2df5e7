using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;


/// <summary>
/// Team tile in the selection menu. Releasing the pointer on it hands this GameObject to
/// ManagerMenu.SelectTeam.
/// </summary>
public class TeamNumber : MonoBehaviour, IPointerUpHandler 
{

	public int number;
	public bool isClicked;

	public void OnPointerUp (PointerEventData eventData)
	{
		// Code in here gets executed when the pointer is released _AFTER_ the click
		isClicked = true;
		ManagerMenu.instance.SelectTeam (gameObject);
	}



	}
