/*
 * Inspector tool for previewing the day/night light probe blend. FindLightProbes fills the two
 * storages from the "Day" and "Night" children of a "LightProbes" object, using the same lookup as
 * lightingScript. BlendAndApply uses the same per-coefficient blend as
 * lightingScript.BlendLightProbesAndApply but logs each stored probe that has no match in the
 * scene. OnValidate reruns the blend whenever an inspector value changes outside play mode, once
 * both storages are set.
 */
using UnityEngine;
using UnityEngine.Rendering;

public class LightProbeBlendDebug : MonoBehaviour
{
    [SerializeField] LightProbeStorage storage1;
    [SerializeField] LightProbeStorage storage2;
    /// <summary>
    /// 0 gives the day storage and 1 gives the night storage.
    /// </summary>
    [SerializeField, Range(0f, 1f)] float blend;

    public void FindLightProbes()
    {
        var go = GameObject.Find("LightProbes");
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
    }

    public void BlendAndApply()
    {
        // Needs light probes in the scene. The positions are passed by ref into the lookup on each
        // iteration.
        var harmonics = LightmapSettings.lightProbes.bakedProbes;
        var probePositions = LightmapSettings.lightProbes.positions;

        for (int i = 0; i < storage1.harmonics.Length; i++)
        {
            int id = storage1.GetHarmonicsIdByPosition(ref probePositions, storage1.positions[i], storage1.precision);
            if (id > -1)
            {
                for (int j = 0; j < 9; j++)
                    harmonics[id][0, j] = (storage1.harmonics[i].c1[j] * (1 - blend)
                                    + storage2.harmonics[i].c1[j] * blend) * storage1.harmonicsMul;
                for (int j = 0; j < 9; j++)
                    harmonics[id][1, j] = (storage1.harmonics[i].c2[j] * (1 - blend)
                                    + storage2.harmonics[i].c2[j] * blend) * storage1.harmonicsMul;
                for (int j = 0; j < 9; j++)
                    harmonics[id][2, j] = (storage1.harmonics[i].c3[j] * (1 - blend)
                                    + storage2.harmonics[i].c3[j] * blend) * storage1.harmonicsMul;
            }
            else
            {
                Debug.LogWarning("Can't find baked probe #" + i.ToString());
            }
        }

        LightmapSettings.lightProbes.bakedProbes = harmonics;
    }

    private void OnValidate()
    {
        // Runs only outside play mode, where lightingScript isn't driving the blend.
        if (Application.isPlaying) return;
        if (storage1 == null || storage2 == null) return;
        BlendAndApply();
    }
}
