/*
 * Holds scene references to gesture buttons, panels and serve sliders, published through the
 * static instance. instance stays null until a Start runs, and each later Start replaces it.
 */
using UnityEngine;

//singleton reference class
public class GestureButtonsReferences : MonoBehaviour {

    public static GestureButtonsReferences instance = null;

    public void Start()
    {
        instance = this;
    }

    //references
    public GameObject[] buttonBlock;
    public GameObject[] buttonServe;

    public GameObject[] panelSuperAttack;

    public GameObject[] buttonOverhand;
    public GameObject[] buttonUnderhand;

    public GameObject[] panelAttack;

    public UnityEngine.UI.Slider[] serveSlider;
}
