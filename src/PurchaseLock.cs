/*
 * Locks a UI button behind a coin price: the unlock button shows until the wallet's PurchaseItem
 * succeeds, and the saved PlayerPrefs key keeps it unlocked on later runs.
 */
using UnityEngine;
using UnityEngine.UI;

public class PurchaseLock : MonoBehaviour {

    WalletManager wallet;
    public GameObject unlockButton;
    public string key;
    public bool isLocked = true;
    public int price = 25;

    // Use this for initialization
    void Start () {
        // Needs a scene object named WalletManager, and Purchase relies on this reference being
        // set here first.
        wallet = GameObject.Find("WalletManager").GetComponent<WalletManager>();
        // An item bought before (its key stored) starts unlocked
        isLocked = isLocked && !PlayerPrefs.HasKey(key);
        Button myButton = gameObject.GetComponent<Button>();
        myButton.interactable = !isLocked;
        unlockButton.SetActive(isLocked);
    }
    // Update is called once per frame
    void Update () {
    }
    public void Purchase() {
        Debug.Log("Purchase " + key + " for " + price + " game coins");
        if (wallet.PurchaseItem(price)) {
            unlockButton.SetActive(false);
            Button myButton = gameObject.GetComponent<Button>();
            myButton.interactable = true;
            // Start checks only that the key exists, so the stored value does not matter.
            PlayerPrefs.SetInt(key, 0);
            PlayerPrefs.Save();
        }
    }
}
