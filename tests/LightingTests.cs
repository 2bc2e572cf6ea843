/*
 * Xunit tests that build the example's scene with Program.BuildScene, send Awake and Start through
 * Program.Send, then check lights, shader globals, fog, probes, lightmaps and the catcher through
 * the stub engine's static state. Every test begins with a Single scene load, directly or through
 * BuildScene, which empties the world of game objects. Shader globals and keywords,
 * RenderSettings, LightmapSettings and Application.isPlaying are static and are not cleared by
 * that load, so they carry from one test to the next unless a test sets them.
 */
using System.Reflection;
using Undying.Service;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.SceneManagement;
using Xunit;

// The tests share the engine stand-in's one world.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class LightingTests
{
    const string keyword = "LIGHTMAP_BLEND_ON";

    // Awake then Start on every object of the built scene, as the example does.
    static T Started<T>(T built)
    {
        Program.Send("Awake");
        Program.Send("Start");
        // Returns its argument so a test can build and start in one expression; Started(0) is used
        // for the messages alone.
        return built;
    }

    // Sets a serialized private field, as Unity's inspector does.
    static void Set(object target, string field, object value) =>
        target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(target, value);

    static LightProbeStorage Storage(string name) => GameObject.Find("LightProbes").transform.Find(name).GetComponent<LightProbeStorage>();

    static float[] Probe(int index)
    {
        var probe = LightmapSettings.lightProbes.bakedProbes[index];
        // One coefficient per channel: red 0, green 4, blue 8; BuildScene's storages give every
        // coefficient of a channel one value, so these stand for whole channels.
        return new[] { probe[0, 0], probe[1, 4], probe[2, 8] };
    }

    [Fact]
    public void StartRegistersTheObjectAndActivatesTheMapScene()
    {
        // Set here because isPlaying is static and an earlier test may have left it false.
        Application.isPlaying = true;
        var lighting = Started(Program.BuildScene());
        Assert.Same(lighting.gameObject, ArtService.LightScriptGameObject);
        // After BuildScene the active scene is boot, so this checks that Awake or Start made
        // map_day_night active.
        Assert.Equal("map_day_night", SceneManager.GetActiveScene().name);
    }

    [Theory]
    [InlineData(false, "night_0, night_1, none")]
    [InlineData(true, "none, night_1, none")]
    public void StartGivesEachLightmappedRendererTheNightMapAtItsIndexModuloTheCount(bool firstMapMissing, string expected)
    {
        Program.BuildScene();
        // Replaces the first night map with null, so renderer index 0 finds no texture while index
        // 3 still maps to night_1.
        if (firstMapMissing) GameObject.Find("Lightmaps").transform.Find("Night").GetComponent<ftLightmapsStorage>().maps[0] = null;
        Started(0);
        Assert.Equal(expected, Program.SecondLightmaps());
    }

    [Fact]
    public void WithoutNightLightmapsTheBlendKeywordStaysOff()
    {
        var lighting = Program.BuildScene();
        // Hides both lightmap storages before Start, so no night maps can be found.
        GameObject.Find("Lightmaps").SetActive(false);
        Started(lighting).UpdateDayNightBlend(0.5f);
        Assert.False(Shader.IsKeywordEnabled(keyword));
        // With nothing to set, the static SetSecondLightmap is expected to report false.
        Assert.False(lightingScript.SetSecondLightmap(true));
    }

    [Fact]
    public void BlendPutsTheDirectLightHalfwayBetweenDayAndNight()
    {
        var lighting = Started(Program.BuildScene());
        lighting.UpdateDayNightBlend(0.5f);
        // Each value is the mean of night and day: 0.625 = (0.25 + 1) / 2 on red and green, 0.75 =
        // (0.5 + 1) / 2 on blue, intensity 2 = (1 + 3) / 2.
        Assert.Equal(new Color(0.625f, 0.625f, 0.75f), lighting.directLight.color);
        Assert.Equal(2f, lighting.directLight.intensity);
    }

    [Fact]
    public void BlendSetsAmbientShadowFogAndSpotlights()
    {
        var lighting = Started(Program.BuildScene());
        lighting.UpdateDayNightBlend(0.5f);
        // RenderSettings fog is read after the fog manager's Update, which pushes it there.
        lighting.depthFogManager.gameObject.SendMessage("Update");
        // (0.75, 0.75, 1) is halfway from white to the night (0.5, 0.5, 1).
        Assert.Equal(new Color(0.75f, 0.75f, 1f), Shader.GetGlobalColor("_AmbientColor"));
        // Compared to five decimal places, since 0.5 comes out of float arithmetic and need not be
        // exact.
        Assert.Equal(0.5f, Shader.GetGlobalFloat("_ShadowIntensity"), 5);
        // Blue 0.625 = (0.25 + 1) / 2; the start 2.5 lies halfway to the night 5.
        Assert.Equal((new Color(0.5f, 0.5f, 0.625f), 2.5f, 27.5f), (RenderSettings.fogColor, RenderSettings.fogStartDistance, RenderSettings.fogEndDistance));
        var spot = lighting.spotlights[0].GetComponent<Light>();
        // Colour halfway from the default white to (1, 0.5, 0); intensity (0 + 4) / 2 = 2.
        Assert.Equal((new Color(1f, 0.75f, 0.5f), 2f), (spot.color, spot.intensity));
    }

    [Fact]
    public void LightmapBlendIsOnOnlyAboveZeroWithNightLightmaps()
    {
        var lighting = Started(Program.BuildScene());
        lighting.UpdateDayNightBlend(0f);
        // At 0 the keyword stays off although night lightmaps exist.
        Assert.False(Shader.IsKeywordEnabled(keyword));
        lighting.UpdateDayNightBlend(0.25f);
        // At 0.25 it turns on and _LightmapBlend equals the progress.
        Assert.True(Shader.IsKeywordEnabled(keyword));
        Assert.Equal(0.25f, Shader.GetGlobalFloat("_LightmapBlend"));
    }

    [Fact]
    public void BeforeStartBlendChangesNothingAndThereIsNoDirectLight()
    {
        var lighting = Program.BuildScene();
        Program.Send("Awake");
        // A sentinel the blend would overwrite; it still reads -1 afterwards, so the blend did
        // nothing before Start.
        Shader.SetGlobalFloat("_Progress", -1f);
        lighting.UpdateDayNightBlend(0.5f);
        Assert.Equal(-1f, Shader.GetGlobalFloat("_Progress"));
        // Before Start the getter gives 0, as no direct light is held yet.
        Assert.Equal(0f, lighting.RealtimeDirectionLightIntensity);
        Program.Send("Start");
        // After Start the setter writes straight through to the direct light.
        lighting.RealtimeDirectionLightIntensity = 5f;
        Assert.Equal(5f, lighting.directLight.intensity);
    }

    [Fact]
    public void BlendMixesDayAndNightProbesTimesHarmonicsMulWhereBaked()
    {
        var lighting = Program.BuildScene();
        Storage("Day").harmonicsMul = 2f;
        // Moving the day storage's second position by 0.5 on y puts it beyond the 0.01 precision,
        // so (4, 1, 2) has no day match.
        Storage("Day").positions = new[] { new Vector3(0f, 1f, 0f), new Vector3(4f, 1.5f, 2f) };
        // Probe order is swapped against the storages, so matching must go by position, not index.
        LightmapSettings.lightProbes.positions = new[] { new Vector3(4f, 1f, 2f), new Vector3(0f, 1f, 0f) };
        Started(lighting).UpdateDayNightBlend(0.5f);
        // Probe 1 at (0, 1, 0) matches both bakes: red 4 = (1 + 3) / 2 × 2, green 8 and blue 12
        // likewise.
        Assert.Equal(new[] { 4f, 8f, 12f }, Probe(1));
        // Probe 0 stays zero because its position has no day entry.
        Assert.Equal(new[] { 0f, 0f, 0f }, Probe(0));
    }

    [Fact]
    public void WithoutLightsOrFogManagerTheBlendStillRunsAndTheCatcherTurnsFogOff()
    {
        var lighting = Program.BuildScene();
        foreach (var name in new[] { "Sun", "Spotlight", "Fog" })
            GameObject.Find(name).SetActive(false);
        Started(lighting).UpdateDayNightBlend(1f);
        // At 1 the probe takes the night values 3, 6 and 9.
        Assert.Equal(new[] { 3f, 6f, 9f }, Probe(0));
        // Turned on first so the catcher's turning it off shows.
        RenderSettings.fog = true;
        new GameObject("Catcher").AddComponent<LightingCatcher>().gameObject.SendMessage("Start");
        Assert.Equal((lighting.skyboxManager.skyMat, false), (RenderSettings.skybox, RenderSettings.fog));
    }

    [Theory]
    [InlineData(0, FogMode.Linear)]
    [InlineData(1, FogMode.Exponential)]
    [InlineData(2, FogMode.ExponentialSquared)]
    public void FogManagerPushesItsFogIntoRenderSettings(int fogMode, FogMode expected)
    {
        SceneManager.LoadScene("fog", LoadSceneMode.Single);
        var fog = new GameObject("Fog").AddComponent<DepthFogManager>();
        // The int mode counts from 0 while FogMode counts from 1: 0 is Linear (1), 2 is
        // ExponentialSquared (3).
        fog.fogMode = fogMode;
        fog.useFog = true;
        fog.fogDensity = 0.05f;
        fog.gameObject.SendMessage("Update");
        Assert.Equal((expected, true, 0.05f), (RenderSettings.fogMode, RenderSettings.fog, RenderSettings.fogDensity));
    }

    [Fact]
    public void CatcherCopiesTheLightingObjectsSkyboxAndFog()
    {
        var lighting = Started(Program.BuildScene());
        // At 1 the catcher should see the night fog set in BuildScene: (0, 0, 0.25) from 5 to 40.
        lighting.UpdateDayNightBlend(1f);
        new GameObject("Catcher").AddComponent<LightingCatcher>().gameObject.SendMessage("Start");
        Assert.Same(lighting.skyboxManager.skyMat, RenderSettings.skybox);
        Assert.Equal((true, new Color(0f, 0f, 0.25f), 5f, 40f), (RenderSettings.fog, RenderSettings.fogColor, RenderSettings.fogStartDistance, RenderSettings.fogEndDistance));
    }

    [Fact]
    public void CatcherWithoutLightingObjectSetsABlackSkyboxAndNoFog()
    {
        SceneManager.LoadScene("menu", LoadSceneMode.Single);
        // Preset so that turning fog off is observable.
        RenderSettings.fog = true;
        new GameObject("Catcher").AddComponent<LightingCatcher>().gameObject.SendMessage("Start");
        Assert.Equal(("SkyBoxGraph", Color.black, false), (RenderSettings.skybox.shader.name, RenderSettings.skybox.color, RenderSettings.fog));
    }

    [Fact]
    public void LightmapDebugClearsAndSetsTheSecondLightmapAndTogglesTheKeyword()
    {
        // The debug component sits on the lighting root and is started with the rest.
        var debug = Started(Program.BuildScene().gameObject.AddComponent<LightmapBlendDebug>());
        debug.ClearSecondLightmap();
        Assert.Equal("none, none, none", Program.SecondLightmaps());
        // Setting restores the index-mod-count mapping after the clear left every renderer without
        // _SecondLightmap.
        debug.SetSecondLightmap();
        Assert.Equal("night_0, night_1, none", Program.SecondLightmaps());
        debug.ToggleKeyworld(true);
        Assert.True(Shader.IsKeywordEnabled(keyword));
        debug.ToggleKeyworld(false);
        Assert.False(Shader.IsKeywordEnabled(keyword));
    }

    [Fact]
    public void ProbeDebugFindsTheStoragesAndBlendsThemByBlend()
    {
        var debug = Program.BuildScene().gameObject.AddComponent<LightProbeBlendDebug>();
        Set(debug, "blend", 0.25f);
        // A single probe at (4, 1, 2), so Probe(0) is the one matched against both storages.
        LightmapSettings.lightProbes = new LightProbes { positions = new[] { new Vector3(4f, 1f, 2f) }, bakedProbes = new SphericalHarmonicsL2[1] };
        // Called directly; no Awake or Start is sent in this test.
        debug.FindLightProbes();
        debug.BlendAndApply();
        // 1.5 = 1 + (3 − 1) × 0.25, with green and blue at twice and three times that.
        Assert.Equal(new[] { 1.5f, 3f, 4.5f }, Probe(0));
    }

    [Theory]
    [InlineData(false, 2f)]
    [InlineData(true, 0f)]
    public void ProbeDebugOnValidateAppliesInEditModeOnly(bool playing, float expected)
    {
        var debug = Program.BuildScene().gameObject.AddComponent<LightProbeBlendDebug>();
        Set(debug, "blend", 0.5f);
        debug.FindLightProbes();
        // Set after the lookup, just before OnValidate: with false the 0.5 blend applies, red (1 +
        // 3) / 2 = 2; with true the probe stays at zero.
        Application.isPlaying = playing;
        debug.gameObject.SendMessage("OnValidate");
        Assert.Equal(expected, Probe(0)[0]);
    }
}
