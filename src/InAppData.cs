/*
 * A serializable description of one in-app product, so these can be edited in the Unity inspector.
 */
using UnityEngine;
using UnityEngine.Purchasing;

[System.Serializable]
public class InAppData
{
    public string id;
    public ProductType m_productType;
    public string defLocalizedPrice;

    public int amount;

    public string name;

    public string m_discount;

    public Sprite icon;

    public bool m_disableAd;
}
