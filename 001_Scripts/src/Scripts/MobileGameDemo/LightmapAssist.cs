/*
 * On Start, in edit mode too, puts lightmap into the far slot at index LightmapIndexs of the
 * scene's lightmaps, growing the list when it is too short.
 */
using UnityEngine;

[ExecuteInEditMode]
public class LightmapAssist : MonoBehaviour
{
    public int LightmapIndexs = 2;
    public Texture2D lightmap;
    // Use this for initialization
    void Start()
    {
        LightmapData[] tempDatas = LightmapSettings.lightmaps;
        int len = tempDatas.Length;
        if (lightmap != null && tempDatas.Length < LightmapIndexs + 1)
        {
            // E.g. with one existing entry and index 2, a three-entry array is built: entry 0 is
            // copied, entries 1 and 2 start empty, and entry 2 then gets the texture.
            LightmapData[] data = new LightmapData[LightmapIndexs + 1];
            for (int i = 0; i < len; ++i)
            {
                data[i] = tempDatas[i];
            }

            for (int j = len; j < LightmapIndexs + 1; ++j)
            {
                data[j] = new LightmapData();
            }
            data[LightmapIndexs] = new LightmapData();
            data[LightmapIndexs].lightmapFar = lightmap;

            LightmapSettings.lightmaps = data;
        }
        else if (lightmap != null && tempDatas.Length > LightmapIndexs)
        {
            LightmapData[] data = new LightmapData[tempDatas.Length];
            for (int i = 0; i < tempDatas.Length; ++i)
            {
                data[i] = tempDatas[i];
            }

            // The copied entries are the same LightmapData objects, so this changes the existing
            // entry before the array is reassigned.
            data[LightmapIndexs].lightmapFar = lightmap;
            LightmapSettings.lightmaps = data;
        }
    }

    // Update is called once per frame
    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Alpha1))
        {
        }
    }
}
