// Plays the Unity host's part, no more: builds the lighting scene as the scripts look it up, sends Awake and Start, then blends day to night.
using System;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.SceneManagement;
using Object = UnityEngine.Object;

public static class Program
{
    public static void Main(string[] args)
    {
        // Set before the scene is built, since the stub flag starts false, which the scripts would
        // read as the editor.
        Application.isPlaying = true;
        // Must come first: BuildScene loads a scene alone, which empties the stub world of every
        // object made earlier.
        var lighting = BuildScene();
        // Every active object gets Awake before any gets Start, the order Unity keeps; the tests
        // show the blend changes nothing until Start has run.
        Send("Awake");
        Send("Start");

        // BuildScene makes a single DayNightSpotlight, so index 0 is the spotlight printed below.
        var spot = lighting.spotlights[0].GetComponent<Light>();
        // Parsed with the invariant culture, so "0.5" reads the same on any locale; text that is
        // not a number throws FormatException, and with no arguments the blend is shown at 0, 0.5
        // and 1.
        var progresses = args.Length > 0 ? args.Select(a => float.Parse(a, CultureInfo.InvariantCulture)) : new[] { 0f, 0.5f, 1f };
        foreach (var progress in progresses)
        {
            lighting.UpdateDayNightBlend(progress);
            // The fog manager pushes its fog into RenderSettings in Update, so it is sent after
            // each blend and before the fog values are printed.
            lighting.depthFogManager.gameObject.SendMessage("Update");
            Console.WriteLine($"progress {progress}: scene {SceneManager.GetActiveScene().name}; sun {lighting.directLight.color} x {lighting.directLight.intensity}; "
                + $"ambient {Shader.GetGlobalColor("_AmbientColor")}; shadow {Shader.GetGlobalFloat("_ShadowIntensity")}; "
                + $"fog {RenderSettings.fogColor} from {RenderSettings.fogStartDistance} to {RenderSettings.fogEndDistance}; spot {spot.color} x {spot.intensity}; "
                + $"LIGHTMAP_BLEND_ON {Shader.IsKeywordEnabled("LIGHTMAP_BLEND_ON")}; _LightmapBlend {Shader.GetGlobalFloat("_LightmapBlend")}; "
                + $"probe {LightmapSettings.lightProbes.bakedProbes[0][0, 0]}; _SecondLightmap {SecondLightmaps()}");
        }

        // Loaded Additive so the lighting objects stay in the world for the catcher to read; a
        // Single load would empty it.
        SceneManager.LoadScene("catcher", LoadSceneMode.Additive);
        // Start goes to the new object alone, so the scripts started earlier don't get a second
        // Start.
        new GameObject("Catcher").AddComponent<LightingCatcher>().gameObject.SendMessage("Start");
        Console.WriteLine($"catcher: skybox {RenderSettings.skybox.shader.name} {RenderSettings.skybox.color}; fog {RenderSettings.fog} {RenderSettings.fogMode} "
            + $"{RenderSettings.fogColor} density {RenderSettings.fogDensity} from {RenderSettings.fogStartDistance} to {RenderSettings.fogEndDistance}");
    }

    // The lighting prefab in a "map" scene loaded beside another, as the game loads it.
    public static lightingScript BuildScene()
    {
        // A Single load clears every scene and game object and makes boot the active scene.
        SceneManager.LoadScene("boot", LoadSceneMode.Single);
        // Added beside boot without becoming active; the tests expect map_day_night to be active
        // once Start has run.
        SceneManager.LoadScene("map_day_night", LoadSceneMode.Additive);

        var root = new GameObject("Lighting");
        var lighting = root.AddComponent<lightingScript>();
        var sun = Child(root, "Sun");
        sun.AddComponent<Light>().type = LightType.Directional;
        sun.AddComponent<BakeryDirectLight>();
        var sky = Child(root, "Sky");
        sky.AddComponent<BakerySkyLight>();
        // The tests expect LightingCatcher to put this same material into RenderSettings.skybox.
        sky.AddComponent<SkyboxManager>().skyMat = new Material(Shader.Find("SkyBoxGraph"));
        var fog = Child(root, "Fog").AddComponent<DepthFogManager>();
        fog.useFog = true;
        fog.fogDensity = 0.02f;

        var lightmaps = Child(root, "Lightmaps");
        Child(lightmaps, "Day").AddComponent<ftLightmapsStorage>();
        var nightMaps = Child(lightmaps, "Night").AddComponent<ftLightmapsStorage>().maps;
        nightMaps.Add(new Texture2D(512, 512) { name = "night_0" });
        nightMaps.Add(new Texture2D(512, 512) { name = "night_1" });
        // With two night maps, index 0 gets night_0, 3 gets night_1 (3 mod 2 = 1) and -1 gets
        // none, as the tests expect.
        foreach (var index in new[] { 0, 3, -1 })
            Child(root, "Renderer " + index).AddComponent<Renderer>().lightmapIndex = index;

        var spot = Child(root, "Spotlight");
        spot.AddComponent<Light>().type = LightType.Spot;
        var spotlight = spot.AddComponent<DayNightSpotlight>();
        spotlight.nightColour = new Color(1f, 0.5f, 0f);
        // Halfway, intensity is (0 + 4) / 2 = 2 and the colour runs from the default white to (1,
        // 0.75, 0.5).
        spotlight.dayIntensity = 0f;
        spotlight.nightIntensity = 4f;

        // A root object, not a child of Lighting, so hiding Lighting's children leaves the probe
        // storages findable.
        var probes = new GameObject("LightProbes");
        var positions = new[] { new Vector3(0f, 1f, 0f), new Vector3(4f, 1f, 2f) };
        // Day holds 1, 2 and 3 per channel, night 3, 6 and 9; both share the probe positions.
        Storage(probes, "Day", positions, 1f);
        Storage(probes, "Night", positions, 3f);
        // The target the blend writes into: the storages' positions, with coefficients starting at
        // zero.
        LightmapSettings.lightProbes = new LightProbes { positions = positions, bakedProbes = new SphericalHarmonicsL2[positions.Length] };

        var night = lighting.ConfigDatas[1];
        night.DLcolor = new Color(0.25f, 0.25f, 0.5f);
        night.DLintensity = 1f;
        night.ambientColor = new Color(0.5f, 0.5f, 1f);
        night.shadowIntensity = 0.7f;
        night.depthFogColor = new Color(0f, 0f, 0.25f);
        night.depthFogStart = 5f;
        night.depthFogEnd = 40f;
        return lighting;
    }

    public static GameObject Child(GameObject parent, string name)
    {
        var child = new GameObject(name);
        child.transform.SetParent(parent.transform);
        return child;
    }

    // Coefficients: red value, green 2 x value, blue 3 x value.
    static void Storage(GameObject parent, string name, Vector3[] positions, float value)
    {
        var storage = Child(parent, name).AddComponent<LightProbeStorage>();
        storage.positions = positions;
        storage.precision = 0.01f;
        storage.harmonics = positions.Select(_ => new LightProbeStorage.Harmonics
        {
            c1 = Enumerable.Repeat(value, 9).ToArray(),
            c2 = Enumerable.Repeat(2 * value, 9).ToArray(),
            c3 = Enumerable.Repeat(3 * value, 9).ToArray(),
        }).ToArray();
    }

    // Each renderer's _SecondLightmap, by name.
    public static string SecondLightmaps()
    {
        // One block is reused, as GetPropertyBlock replaces its textures each time; renderers come
        // in creation order, so indices 0, 3 and -1 print as "night_0, night_1, none".
        var block = new MaterialPropertyBlock();
        return string.Join(", ", Object.FindObjectsOfType<Renderer>().Select(r => { r.GetPropertyBlock(block); return block.GetTexture("_SecondLightmap")?.name ?? "none"; }));
    }

    // Sends a message to every active object, as Unity does for Awake, Start and Update.
    public static void Send(string message)
    {
        // The component array is copied before sending, so an object created or activated while
        // the message runs does not receive it.
        foreach (var transform in Object.FindObjectsOfType<Transform>())
            transform.gameObject.SendMessage(message);
    }
}
