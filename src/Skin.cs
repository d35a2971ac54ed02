/*
 * Holds one skin's objects, store item, price text and sprite.
 */
using UnityEngine;

[System.Serializable]
public class Skin
{
    public GameObject[] Go;
    public CG_IAP_Shop.IAP_Items IAP_ID;
    public string IAPprice;
    public Sprite SkinSprite;
}
