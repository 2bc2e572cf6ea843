/*
 * Blends scene lighting between a day preset (configDatas[0]) and a night preset (configDatas[1])
 * by a progress value from 0 to 1. Awake registers the object with ArtService. Start makes a "map"
 * scene active, snapshots the baked light probes, finds child lights and managers, binds night
 * lightmaps to renderers, and locates the day and night probe storages; it then sets the inited
 * flag. After that, each UpdateDayNightBlend call interpolates the two presets and pushes the
 * results into the directional light, global shader values, the DepthFogManager fields, the
 * spotlights, the lightmap blend keyword and the light probes.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SceneManagement;
using Undying.Service;

[DisallowMultipleComponent]
public class lightingScript : MonoBehaviour
{   
    public static string suffix = "";

    /// <summary>
    /// Global shader keyword for the day-to-night lightmap blend path. It is toggled on every
    /// UpdateDayNightBlend call.
    /// </summary>
    private const string keyword = "LIGHTMAP_BLEND_ON";

    /// <summary>
    /// 是否为内景
    /// </summary>
    public bool isInteriorScene = false;


    /// <summary>
    /// One lighting preset. The blend reads only the direct light colour and intensity, ambient
    /// colour, shadow intensity and fog colour, start and end; the other fields are reached only
    /// through the private accessors below.
    /// </summary>
    [System.Serializable]
    public class ConfigData
    {
        public string ConfigName = "Default";

        public Color DLcolor = Color.white;
        public float DLintensity = 3f;
        public int DLShadowType = 0;
        public float BKIntensity = 1f;
        public Color BKColor = new Color(0.9f, 0.8f, 0.65f);
        public float BKIndirectIntensity = 1f;
        public int BKShadowSamples = 32;
        public float BKShadowSpread = 0.01f;
        public float SKYIntensity = 1f;
        public float SKYIndirectIntensity = 1f;
        public Color SKYColour = new Color(0.6f, 0.7f, 0.8f);
        public int SKYShadowSamples = 32;
        public bool SKYHemispherical = false;
        public bool SKYLightMatchSkyBox = true;
        public Material SKYBOXMaterial = null;
        public Color SKYBOXColour = new Color(0, 0, 0);
        public float SKYBOXIntensity = 1f;
        public bool SKYBOXUseSkyLightValue = true;
        public bool USEDepthFog = false;
        public Color depthFogColor = new Color(1, 1, 1);
        public int depthFogMode = 0;
        public float depthFogDensity = 0.01f;
        public float depthFogStart = 0f;
        public float depthFogEnd = 15;
        public Color ambientColor = Color.white;
        public float shadowIntensity = 0.3f;

    }

    /// <summary>
    /// The Get* methods index entries 0 and 1 directly, so the list needs at least two entries or
    /// those calls throw.
    /// </summary>
    [SerializeField]
    List<ConfigData> configDatas = new List<ConfigData>()
    {
        new ConfigData(){ConfigName="Day"},
        new ConfigData(){ConfigName="Night"},
    };

    public List<ConfigData> ConfigDatas
    {
        get
        {
            return configDatas;
        }
    }

    public int CurrentConfigIndex
    {
        get
        {
            return currentConfigIndex;
        }
    }

    [SerializeField]
    int currentConfigIndex = 0;

    /// <summary>
    /// Grows the list with default presets until currentConfigIndex is valid. For example, with 2
    /// entries and index 3, entries 2 and 3 are added and entry 3 is returned.
    /// </summary>
    private ConfigData CurrentConfigData
    {
        get
        {
            if (configDatas == null) configDatas = new List<ConfigData>();

            while (configDatas.Count <= currentConfigIndex)
                configDatas.Add(new ConfigData());

            return configDatas[currentConfigIndex];
        }
    }

    public int UID;
    public GameObject me;

    public Light directLight;

    public BakeryDirectLight bakeryDirectLight;
    public BakerySkyLight bakerySkyLight;
    public SkyboxManager skyboxManager;
    public DepthFogManager depthFogManager;
    // Spotlights
    public DayNightSpotlight[] spotlights;
    [SerializeField]
    bool logError = false;
    /// <summary>
    /// Each of these accessors goes through CurrentConfigData, so reading any of them can add
    /// default entries to configDatas.
    /// </summary>
    private Color DLcolor{get{ return CurrentConfigData.DLcolor; } }

    private float DLintensity { get { return CurrentConfigData.DLintensity; } }

    private float BKIntensity { get { return CurrentConfigData.BKIntensity; } }

    private Color BKColor { get { return CurrentConfigData.BKColor; } }

    private float BKIndirectIntensity { get { return CurrentConfigData.BKIndirectIntensity; } }

    private float BKShadowSpread { get { return CurrentConfigData.BKShadowSpread; } }

    private float SKYIntensity { get { return CurrentConfigData.SKYIntensity; } }
    private Color SKYColour { get { return CurrentConfigData.SKYColour; } }
    private int BKShadowSamples { get { return CurrentConfigData.BKShadowSamples; } }

    private float SKYIndirectIntensity { get { return CurrentConfigData.SKYIndirectIntensity; } }
    private int SKYShadowSamples { get { return CurrentConfigData.SKYShadowSamples; } }

    private bool SKYHemispherical { get { return CurrentConfigData.SKYHemispherical; } }

    private Material SKYBOXMaterial { get { return CurrentConfigData.SKYBOXMaterial; } }
    private Color SKYBOXColour { get { return CurrentConfigData.SKYBOXColour; } }

    private float SKYBOXIntensity { get { return CurrentConfigData.SKYBOXIntensity; } }

    private bool SKYBOXUseSkyLightValue { get { return CurrentConfigData.SKYBOXUseSkyLightValue; } }

    private bool USEDepthFog { get { return CurrentConfigData.USEDepthFog; } }
    private Color depthFogColor { get { return CurrentConfigData.depthFogColor; } }
    private int depthFogMode { get { return CurrentConfigData.depthFogMode; } }
    private float depthFogDensity { get { return CurrentConfigData.depthFogDensity; } }
    private float depthFogStart { get { return CurrentConfigData.depthFogStart; } }
    private float depthFogEnd { get { return CurrentConfigData.depthFogEnd; } }
    private int DLShadowType { get { return CurrentConfigData.DLShadowType; } }
    private Color ambientColor { get { return CurrentConfigData.ambientColor; } }

    private float shadowIntensity { get { return CurrentConfigData.shadowIntensity; } }

    private Transform lightmapRoot_Day;
    private Transform lightmapRoot_Night;
    LightProbeStorage storage1;
    LightProbeStorage storage2;
    /// <summary>
    /// Set from SetSecondLightmap's result in Start. It gates both the blend keyword and the
    /// _LightmapBlend global.
    /// </summary>
    private bool hasNightLightmap = false;

    public bool Initialized { get { return inited; } }

    /// <summary>
    /// Set only at the end of Start. Until then, UpdateDayNightBlend does nothing.
    /// </summary>
    private bool inited = false;

    /// <summary>
    /// Captured once in Start. BlendLightProbesAndApply edits these entries and assigns the array
    /// back. It stays null if the scene had no light probes at Start.
    /// </summary>
    private UnityEngine.Rendering.SphericalHarmonicsL2[] shs;
    private Vector3[] probePositions;


    void Awake()
    {
        ArtService.RegisterLightScriptGameObject(gameObject);
    }

    // Use this for initialization
    void Start()
    {
        // 新增代码,切换场景时，修改激活场景，否则lighting那边会无法访问到ArtService所持有的directLight导致动态光赋值错误。
        // 游戏模式需要，而编辑器预览无此问题，只能在此处进行解决。
        if (Application.isPlaying)
        {
            // Every loaded scene whose name contains "map" is made active in turn, so the last
            // match in scene index order ends up as the active scene.
            var count = SceneManager.sceneCount;
            for (var i = 0; i < count; ++i)
            {
                var scene = SceneManager.GetSceneAt(i);
                if (scene.name.Contains("map"))
                {
                    SceneManager.SetActiveScene(scene);
                }
            }
        }

        if (LightmapSettings.lightProbes != null)
        {
            shs = LightmapSettings.lightProbes.bakedProbes;
            probePositions = LightmapSettings.lightProbes.positions;
        }

        // Only the first Light found under this object is considered. If that light isn't
        // directional, directLight keeps whatever the inspector assigned.
        if (transform.GetComponentInChildren<Light>() != null && transform.GetComponentInChildren<Light>().type == LightType.Directional)
        {
            directLight = transform.GetComponentInChildren<Light>();
        }

        bakeryDirectLight = transform.GetComponentInChildren<BakeryDirectLight>();
        bakerySkyLight = transform.GetComponentInChildren<BakerySkyLight>();
        skyboxManager = transform.GetComponentInChildren<SkyboxManager>();
        depthFogManager = transform.GetComponentInChildren<DepthFogManager>();
        // Spotlights are collected from the whole scene, not just from children, and only once.
        // Spotlights added later aren't blended.
        spotlights = FindObjectsOfType<DayNightSpotlight>();

        this.lightmapRoot_Day = transform.Find("Lightmaps/Day");
        this.lightmapRoot_Night = transform.Find("Lightmaps/Night");
        // 设置昼夜光照贴图
        this.hasNightLightmap = SetSecondLightmap(this.logError);

        // Day becomes storage1 and Night becomes storage2. Probe blending runs only when both are
        // found.
        GameObject go = GameObject.Find("LightProbes");
        if (go != null)
        {
            var dayTransform = go.transform.Find("Day");
            if (dayTransform != null)
            {
                storage1 = dayTransform.GetComponent<LightProbeStorage>();
            }

            var nightTransform = go.transform.Find("Night");
            if (nightTransform != null)
            {
                storage2 = nightTransform.GetComponent<LightProbeStorage>();
            }
        }

        inited = true;

    }

    private void LogError(string message)
    {
        if (logError) Debug.LogError(message);
    }



    /// <summary>
    /// progress 0 gives the day preset and 1 gives night. Color.Lerp and Mathf.Lerp clamp progress
    /// to [0,1]. For example, day intensity 3, night 1 and progress 0.25 give 3 + (1 − 3) × 0.25 =
    /// 2.5. The shader globals and the probe blend receive progress unclamped.
    /// </summary>
    public void UpdateDayNightBlend(float progress)
    {
        if (!inited) return;


        var DLcolor_Day = GetDayRealtimeDirectionLightColor();
        var DLintensity_Day = GetDayRealtimeDirectionLightIntensity();
        var DLcolor_Night = GetNightRealtimeDirectionLightColor();
        var DLintensity_Night = GetNightRealtimeDirectionLightIntensity();

        var depthFogColor_Day = GetDayFogColor();
        var depthFogColor_Night = GetNightFogColor();

        var depthFogStart_Day = GetDayFogStart();
        var depthFogStart_Night = GetNightFogStart();

        var depthFogEnd_Day = GetDayFogEnd();
        var depthFogEnd_Night = GetNightFogEnd();

        var ambientColor_Day = GetDayAmbientColor();
        var ambientColor_Night = GetNightAmbientColor();

        var shadowIntensity_Day = GetDayShadowIntensity();
        var shadowIntensity_Night = GetNightShadowIntensity();

        Shader.SetGlobalFloat("_Progress", progress);

        // Direct Light
        var realDLColor = Color.Lerp(DLcolor_Day, DLcolor_Night, progress);
        var realDLIntensity = Mathf.Lerp(DLintensity_Day, DLintensity_Night, progress);
        SetRealtimeDirectionLight(realDLColor, realDLIntensity);

        // Ambient light
        var realAmbientColor = Color.Lerp(ambientColor_Day, ambientColor_Night, progress);
        SetAmbientColor(realAmbientColor);

        // Shadow intensity
        var realshadowIntensity = Mathf.Lerp(shadowIntensity_Day, shadowIntensity_Night, progress);
        SetShadowIntensity(realshadowIntensity);

        // Fog
        var realfogColor = Color.Lerp(depthFogColor_Day, depthFogColor_Night, progress);
        SetFogColor(realfogColor);

        var realFogStart = Mathf.Lerp(depthFogStart_Day, depthFogStart_Night, progress);
        SetFogStart(realFogStart);

        var realFogEnd = Mathf.Lerp(depthFogEnd_Day, depthFogEnd_Night, progress);
        SetFogEnd(realFogEnd);

        // Spotlights
        foreach (var spotlight in spotlights)
        {
            var spotlightComponent = spotlight.transform.GetComponent<Light>();
            if (spotlightComponent != null)
            {
                var realSpotLightColor = Color.Lerp(spotlight.dayColour, spotlight.nightColour, progress);
                var realSpotLightIntensity = Mathf.Lerp(spotlight.dayIntensity, spotlight.nightIntensity, progress);
                SetSpotLightColour(spotlightComponent, realSpotLightColor, realSpotLightIntensity);
            }
        }

        // The blend keyword turns on only when a night lightmap exists and progress is above zero,
        // so pure day (progress 0) uses the plain lightmap path.
        if (hasNightLightmap && progress > 0)
        {
            Shader.EnableKeyword(keyword);
        }
        else
        {
            Shader.DisableKeyword(keyword);
        }

        if (hasNightLightmap)
        {
            Shader.SetGlobalFloat("_LightmapBlend", progress);
        }
        // Probes are blended only when both day and night storages were found in Start.
        if (storage1 != null && storage2 != null)
        {
            BlendLightProbesAndApply(progress);
        }
    }

    public void SetSpotLightColour(Light spotlight, Color color, float intensity)
    {
        if (spotlight != null)
        {
            spotlight.color = color;
            spotlight.intensity = intensity;
        }
    }

    public void SetRealtimeDirectionLight(Color color, float intensity)
    {
        if (directLight != null)
        {
            directLight.color = color;
            directLight.intensity = intensity;
        }
    }

    /// <summary>
    /// Reads as 0 when there is no directional light, and writes are dropped in that case.
    /// </summary>
    public float RealtimeDirectionLightIntensity
    {
        get
        {
            if (directLight != null)
            {
                return directLight.intensity;
            }
            return 0;
        }

        set
        {
            if (directLight != null)
            {
                directLight.intensity = value;
            }
        }
    }

    /// <summary>
    /// Ambient is sent as a global shader colour, not through RenderSettings.
    /// </summary>
    public void SetAmbientColor(Color color)
    {
        Shader.SetGlobalColor("_AmbientColor", color);
    }

    public void SetShadowIntensity(float value)
    {
        Shader.SetGlobalFloat("_ShadowIntensity", value);
    }

    /// <summary>
    /// The day and night getters read indices 0 and 1 directly and ignore currentConfigIndex.
    /// </summary>
    public Color GetDayRealtimeDirectionLightColor()
    {
        return configDatas[0].DLcolor;
    }

    public float GetDayRealtimeDirectionLightIntensity()
    {
        return configDatas[0].DLintensity;
    }

    public Color GetDayAmbientColor()
    {
        return configDatas[0].ambientColor;
    }

    public Color GetNightAmbientColor()
    {
        return configDatas[1].ambientColor;
    }

    public float GetDayShadowIntensity()
    {
        return configDatas[0].shadowIntensity;
    }

    public float GetNightShadowIntensity()
    {
        return configDatas[1].shadowIntensity;
    }

    public Color GetNightRealtimeDirectionLightColor()
    {
        return configDatas[1].DLcolor;
    }

    public float GetNightRealtimeDirectionLightIntensity()
    {
        return configDatas[1].DLintensity;
    }

    public Color GetDayFogColor()
    {
        return configDatas[0].depthFogColor;
    }

    public Color GetNightFogColor()
    {
        return configDatas[1].depthFogColor;
    }

    /// <summary>
    /// These fog setters only write DepthFogManager fields. Its Update copies them into
    /// RenderSettings every frame, so a change shows from that component's next Update.
    /// </summary>
    public void SetFogColor(Color color)
    {
        if (depthFogManager != null)
            depthFogManager.fogColor = color;
    }

    public float GetDayFogStart()
    {
        return configDatas[0].depthFogStart;
    }

    public float GetNightFogStart()
    {
        return configDatas[1].depthFogStart;
    }

    public void SetFogStart(float value)
    {
        if (depthFogManager != null)
            depthFogManager.fogStart= value;
    }

    public float GetDayFogEnd()
    {
        return configDatas[0].depthFogEnd;
    }

    public float GetNightFogEnd()
    {
        return configDatas[1].depthFogEnd;
    }

    public void SetFogEnd(float value)
    {
        if (depthFogManager != null)
            depthFogManager.fogEnd = value;
    }


    /// <summary>
    /// Calls SetActive only when the state actually differs.
    /// </summary>
    private void SyncDayNightLightmapSetting(Transform lightmapPrefabRoot, bool active)
    {
        if (lightmapPrefabRoot != null && lightmapPrefabRoot.gameObject.activeSelf != active)
            lightmapPrefabRoot.gameObject.SetActive(active);
    }

    /// <summary>
    /// For each stored probe i, the matching scene probe is found by position within
    /// storage1.precision. A result of -1 means no match. Each of the 3 colour rows (c1, c2, c3)
    /// holds 9 coefficients, and each coefficient is blended as day × (1 − blend) + night × blend,
    /// then scaled by storage1.harmonicsMul. For example, blend 0.5 with day 0.2, night 0.6 and
    /// multiplier 1 gives 0.4. storage2 must list its probes in the same order as storage1 and have
    /// at least as many.
    /// </summary>
    private void BlendLightProbesAndApply(float blend)
    {
        if (LightmapSettings.lightProbes == null) return;

        for (int i = 0; i < storage1.harmonics.Length; i++)
        {
            int id = storage1.GetHarmonicsIdByPosition(ref probePositions, storage1.positions[i], storage1.precision);
            if (id > -1)
            {
                if (id >= shs.Length) continue;

                for (int j = 0; j < 9; j++)
                    shs[id][0, j] = (storage1.harmonics[i].c1[j] * (1 - blend)
                                    + storage2.harmonics[i].c1[j] * blend) * storage1.harmonicsMul;
                for (int j = 0; j < 9; j++)
                    shs[id][1, j] = (storage1.harmonics[i].c2[j] * (1 - blend)
                                    + storage2.harmonics[i].c2[j] * blend) * storage1.harmonicsMul;
                for (int j = 0; j < 9; j++)
                    shs[id][2, j] = (storage1.harmonics[i].c3[j] * (1 - blend)
                                    + storage2.harmonics[i].c3[j] * blend) * storage1.harmonicsMul;
            }
        }

        // The edited array is assigned back as a whole so the new coefficients take effect.
        LightmapSettings.lightProbes.bakedProbes = shs;
    }

    /// <summary>
    /// Looks for lightmap textures under "Lightmaps/Night". Every renderer with a lightmap index
    /// other than -1 gets maps[lightmapIndex % count] as _SecondLightmap through a property block.
    /// For example, index 5 with 3 maps gives map 2. Returns true whenever the maps were found,
    /// even if some renderers were skipped.
    /// </summary>
    public static bool SetSecondLightmap(bool logError)
    {
        List<Texture2D> secondLightmaps = null;
        // 使用代码设置MaterialProperty
        MaterialPropertyBlock materialPropertyBlock = new MaterialPropertyBlock();

        var lightmapRoot = GameObject.Find("Lightmaps");
        if (lightmapRoot != null)
        {
            var nightRoot = lightmapRoot.transform.Find("Night");
            if (nightRoot != null)
            {
                var lightmapStorage = nightRoot.GetComponentInChildren<ftLightmapsStorage>();
                if (lightmapStorage != null && lightmapStorage.maps.Count > 0)
                {
                    secondLightmaps = lightmapStorage.maps;
                }
            }
        }

        if (secondLightmaps != null)
        {
            var renderers = FindObjectsOfType<Renderer>();
            foreach (var renderer in renderers)
            {
                if (renderer.lightmapIndex != -1)
                {
                    // The shared block is cleared so one renderer's texture doesn't carry over to
                    // the next. Setting it replaces any property block the renderer already had.
                    materialPropertyBlock.Clear();
                    int mapIndex = renderer.lightmapIndex % secondLightmaps.Count;
                    // The C# remainder keeps the sign of the dividend, so this branch catches
                    // negative indices. For example, -2 % 3 is -2.
                    if (mapIndex < 0 || mapIndex > secondLightmaps.Count - 1)
                    {
                        if (logError) Debug.LogError(string.Format("请求的lightmap index{0}超出了范围,lightmap2数量{1}", mapIndex, secondLightmaps.Count));
                        continue;
                    }
                    Texture2D map = secondLightmaps[mapIndex];
                    if (map == null)
                    {
                        if (logError) Debug.LogError(string.Format("索引为{0}的lightmap2为空", mapIndex));
                        continue;
                    }
                    materialPropertyBlock.SetTexture("_SecondLightmap", map);
                    renderer.SetPropertyBlock(materialPropertyBlock);
                }
            }
            return true;
        }
        else
        {
            Debug.LogWarning("lightmap2 is null");
        }

        return false;
    }

    /// <summary>
    /// Assigns an empty property block to each lightmapped renderer. This removes _SecondLightmap
    /// along with any other per-renderer properties set there.
    /// </summary>
    public static void ClearSecondLightmap()
    {
        var renderers = FindObjectsOfType<Renderer>();
        foreach(var renderer in renderers)
        {
            if (renderer.lightmapIndex != -1)
            {
                MaterialPropertyBlock materialPropertyBlock = new MaterialPropertyBlock();
                materialPropertyBlock.Clear();
                renderer.SetPropertyBlock(materialPropertyBlock);
            }
        }
    }
}
