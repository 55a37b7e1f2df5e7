using ChartboostSDK;
using UnityEngine;

/// <summary>
/// The free edition's ads: a rewarded video earns game coins.
/// </summary>
public class FreeVersionAdModule : MonoBehaviour
{
    public WalletManager wallet;
    public int videoReward = 25;

    public void IWantToEarnCoins()
    {
        Debug.Log("FreeVersionAdModule - rewarded video requested");
        Chartboost.ShowRewardedVideo(OnRewardedVideo);
    }

    void OnRewardedVideo(bool _watched)
    {
        if (!_watched)
            return;

        // Each ad shown counts on AdCounter, which FreeVersionAdSupress and FreeVersionAdModuleReset adjust.
        PlayerPrefs.SetInt("AdCounter", PlayerPrefs.GetInt("AdCounter", 0) + 1);
        wallet.EarnCoins(videoReward);
    }
}
