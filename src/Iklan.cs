/*
 * Keeps one ad object alive across scenes and drives AdMob through a static API. Init creates a
 * bottom smart banner and starts loading an interstitial. The event handlers track whether an
 * interstitial is ready, and ShowIklan shows it or falls back. ket holds a text for the last load
 * state.
 */
using UnityEngine;

public class Iklan : MonoBehaviour
{   
	private static bool loaded;
	public static GoogleMobileAdBanner banner;
	private static string ket;
	
	static string MY_BANNERS_AD_UNIT_ID      = "ca-app-pub-XXXXXXXXXXXXXXXX/XXXXXXXXXX";
	static string MY_INTERSTISIALS_AD_UNIT_ID = "ca-app-pub-XXXXXXXXXXXXXXXX/YYYYYYYYYY";
	
	void Awake(){
		// The first instance takes the name Iklan and survives scene loads; later copies find it
		// by name and destroy themselves, so Init and the PlayGame reset run only once.
		if(GameObject.Find("Iklan")==null){
			gameObject.name="Iklan";
			DontDestroyOnLoad(gameObject);
			PlayerPrefs.SetInt("PlayGame",0);
			Init();
		}else{
			Destroy(gameObject);
		}
	}

	public static void Init(){
		
		SA_Singleton<AndroidAdMobController>.instance.Init(MY_BANNERS_AD_UNIT_ID, MY_INTERSTISIALS_AD_UNIT_ID);
		
		
		
		banner = SA_Singleton<AndroidAdMobController>.instance.CreateAdBanner(TextAnchor.LowerCenter, GADBannerSize.SMART_BANNER);
		banner.ShowOnLoad = true;
		
		
		
		// A failed load retries at once, and a closed or left ad starts the next load, so an
		// interstitial is kept loading or ready.
		SA_Singleton<AndroidAdMobController>.instance.addEventListener("on_interstitial_ad_loaded",                   onLoaded);
		SA_Singleton<AndroidAdMobController>.instance.addEventListener("on_interstitial_ad_failed_loading",           onFailedLoaded);
		SA_Singleton<AndroidAdMobController>.instance.addEventListener("on_interstitial_ad_left_application",          onClosed);
		SA_Singleton<AndroidAdMobController>.instance.addEventListener("on_interstitial_ad_closed",                    onClosed);

        loaded = false;
           SA_Singleton<AndroidAdMobController>.instance.LoadInterstitialAd();
		
	}

	


	private static void onFailedLoaded(){
        ket = "fail";
        LoadIklan();
    }
	
	private static void onLoaded(){
        ket = "loaded";
        loaded=true;
		
	}
	
	private static void onClosed(){
        
        loaded = false;
        LoadIklan();
    }

   


	public static string getKet(){
        return ket;
    }

	public static bool isLoaded(){
		return loaded;
	}

    public static void LoadIklan()
    {
        if (!loaded)
        {
            ket = "loading...";
            SA_Singleton<AndroidAdMobController>.instance.LoadInterstitialAd();
        }
    }

	public static void ShowIklan(){


        // When no interstitial is ready, StartInterstitialAd is called instead.
        if (loaded)
        {
            SA_Singleton<AndroidAdMobController>.instance.ShowInterstitialAd();
        }
        else
        {
            SA_Singleton<AndroidAdMobController>.instance.StartInterstitialAd();
        }
		
	}

	
}
