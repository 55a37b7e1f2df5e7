using UnityEngine;

/// <summary>
/// The free edition's ads: a rewarded video earns game coins.
/// </summary>
public class FreeVersionAdModule : MonoBehaviour
{
    public void IWantToEarnCoins()
    {
    }
}
