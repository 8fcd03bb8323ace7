// Stand-ins for two assets: the Realistic Car Controller's car, and the ad networks (they print which ad
// would show; no ad service is called). Only the members that the scripts use.
using UnityEngine;

public class RCC_CarControllerV3 : MonoBehaviour
{
	public enum Indicators { Off, Left, Right }
	public float speed;
	public bool canControl = true;
	public Indicators indicatorsOn;
}

public class SampleAd : MonoBehaviour
{
	public void appLovinAd () => print ("Ad: AppLovin");
	public void chartboostAdsInter () => print ("Ad: Chartboost interstitial");
	public void unityAdsWithAdmob () => print ("Ad: Unity Ads / AdMob");
}
