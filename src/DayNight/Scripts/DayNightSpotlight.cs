/*
 * Plain data: a spotlight's day and night colour and intensity, all defaulting to white and 1.
 */
using UnityEngine;

// 聚光灯的昼夜颜色和强度，由lightingScript.UpdateDayNightBlend混合
public class DayNightSpotlight : MonoBehaviour
{
    public Color dayColour = Color.white;
    public Color nightColour = Color.white;
    public float dayIntensity = 1f;
    public float nightIntensity = 1f;
}
