using UnityEngine;

/// <summary>
/// The player's game coins, kept in PlayerPrefs.
/// </summary>
public class WalletManager : MonoBehaviour
{
    const string coinsKey = "GameCoins";
    public GameObject failedPurchaseDialog;

    public int GetCoins()
    {
        return PlayerPrefs.GetInt(coinsKey, 0);
    }

    public void EarnCoins(int _coins)
    {
        PlayerPrefs.SetInt(coinsKey, GetCoins() + _coins);
        PlayerPrefs.Save();
        Debug.Log("Wallet: " + GetCoins() + " game coins");
    }

    /// <summary>
    /// Spends the price only when there are enough coins; otherwise shows the failed purchase dialog.
    /// </summary>
    public bool PurchaseItem(int _price)
    {
        if (GetCoins() < _price)
        {
            Debug.Log("Wallet: not enough game coins for " + _price);
            failedPurchaseDialog.SetActive(true);
            return false;
        }
        PlayerPrefs.SetInt(coinsKey, GetCoins() - _price);
        PlayerPrefs.Save();
        return true;
    }
}
