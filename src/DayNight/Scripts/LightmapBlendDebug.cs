/*
 * Inspector helper that forwards second-lightmap setup and clearing to the lightingScript on the
 * same GameObject, and flips the lightmap blend shader keyword by hand.
 */
using UnityEngine;


public class LightmapBlendDebug : MonoBehaviour
{
    [SerializeField]
    private bool enableLightmapBlend;

    [SerializeField]
    private float blendProgress;

    [SerializeField]
    private bool keywordEnable;

    private const string keyword = "LIGHTMAP_BLEND_ON";


    lightingScript lightingScript;

    // Start is called before the first frame update
    void Start()
    {
        // The lightingScript must sit on this same GameObject. Otherwise the calls below hit a
        // null reference.
        lightingScript = GetComponent<lightingScript>();
    }

    // Update is called once per frame
    void Update()
    {

    }


    public void SetSecondLightmap()
    {
        lightingScript.SetSecondLightmap(true);
    }


    public void ClearSecondLightmap()
    {
        lightingScript.ClearSecondLightmap();
        Debug.Log("清理第二张光照贴图成功");
    }

    /// <summary>
    /// Sets the global keyword directly. The next lightingScript.UpdateDayNightBlend call sets it
    /// again from its own rule, overriding this toggle.
    /// </summary>
    public void ToggleKeyworld(bool value)
    {
        if (value)
        {
            Shader.EnableKeyword(keyword);
        }
        else
        {
            Shader.DisableKeyword(keyword);
        }

    }
}
