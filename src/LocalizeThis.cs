/*
 * Sets the sibling Text to the localized string for textLocalized at Awake, and again whenever
 * Translate is called.
 */
using UnityEngine;
using UnityEngine.UI;

public class LocalizeThis : MonoBehaviour
{
    public ManagerLanguages.eLocalizedStrings textLocalized;

    void Awake()
    {
        GetComponent<Text>( ).text = ManagerLanguages.instance.L( textLocalized );
    }

	public void Translate()
    {
        GetComponent<Text>().text = ManagerLanguages.instance.L(textLocalized);
    }
}
