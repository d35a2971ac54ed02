/*
 * Runs a special-offer popup that is shown on every third ShowOffer call, offering either a locked
 * skin or, when none is picked, a coin package, paid for by in-app purchase or, for a skin and a
 * player not flagged as a spender, by watching reward videos. ShowOffer chooses the item, sets
 * IAP_ID, the price text and which buttons appear, then opens the popup through UIHandler.
 * WatchRewardVideo hands RewardVideoWatched to VideoAdHandler as its callback, and BuyIAP hands
 * CloseInSec to CG_IAP_Shop. Both paths end in CloseInSec, which sets Bought so every later button
 * press is ignored until the next ShowOffer resets it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class RemoteConfig_SpecialOffer : MonoBehaviour
{
    /// <summary>
    /// Set in Awake, so other scripts can reach the last instance that woke.
    /// </summary>
    public static RemoteConfig_SpecialOffer  Instance;
    
    public Image OfferImage;
    public Text IapPrice;
    public Text RewardVideosTitle;
    public Slider RvSlider;

    public CG_IAP_Shop.IAP_Items IAP_ID;

    public GameObject[] RewardVideoStars;
    public GameObject[] RewardVideoInnerStars;
    public GameObject CoinPackage;
    public GameObject BtnRewardVideos;
    public Transform BtnBuyWithIap;


    public Skin SelectedToUnlock;
    int RewardVideosWatched;
    /// <summary>
    /// The 3 is only a default; Start overwrites it from PlayerPrefs, which falls back to 1 when
    /// the key is missing.
    /// </summary>
    private int RewardVideosNeeded = 3;

    /// <summary>
    /// Index of the chosen skin within whichever SkinsHandler array ShowOffer picked;
    /// RewardVideoWatched passes it to UnlockSkin.
    /// </summary>
    private int SelectedSkinInt;

    /// <summary>
    /// Guard for every button handler: once true, WatchRewardVideo, RewardVideoWatched and BuyIAP
    /// return at once.
    /// </summary>
    private bool Bought = false;
    // Start is called before the first frame update

    private void Awake()
    {
        Instance = this;

    } 
    void Start()
    {
        // Read once here, so a value saved later takes effect only when this component starts
        // again.
        RewardVideosNeeded = PlayerPrefs.GetInt("RemoteConfig_RewardVideosForOffer", 1);

        // Hides all stars first, so only the first RewardVideosNeeded are shown below.
        for (int i = 0; i < RewardVideoStars.Length; i++ )
        {
            RewardVideoStars[i].SetActive(false);
        }

        // Spreads the visible stars evenly over 380 units with integer division, e.g. 3 videos
        // gives Space 126 and x positions 126, 252 and 378.
        int Space = 380 / RewardVideosNeeded;
        for ( int i = 0; i < RewardVideosNeeded; i++ )
        {
            RewardVideoStars[i].SetActive(true);
            RewardVideoStars[i].GetComponent<RectTransform>().anchoredPosition = new Vector3(Space * (i + 1), RewardVideoStars[i].GetComponent<RectTransform>().anchoredPosition.y, 0);
        }

    }

    public void ShowOffer()
    {
        // Counter kept in PlayerPrefs: calls one and two only increment it and return, the third
        // resets it to 0 and shows the offer.
        PlayerPrefs.SetInt("ShowRemoteConfigOffer", PlayerPrefs.GetInt("ShowRemoteConfigOffer") + 1);
        if(PlayerPrefs.GetInt("ShowRemoteConfigOffer") < 3)
        {
            return;
        }
        if (PlayerPrefs.GetInt("ShowRemoteConfigOffer") >= 3)
        {
            PlayerPrefs.SetInt("ShowRemoteConfigOffer", 0);
        }

        Debug.Log("RewardVideosNeeded: " + RewardVideosNeeded);

        // Resets progress, slider, stars and the Bought guard so each showing starts fresh.
        RewardVideosWatched = 0;
        RvSlider.value = 0;
        Bought = false;
        RewardVideosTitle.text = "Watch " + RewardVideosNeeded + " videos\n" + "to unlock!";
        for (int i = 0; i < RewardVideoInnerStars.Length; i++)
        {
            RewardVideoInnerStars[i].SetActive(false);
        }

        SelectedToUnlock = null;
        // Gives 0 to 4; 1 starts at boats, 2 at race boats, 3 at characters, and 0 or 4 yield no
        // skin and so the coin package.
        int Rand = UnityEngine.Random.Range(0, 5);
        if (Rand == 1)
        {
            SkinsHandler.Instance.SetArray(SkinsHandler.ArrayTypes.Boats);
            for (int j = 0; j < SkinsHandler.Instance.Skins.Length; j++ )
            {
                // Takes the first skin whose unlock key in PlayerPrefs reads 0.
                if (PlayerPrefs.GetInt("BoatUnlocked_" + j) == 0)
                {
                    SelectedToUnlock = SkinsHandler.Instance.Skins[j];
                    SelectedSkinInt = j;
                    break;
                }
                
            }

            if (SelectedToUnlock == null)
            {
                // No locked boat, so the offer falls through to race boats and, if all are
                // unlocked too, to characters.
                Rand = 2;   
            }
        }


        if (Rand == 2)
        {
            SkinsHandler.Instance.SetArray(SkinsHandler.ArrayTypes.RaceBoats);
            for (int j = 0; j < SkinsHandler.Instance.RaceBoats.Length; j++)
            {
                if (PlayerPrefs.GetInt("RaceBoatUnlocked_" + j) == 0)
                {
                    SelectedToUnlock = SkinsHandler.Instance.RaceBoats[j];
                    SelectedSkinInt = j;
                    break;
                }
            }

            if (SelectedToUnlock == null)
            {
                Rand = 3;
            }
        }

        if (Rand == 3)
        {
            SkinsHandler.Instance.SetArray(SkinsHandler.ArrayTypes.Characters);
            for (int j = 0; j < SkinsHandler.Instance.Characters.Length; j++)
            {
                if (PlayerPrefs.GetInt("CharacterUnlocked_" + j) == 0)
                {
                    SelectedToUnlock = SkinsHandler.Instance.Characters[j];
                    SelectedSkinInt = j;
                    break;
                }
            }

            if (SelectedToUnlock == null)
            {
                Rand = 4;
            }
        }

        if (Rand == 4)
        {
            // Ends the fall-through: nothing locked was found in any array.
            SelectedToUnlock = null;
        }


        if (SelectedToUnlock != null)
        {
            // The price is found by matching this ID in SkinsHandler.Instance.CurrentArray; the
            // fixed strings below replace it when the ID is one of the two offer items.
            IAP_ID = SelectedToUnlock.IAP_ID;
            
            //Grab IAP price
            for ( int i = 0; i < SkinsHandler.Instance.CurrentArray.Length; i++ )
            {
                if (SkinsHandler.Instance.CurrentArray[i].IAP_ID == IAP_ID)
                {
                    IapPrice.text = SkinsHandler.Instance.CurrentArray[i].IAPprice;
                    break;
                }
            }

            if (IAP_ID == CG_IAP_Shop.IAP_Items.iap_item_nospenderoffer1)
            {
                IapPrice.text = "4,99";
            }
            if (IAP_ID == CG_IAP_Shop.IAP_Items.iap_item_spenderoffer1)
            {
                IapPrice.text = "9,99";
            }



            //Switch image to skin sprite
            OfferImage.sprite = SelectedToUnlock.SkinSprite;

            //OFF, because there is a skin
            CoinPackage.SetActive(false);


        }
        else
        {//No skin was found, chances are the player has unlocked everything already

            //Show coin package
            CoinPackage.SetActive(true);


            // With no skin, a stored spender flag of 1 selects the spender coin offer, any other
            // value the non-spender one.
            if (PlayerPrefs.GetInt("RemoteConfig_IsSpender") == 1)
            {
                IAP_ID = CG_IAP_Shop.IAP_Items.iap_item_spenderoffer1;
                //Grab IAP price
                for ( int i = 0; i < SkinsHandler.Instance.CurrentArray.Length; i++ )
                {
                    if (SkinsHandler.Instance.CurrentArray[i].IAP_ID == IAP_ID)
                    {
                        IapPrice.text = SkinsHandler.Instance.CurrentArray[i].IAPprice;
                        break;
                    }
                }

                if (IAP_ID == CG_IAP_Shop.IAP_Items.iap_item_nospenderoffer1)
                {
                    IapPrice.text = "4,99";
                }
                if (IAP_ID == CG_IAP_Shop.IAP_Items.iap_item_spenderoffer1)
                {
                    IapPrice.text = "9,99";
                }
            }
            else
            {
                IAP_ID = CG_IAP_Shop.IAP_Items.iap_item_nospenderoffer1;
                //Grab IAP price
                for ( int i = 0; i < SkinsHandler.Instance.CurrentArray.Length; i++ )
                {
                    if (SkinsHandler.Instance.CurrentArray[i].IAP_ID == IAP_ID)
                    {
                        IapPrice.text = SkinsHandler.Instance.CurrentArray[i].IAPprice;
                        break;
                    }
                }

                if (IAP_ID == CG_IAP_Shop.IAP_Items.iap_item_nospenderoffer1)
                {
                    IapPrice.text = "4,99";
                }
                if (IAP_ID == CG_IAP_Shop.IAP_Items.iap_item_spenderoffer1)
                {
                    IapPrice.text = "9,99";
                }
            }
            
        
        }


        //Show & hide unneeded stuff
        if (PlayerPrefs.GetInt("RemoteConfig_IsSpender") == 1 || SelectedToUnlock == null)
        {
            // Spenders and coin packages get no video option, so the buy button is centred at x 0;
            // otherwise it moves to x 180 beside the video button.
            BtnRewardVideos.SetActive(false);

            BtnBuyWithIap.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, 0);
        }
        else
        {
            BtnRewardVideos.SetActive(true);

            BtnBuyWithIap.GetComponent<RectTransform>().anchoredPosition = new Vector2(180, 0);
        }

        
        UIHandler.Instance.ShowUI(UIHandler.Instance.POPUP_RcSpecialOffer);
    }

    public void WatchRewardVideo()
    {
        if(Bought)
        {
            return;
        }
        // RewardVideoWatched is passed as the callback for VideoAdHandler to run.
        VideoAdHandler.Instance.ShowRewardVideo(RewardVideoWatched);
    }
    public void RewardVideoWatched()
    {
        if (Bought)
        {
            return;
        }
        RewardVideosWatched++;
        // Lights the inner star for this video, e.g. the second video lights index 1.
        RewardVideoInnerStars[RewardVideosWatched - 1].SetActive(true);

        RewardVideosTitle.text = "Watch " + (RewardVideosNeeded - RewardVideosWatched) + " videos\n" + "to unlock!";
        Debug.Log(1 / RewardVideosNeeded * RewardVideosWatched);
        // Float division gives progress, e.g. 2 of 3 videos sets the slider to about 0.667.
        RvSlider.value = (1 / (float)RewardVideosNeeded) * RewardVideosWatched;


        if (RewardVideosWatched >= RewardVideosNeeded)
        {
            //Unlock
            Debug.Log("Enough reward videos watched, give reward.");
            // Sets Bought at once, so a further callback cannot unlock twice, then closes the
            // popup after 2 seconds.
            CloseInSec();
            // Unlocks by index in the array SkinsHandler was set to in ShowOffer.
            SkinsHandler.Instance.UnlockSkin(SelectedSkinInt, false);

            RewardVideosTitle.text = "Unlocked!";
        }
    }





    public void BuyIAP()
    {
        if (Bought)
        {
            return;
        }

        //Purchase Iap Item
        FindObjectOfType<CG_IAP_Shop>().BuyItem(IAP_ID, CloseInSec);
    }




    public void CloseInSec()
    {
        Debug.Log("CloseInSec");
        StartCoroutine(CloseInSec_IE());
    }
    IEnumerator CloseInSec_IE()
    {
        // Set before the wait, so presses during the 2 seconds the popup stays open are ignored.
        Bought = true;
        yield return new WaitForSeconds(2f);
        UIHandler.Instance.HideUI(UIHandler.Instance.POPUP_RcSpecialOffer);
    }
}
