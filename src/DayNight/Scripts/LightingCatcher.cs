/*
 * Applies lighting at scene start. If a lightingScript exists, it is cached in a static field and
 * its skybox material and fog values are copied into RenderSettings. If none exists, a black
 * skybox is built from a shader found by name and fog is turned off.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class LightingCatcher : MonoBehaviour
{
    public static lightingScript lightingScriptInstance = null;

    private void Start()
    {
        if (FindObjectOfType<lightingScript>() != null)
        {
            lightingScriptInstance = FindObjectOfType<lightingScript>();      

            var depthData = lightingScriptInstance.depthFogManager;
            RenderSettings.skybox = lightingScriptInstance.skyboxManager.skyMat;
            // Fog is on only when a DepthFogManager was found and its useFog is set. A missing
            // manager therefore also switches fog off before the early return below.
            RenderSettings.fog = depthData != null && depthData.useFog;
            if (depthData == null) return;
            RenderSettings.fogStartDistance = depthData.fogStart;
            RenderSettings.fogEndDistance = depthData.fogEnd;
            RenderSettings.fogDensity = depthData.fogDensity;
            RenderSettings.fogColor = depthData.fogColor;
            // Values 0, 1 and 2 map to Linear, Exponential and ExponentialSquared. Any other value
            // leaves RenderSettings.fogMode as it was.
            switch (depthData.fogMode)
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
        else
        {
            Debug.LogWarning("No skyboxMat?");
            var skyboxShader = Shader.Find("SkyBoxGraph");
            // If the shader can't be found, the skybox and fog settings are left untouched; only
            // the warning above is logged.
            if(skyboxShader)
            {
                RenderSettings.skybox = new Material(skyboxShader);
                RenderSettings.skybox.color = Color.black;
                RenderSettings.fog = false;
            }
        }             
    }
}
