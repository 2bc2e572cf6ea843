// Replacement for the Bakery lightmapper's components (outside code; Bakery bakes in the editor): only the members the scripts read.
using System.Collections.Generic;
using UnityEngine;

public class BakeryDirectLight : MonoBehaviour { }

public class BakerySkyLight : MonoBehaviour { }

// The lightmaps of one bake.
public class ftLightmapsStorage : MonoBehaviour
{
    public List<Texture2D> maps = new List<Texture2D>();
}
