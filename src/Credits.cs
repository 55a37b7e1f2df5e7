/*
 * Loads the credits text from Resources into a UI Text and counts its lines. While enabled, it
 * scrolls the text upward each fixed step until it passes an end height derived from that count,
 * then clicks the child back button.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System.IO;

public class Credits : MonoBehaviour
{
    public Text scrollText;
    public float scrollSpeed = 100f;
    int lineCount;

    Button btnBack;

    void Awake()
    {
        TextAsset creditsText = Resources.Load( "GUI/menu/Credits" ) as TextAsset;

        scrollText.text = "\n"; // initial empty line for top margin
        scrollText.text += creditsText.text;

        // One extra line for the leading newline added above.
        lineCount++;
        using( StringReader reader = new StringReader( creditsText.text ) )
        {
            while( reader.ReadLine( ) != null )
            {
                lineCount += 1;
            }
        }

        btnBack = GetComponentInChildren<Button>( );
    }

    void OnEnable()
    {
        StartCoroutine( Scroll( ) );
    }

    void OnDisable()
    {
        // Stopping Scroll and resetting y to -400 lets the next OnEnable start one fresh run from
        // the same place.
        StopAllCoroutines( );
        scrollText.rectTransform.anchoredPosition = new Vector2( scrollText.rectTransform.anchoredPosition.x, -400f );
    }

    IEnumerator Scroll()
    {
        // Example: 50 lines on a 1080-high screen stop at y 5000 + 2160 = 7160.
        while( scrollText.rectTransform.anchoredPosition.y < (100*lineCount + 2*Screen.height) )
        {
            float translation = scrollText.transform.parent.GetComponent<RectTransform>( ).sizeDelta.y / 100f * scrollSpeed * Time.deltaTime;
            scrollText.transform.Translate( translation * new Vector3( 0f, 1f, 0f ) );
            yield return new WaitForFixedUpdate( );
        }

        // added 2 times screen height above in the while loop, so this is reached shortly after the previous scene is shown again
        btnBack.onClick.Invoke( );
    }
}
