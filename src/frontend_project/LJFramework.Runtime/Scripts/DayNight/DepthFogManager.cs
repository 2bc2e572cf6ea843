/*
 * Every frame, including in edit mode, copies its public fog fields into RenderSettings, so these
 * fields are the source of truth for scene fog. lightingScript writes the colour, start and end
 * here while blending. fogMode 0, 1 and 2 map to Linear, Exponential and ExponentialSquared, and
 * other values leave the mode unchanged.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

// 控制逐像素fog
[ExecuteInEditMode]
public class DepthFogManager : MonoBehaviour
{
    public lightingScript lightingRef;
    // 控制逐像素雾
    public bool useFog;
    public Color fogColor;
    public float fogDensity;
    public int fogMode;
    public float fogStart;
    public float fogEnd;

    public bool doOnce;

    public void Start()
    {
        lightingRef = FindObjectOfType<lightingScript>();
        doOnce = false;
    }

    // Update is called once per frame
    void Update()
    {
        RenderSettings.fog=useFog;
        RenderSettings.fogColor=fogColor;
        RenderSettings.fogDensity=fogDensity;
        RenderSettings.fogStartDistance = fogStart;
        RenderSettings.fogEndDistance = fogEnd;

        switch(fogMode)
        {
            case 0:
                RenderSettings.fogMode = FogMode.Linear;
                break;
            case 1:
                RenderSettings.fogMode = FogMode.Exponential;
                break;
            case 2:
                RenderSettings.fogMode = FogMode.ExponentialSquared;
                break;
        }
    }
}
