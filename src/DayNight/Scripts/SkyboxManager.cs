/*
 * Plain data: holds one skybox material reference and does nothing else.
 */
using UnityEngine;

// 天空盒材质，LightingCatcher会拷贝到其他场景
public class SkyboxManager : MonoBehaviour
{
    public Material skyMat;
}
