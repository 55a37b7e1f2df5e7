using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Swaps in the highlight sprite while the button is hovered or selected and restores the sprite
/// that was stored.
/// </summary>
public class ChangebuttonSprite : MonoBehaviour, ISelectHandler, IDeselectHandler, IPointerEnterHandler, IPointerExitHandler
{
    public Sprite highLightSprite;
    Sprite normalSprite;

    public void OnDeselect( BaseEventData eventData )
    {
        GetComponent<Image>( ).sprite = normalSprite;
    }

    public void OnPointerEnter( PointerEventData eventData )
    {
        if( GetComponent<Button>( ).interactable == true )
        {
            // The current sprite is stored on enter, unless it is already the highlight one
            // (hovered while selected).
            if( GetComponent<Image>( ).sprite != highLightSprite )
            {
                normalSprite = GetComponent<Image>( ).sprite;
            }
            GetComponent<Image>( ).sprite = highLightSprite;
        }
    }

    public void OnPointerExit( PointerEventData eventData )
    {
        if( GetComponent<Button>( ).interactable == true )
        {
            GetComponent<Image>( ).sprite = normalSprite;
        }
    }

    public void OnSelect( BaseEventData eventData )
    {
        // This stores the sprite regardless of interactable state, unlike the pointer handlers,
        // and keeps the stored one when selected while the highlight shows (hovered, then clicked).
        if( GetComponent<Image>( ).sprite != highLightSprite )
        {
            normalSprite = GetComponent<Image>( ).sprite;
        }
        GetComponent<Image>( ).sprite = highLightSprite;
    }
}
