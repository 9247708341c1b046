/*
 * Holds one car's settings for the garage: the material it tints, unlock rules, store ID, name,
 * three stat values and default colour.
 */
using UnityEngine;



public class CarInfo : MonoBehaviour
{

    public Material MainTexture;
    public bool canColor;
    [Header("IAP")]
    public int StarToUnlock;
    public float Price;
    public bool TimeToUnlock;
    public bool DateToUnlock;
    public string ID = string.Empty;
    [Header("INFO")]
    public string Name = string.Empty;
    public float Acc100 = 50;
    public float Speed100 = 50;
    public float Hand100 = 50;
    public Color defaultColor = Color.white;

}
