// A stand-in for the ad plug-in's script: no ad service is here, so showInterstitial() shows no ad
// and only counts the interstitials asked for.
using UnityEngine;

public class AdMobPluginDemoScript : MonoBehaviour {
	public int interstitialsAsked;

	public void showInterstitial(){
		interstitialsAsked++;
	}
}
