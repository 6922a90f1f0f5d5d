/*
 * Bridges game code to an Android Java activity: each Android call fetches the current activity
 * through UnityPlayer.currentActivity and invokes a Java method on it, while most calls do nothing
 * on other platforms. A single component on a scene object named "SDKInterface" is the shared
 * instance. Start keeps it alive across scene loads and runs a signature check that quits the
 * application when it fails. Ad display is gated by IsCanShowAd, which reads a PlayerPrefs flag
 * that PurchaseOk clears. Video and offer availability are throttled by hour timestamps kept in
 * PlayerPrefs, and PurchaseOk and OfferTaskOk add gems to Global's shared state.
 */
using UnityEngine;

/// <summary>
/// 与平台sdk的接口
/// </summary>
public class SDKInterface : MonoBehaviour {
	/// <summary>
	/// Cached shared component, set by Start or, if another script asks first, by Instance.
	/// </summary>
	private static SDKInterface instance;
	/// <summary>
	/// 游戏页面名称包含
	/// </summary>
	#region
	public static readonly string PAGE_GIFT = "gift";
	public static readonly string PAGE_HOME = "home";
	public static readonly string PAGE_MAIN = "main";
	public static readonly string PAGE_PAUSE = "pause";
	public static readonly string PAGE_EXIT = "exit";
	public static readonly string PAGE_SWITCHIN = "switchin";
	public static readonly string PAGE_APPOUT = "appout";
	public static readonly string PAGE_SUCCESS = "success";
	public static readonly string PAGE_FAIL = "fail";
	#endregion
	
	/// <summary>
	/// Looks the object up by name only on first use. It needs an active GameObject named
	/// "SDKInterface" carrying this component; otherwise Find returns null and the GetComponent
	/// call throws.
	/// </summary>
	public static SDKInterface Instance()
	{
		if(instance == null)
		{
			GameObject temp = GameObject.Find("SDKInterface");
			instance = temp.GetComponent<SDKInterface>();
		}
		return instance;
	}
	
	private void Start()
	{
		// Keeps this object, and with it the cached instance, alive across scene loads.
		DontDestroyOnLoad(this.gameObject);
		instance = this;
		//反破解：对apk签名进行检验
        if (!Init())
        {
            //无效的签名退出游戏
            Application.Quit();
        }
	}	

	/// <summary>
	/// Called fresh by every Android method rather than cached; the Java methods below are all
	/// invoked on the activity it returns.
	/// </summary>
	AndroidJavaObject GetJavaObject(){
		AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
		return jc.GetStatic<AndroidJavaObject>("currentActivity");
	}
    bool Init()
    {
        // Platforms other than Android skip the check and report success.
        if (Application.platform == RuntimePlatform.Android)
        {
            try
            {
                // Asks the activity for its signature object, takes that object's Java hashCode
                // and compares it with a fixed constant; only a match returns true.
                AndroidJavaObject jo = GetJavaObject();
                //调用android的获取apk的签名的方法
                AndroidJavaObject result = jo.Call<AndroidJavaObject>("GetSignature");//sdk包的GetSignature函数
                //获取该apk的签名的hashcode
                int hashcode = result.Call<int>("hashCode");
                //与正式签名的apk的hashcode对比，相等为初始的apk未被修改过
                if (hashcode == -1053260190)//游戏发布时修改为游戏签名对应的hashcode
                {
                    return true;
                }
            }
            catch (System.Exception)
            {
                // Any failure in the Java calls, including a null signature object, counts as a
                // failed check, so Start quits.
                return false;
            }
            // A hash that differs from the constant also fails the check.
            return false;
        }
        return true;
    }
		
	public void SDKSetLevel(int levelNum)
	{
		if(Application.platform == RuntimePlatform.Android)
		{
			AndroidJavaObject jo = GetJavaObject();
			jo.Call("SDKSetLevel",levelNum);
		}
	}
		
	public void ShowBannerAd()
	{
		// The banner is skipped when ads are disabled, but HideBannerAd is not gated, so hiding
		// always reaches Java on Android.
		if(!IsCanShowAd())
			return;
		if(Application.platform == RuntimePlatform.Android)
		{
			AndroidJavaObject jo = GetJavaObject();
			jo.Call("ShowBannerAd");
		}
	}
	public void HideBannerAd()
	{
		if(Application.platform == RuntimePlatform.Android)
		{
			AndroidJavaObject jo = GetJavaObject();
			jo.Call("HideBannerAd");
		}
	}
	/// <summary>
	/// The plain, Before and After interstitial calls differ only in the Java method name; each is
	/// gated like the banner and passes the page string through unchanged.
	/// </summary>
	public void ShowInterstitialAd(string page)
	{
		if(!IsCanShowAd())
			return;
		if(Application.platform == RuntimePlatform.Android)
		{
			AndroidJavaObject jo = GetJavaObject();
			jo.Call("ShowInterstitialAd",page);
		}		
	}
	public void ShowInterstitialAdBefore(string page)
	{
		if(!IsCanShowAd())
			return;
		if(Application.platform == RuntimePlatform.Android)
		{
			AndroidJavaObject jo = GetJavaObject();
			jo.Call("ShowInterstitialAdBefore",page);
		}		
	}
	public void ShowInterstitialAdAfter(string page)
	{
		if(!IsCanShowAd())
			return;
		if(Application.platform == RuntimePlatform.Android)
		{
			AndroidJavaObject jo = GetJavaObject();
			jo.Call("ShowInterstitialAdAfter",page);
		}		
	}

	/// <summary>
	/// Not gated by IsCanShowAd, unlike the show calls.
	/// </summary>
	public void ExitGameAd()
	{
		if(Application.platform == RuntimePlatform.Android)
		{
			AndroidJavaObject jo = GetJavaObject();
			jo.Call("ExitGameAd");
		}		
	}

	public void ShowNativeAd(int width,int height,int x,int y)
	{
		if(!IsCanShowAd())
			return;
		if(Application.platform == RuntimePlatform.Android)
		{
			AndroidJavaObject jo = GetJavaObject();
			// Size and position are forwarded as given, with no conversion from Unity coordinates
			// here.
			jo.Call("ShowNativeAd",width,height,x,y);
		}	
	}
	public void HideNativeAd()
	{
		if(Application.platform == RuntimePlatform.Android)
		{
			AndroidJavaObject jo = GetJavaObject();
			jo.Call("HideNativeAd");
		}	
	}
	/// <summary>
	/// Reports false when ads are disabled. Off Android it reports true, so editor callers proceed
	/// as if an ad exists.
	/// </summary>
	public bool HasNativeAd()
	{
		if(!IsCanShowAd())
			return false;
		if(Application.platform == RuntimePlatform.Android)
		{
			AndroidJavaObject jo = GetJavaObject();
			return jo.Call<bool>("HasNativeAd");
		}
		return true;
	}
	
	public void ShowMoreAd()
	{
	}
	public bool HasMoreAd()
	{
		return false;
	}

	public void ShowVideoAd()
	{
        if (Application.platform == RuntimePlatform.Android)
        {
            AndroidJavaObject jo = GetJavaObject();
            jo.Call("ShowVideoAd");
        }

        // Records the show time as total hours since DateTime's zero tick, stored as a string;
        // this runs on every platform, even when no Java call was made.
        System.DateTime dt = System.DateTime.Now;
        System.TimeSpan st = new System.TimeSpan(dt.Ticks);

        PlayerPrefs.SetString("ShowVideoAdTime", st.TotalHours.ToString());
    }
	public bool HasVideoAd()
	{
        System.TimeSpan st2 = new System.TimeSpan(System.DateTime.Now.Ticks);
        // Two-hour cooldown: a video shown at hour H makes this false until H + 2. With no saved
        // time the default "0" makes the difference huge, so the check passes.
        if (st2.TotalHours - double.Parse(PlayerPrefs.GetString("ShowVideoAdTime", "0")) < 2)
        {
            return false;
        }

		if(Application.platform == RuntimePlatform.Android)
		{
			AndroidJavaObject jo = GetJavaObject();
			return jo.Call<bool>("HasVideoAd");
		}
		// Outside Android no video is ever reported as available.
		return false;
	}
	
	public void ShowOfferAd()
	{
		if(Application.platform == RuntimePlatform.Android)
		{
			AndroidJavaObject jo = GetJavaObject();
			jo.Call("ShowOfferAd");
		}
	}
	public bool HasOfferAd()
	{
        // Offers stay hidden before level 3 and for 12 hours after the last OfferTaskOk.
        if (Global.Instance().CurrLevelNumber < 3)
        {
            return false;
        }
        if (new System.TimeSpan(System.DateTime.Now.Ticks).TotalHours - double.Parse(PlayerPrefs.GetString("OfferTaskOkTime", "0")) < 12)
        {
            return false;
        }
        if (Application.platform == RuntimePlatform.Android)
        {
            AndroidJavaObject jo = GetJavaObject();
            return jo.Call<bool>("HasOfferAd");
        }
		return false;
    }

    public void OfferTaskOk(string num)
    {
        // Adds the gem count given as a decimal string. Convert.ToInt32 throws on non-numeric
        // text, and then no cooldown time is stored either.
        Global.Instance().Gems += System.Convert.ToInt32(num);

        System.DateTime dt = System.DateTime.Now;
        System.TimeSpan st = new System.TimeSpan(dt.Ticks);
        // Starts the 12-hour offer cooldown that HasOfferAd reads.
        PlayerPrefs.SetString("OfferTaskOkTime", st.TotalHours.ToString());
    }

    public void ShowIconAd(int width,int height,int x,int y)
	{
	}
	public void HideIconAd()
	{
	}
	public bool HasIconAd()
	{
		return false;
	}
	
	public void ShowGiftAd()
	{
	}
	public bool HasGiftAd()
	{
		return false;
	}
	
	public void Purchase(string sku)
	{
        if (Application.platform == RuntimePlatform.Android)
		{			
			AndroidJavaObject jo = GetJavaObject();
			jo.Call("Purchase",sku);
		}
        else if (Application.platform == RuntimePlatform.WindowsEditor)
        {
            // In the Windows editor the purchase is granted at once with no store involved; other
            // platforms besides Android do nothing.
            PurchaseOk(sku);
        }
	}	
	/// <summary>
	/// Each recognised sku adds its fixed gem amount to Global.Gems; an unknown sku adds nothing.
	/// </summary>
	public void PurchaseOk(string sku)
	{
        if (sku == "product_gem199")
        {
            Global.Instance().Gems += 99;
        }
        else if (sku == "product_gem299")
        {
            Global.Instance().Gems += 299;
        }
        else if (sku == "product_gem599")
        {
            Global.Instance().Gems += 599;
        }
        else if (sku == "product_gem1399")
        {
            Global.Instance().Gems += 1399;
        }
        else if (sku == "product_gem3199")
        {
            Global.Instance().Gems += 3199;
        }
        else if (sku == "product_gem6999")
        {
            Global.Instance().Gems += 6999;
        }

        // Any sku other than product_gem199, unrecognised ones included, turns ads off by storing
        // 0 in the flag that IsCanShowAd reads.
        if (sku != "product_gem199")
        {
            PlayerPrefs.SetInt("IsCanShowAd", 0);
        }
    }

    private bool IsCanShowAd()
    {
        // Ads are allowed only while the flag is still at its default of 1 and at least one level
        // is unlocked.
        if (PlayerPrefs.GetInt("IsCanShowAd", 1) == 1)
        {
            return Global.Instance().UnlockLevelNum > 0;
        }
        return false;
    }

    /// <summary>
    /// This and the level, tower and item calls below only forward their argument to the Java
    /// method of the same name on Android.
    /// </summary>
    public void StartLevel(int level)
    {
        if (Application.platform == RuntimePlatform.Android)
        {
            AndroidJavaObject jo = GetJavaObject();
            jo.Call("StartLevel", level);
        }
    }
    public void FinishLevel(int level)
    {
        if (Application.platform == RuntimePlatform.Android)
        {
            AndroidJavaObject jo = GetJavaObject();
            jo.Call("FinishLevel", level);
        }
    }
    public void FailLevel(int level)
    {
        if (Application.platform == RuntimePlatform.Android)
        {
            AndroidJavaObject jo = GetJavaObject();
            jo.Call("FailLevel", level);
        }
    }

    public void ChouJiang(int gems)
    {
        if (Application.platform == RuntimePlatform.Android)
        {
            AndroidJavaObject jo = GetJavaObject();
            jo.Call("ChouJiang", gems);
        }
    }
    public void CreateTower(int towerId)
    {
        if (Application.platform == RuntimePlatform.Android)
        {
            AndroidJavaObject jo = GetJavaObject();
            jo.Call("CreateTower", towerId);
        }
    }
    public void DisenchantTower(int towerId)
    {
        if (Application.platform == RuntimePlatform.Android)
        {
            AndroidJavaObject jo = GetJavaObject();
            jo.Call("DisenchantTower", towerId);
        }
    }
    public void QuitLevel(int levelNum)
    {
        if (Application.platform == RuntimePlatform.Android)
        {
            AndroidJavaObject jo = GetJavaObject();
            jo.Call("QuitLevel", levelNum);
        }
    }
    public void UseItem(int itemIndex)
    {
        if (Application.platform == RuntimePlatform.Android)
        {
            AndroidJavaObject jo = GetJavaObject();
            jo.Call("UseItem", itemIndex);
        }
    }

    /// <summary>
    /// Maps to the Java method named Rate.
    /// </summary>
    public void GotoRate()
    {
        if (Application.platform == RuntimePlatform.Android)
        {
            AndroidJavaObject jo = GetJavaObject();
            jo.Call("Rate");
        }
    }
}
