// A stand-in for the ad service, which is not rebuilt: it shows nothing and prints what it was
// asked for.
using UnityEngine;

public class AdsInstance : MonoBehaviour
{
    public int gameAdDivisor;

    public void ShowInterstitial()
    {
        System.Console.WriteLine("ad: interstitial");
    }
}
