/*
 * Sells store items: BuyItem sends the enum name as the product ID to Store.Purchase. On a paid
 * answer it adds coins for the two offers, or else unlocks and selects the matching skin, and then
 * runs the callback.
 */
using UnityEngine;
using Services;

public class CG_IAP_Shop : MonoBehaviour
{
    public enum IAP_Items
    {
        iap_item_nospenderoffer1,
        iap_item_spenderoffer1,
        iap_item_boat_1,
        iap_item_boat_2,
        iap_item_raceboat_1,
        iap_item_raceboat_2,
        iap_item_character_1,
        iap_item_character_2,
    }

    public int NoSpenderOfferCoins = 1000;
    public int SpenderOfferCoins = 2500;

    /// <summary>
    /// Asks the store. Only a paid answer grants the item and calls OnBought.
    /// </summary>
    public void BuyItem(IAP_Items Item, System.Action OnBought)
    {
        Store.Purchase(Item.ToString(), Paid =>
        {
            if (!Paid)
            {
                Debug.Log("Purchase not completed: " + Item);
                return;
            }

            if (Item == IAP_Items.iap_item_nospenderoffer1)
            {
                GameManager.Instance.AddGold(NoSpenderOfferCoins);
            }
            else if (Item == IAP_Items.iap_item_spenderoffer1)
            {
                GameManager.Instance.AddGold(SpenderOfferCoins);
            }
            else
            {
                UnlockSkin(Item);
            }

            OnBought();
        });
    }

    void UnlockSkin(IAP_Items Item)
    {
        SkinsHandler S = SkinsHandler.Instance;
        // The array order matches ArrayTypes (Boats 0, RaceBoats 1, Characters 2), so a can be
        // cast to select the found array before UnlockSkin runs. The first matching ID wins, and
        // an ID that is not found unlocks nothing.
        Skin[][] Arrays = { S.Skins, S.RaceBoats, S.Characters };

        for (int a = 0; a < Arrays.Length; a++)
        {
            for (int i = 0; i < Arrays[a].Length; i++)
            {
                if (Arrays[a][i].IAP_ID == Item)
                {
                    S.SetArray((SkinsHandler.ArrayTypes)a);
                    S.UnlockSkin(i, true);
                    return;
                }
            }
        }
    }
}
