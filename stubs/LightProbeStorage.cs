// Replacement for the light-probe storage (outside code, a baked asset), written from its callers: one bake's probe harmonics by position.
using System;
using UnityEngine;

public class LightProbeStorage : MonoBehaviour
{
    [Serializable]
    public class Harmonics
    {
        // 9 coefficients each: red, green, blue.
        public float[] c1 = new float[9];
        public float[] c2 = new float[9];
        public float[] c3 = new float[9];
    }

    public Vector3[] positions;
    public Harmonics[] harmonics;
    public float precision;
    public float harmonicsMul = 1f;

    // Index of the first of probePositions within precision of pos on every axis, or -1.
    public int GetHarmonicsIdByPosition(ref Vector3[] probePositions, Vector3 pos, float precision)
    {
        for (int i = 0; i < probePositions.Length; i++)
        {
            if (Math.Abs(probePositions[i].x - pos.x) <= precision && Math.Abs(probePositions[i].y - pos.y) <= precision && Math.Abs(probePositions[i].z - pos.z) <= precision)
                return i;
        }
        return -1;
    }
}
