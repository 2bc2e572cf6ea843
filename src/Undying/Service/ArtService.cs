/*
 * Keeps the last registered lighting object in one static property; each registration replaces the
 * previous one.
 */
using UnityEngine;

namespace Undying.Service
{
    public static class ArtService
    {
        // 光照物体，游戏经由它访问directLight
        public static GameObject LightScriptGameObject { get; private set; }

        public static void RegisterLightScriptGameObject(GameObject go)
        {
            LightScriptGameObject = go;
        }
    }
}
