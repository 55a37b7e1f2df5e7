/*
 * Draws one immediate-mode GUI button each frame: a background, a charge overlay whose alpha
 * follows charge, and optional shadowed title and content labels. Sizes and fonts scale with
 * screen width against a 1920 reference, and virtualPosition x and y place the button as screen
 * fractions, shifted by the border alignment. Drawing goes through a temporary GUI.matrix
 * translation that is reset afterwards, and nothing is drawn while isActive is false.
 */
using UnityEngine;

public class GestureButton : MonoBehaviour
{
    public InputManager.GestureAction gesture;
    public Rect virtualPosition;
    public ManagerMenu.XAlignementType xAlignement;
    public ManagerMenu.YAlignementType yAlignement;
    
    public Texture2D backgroundImage;
    public Texture2D chargedImage;

    public string title;
    public ManagerLanguages.eLocalizedStrings titleLocalized;
    public GUIStyle titleStyle;
    GUIStyle titleShadow;
    int titleFontSize;

    public string content;
    public ManagerLanguages.eLocalizedStrings contentLocalized;
    public GUIStyle contentStyle;
    GUIStyle contentShadow;
    int contentFontSize;

    float charge;
    [HideInInspector]
    public bool isActive = true;

    void Start()
    {
        charge = 0;

        // The shadow styles are copies with black text, and the base font sizes are kept so each
        // OnGUI rescales from them rather than from an already scaled size.
        titleShadow = new GUIStyle( titleStyle );
        titleShadow.normal.textColor = Color.black;
        titleFontSize = titleStyle.fontSize;

        contentShadow = new GUIStyle( contentStyle );
        contentShadow.normal.textColor = Color.black;
        contentFontSize = contentStyle.fontSize;
    }

    void OnGUI()
    {
        float factor = Screen.width / 1920f; // always same factor for x and y (dont want to introduce error)

        // Example: at 960 wide the factor is 0.5, so a 30-point font becomes 15.
        titleStyle.fontSize = Mathf.CeilToInt( titleFontSize * factor );
        titleShadow.fontSize = titleStyle.fontSize;
        contentStyle.fontSize = Mathf.CeilToInt( contentFontSize * factor );
        contentShadow.fontSize = contentStyle.fontSize;
        
        Rect position = new Rect( );
        // virtualPosition x and y are screen fractions: 0.5 on a 1920-wide screen gives 960.
        position.x = virtualPosition.x * Screen.width;
        position.y = virtualPosition.y * Screen.height;
        position.width = virtualPosition.width * factor;
        position.height = virtualPosition.height * factor;

        Vector2 offset = new Vector2( position.x, position.y ); // don't confuse with the actually transformation set with GUI.matrix set further down (resulting transform is combination of both)
        position.width = backgroundImage.width * factor;
        position.height = backgroundImage.height * factor;
        // The rect is centered on the origin, so the matrix translation to offset puts the
        // button's center there.
        position.x = -position.width / 2f;
        position.y = -position.height / 2f;
        switch( xAlignement )
        {
            case ManagerMenu.XAlignementType.CENTER:
                break;
            // Shifting by half the scaled width keeps the left edge on the screen border when
            // virtualPosition.x is 0; a 400-pixel texture at factor 0.5 moves right by 100.
            case ManagerMenu.XAlignementType.LEFT_BORDER:
                offset.x += backgroundImage.width * factor / 2f;
                break;
            case ManagerMenu.XAlignementType.RIGHT_BORDER:
                // Here the virtual x becomes an offset from the right border, since Screen.width
                // minus half the width is added to it.
                offset.x += Screen.width - backgroundImage.width * factor / 2f;
                break;
        }
        switch( yAlignement )
        {
            case ManagerMenu.YAlignementType.MIDDLE:
                break;
            case ManagerMenu.YAlignementType.UPPER_BORDER:
                offset.y += backgroundImage.height * factor / 2f;
                break;
            case ManagerMenu.YAlignementType.LOWER_BORDER:
                offset.y += Screen.height - backgroundImage.height * factor / 2f;
                break;
        }

        if( isActive == true )
        {
            // Lower GUI.depth values draw on top, so buttons cover the menu background and middle
            // layers.
            GUI.depth = GuiLayerManager.MENU_BUTTONS;

            GUI.matrix = Matrix4x4.TRS( new Vector3( offset.x, offset.y, 0f ), Quaternion.Euler( new Vector3( 0f, 0f, 0f ) ), Vector3.one );

            GUI.DrawTexture( position, backgroundImage, ScaleMode.ScaleToFit );

            // The charged overlay fades in with charge: 0 leaves it invisible, 1 fully opaque;
            // GUI.color is restored so later drawing is not tinted.
            GUI.color = new Color( 1f, 1f, 1f, charge );
            GUI.DrawTexture( position, chargedImage, ScaleMode.ScaleToFit );
            GUI.color = Color.white;

            if( title != string.Empty )
            {
                Rect titlePosition = new Rect( position );
                // The shadow is drawn 5 scaled pixels right and down first, then the label on top
                // of it.
                titlePosition.x += 5f * factor;
                titlePosition.y += 5f * factor;
                GUI.Label( titlePosition, title, titleShadow );
                GUI.Label( position, title, titleStyle );
            }

            if( content != string.Empty )
            {
                Rect contentPosition = new Rect( position );
                contentPosition.x += 5f * factor;
                contentPosition.y += 5f * factor;
                GUI.Label( contentPosition, content, contentShadow );
                GUI.Label( position, content, contentStyle );
            }

            GUI.matrix = Matrix4x4.identity; // otherwise everything drawn afterwards will use the transformation
        }
    }

}
