/*
 * Works like DStaticBatch but keeps normals: on Start it clears only vertex colours from every
 * mesh in the hierarchy, then combines it for static batching and unloads unreferenced assets.
 */
using UnityEngine;

public class DStaticBatchHasNormal : MonoBehaviour
{
    void modifyMesh(GameObject go)
    {
        MeshFilter mf = go.GetComponent<MeshFilter>();

        if (mf != null)
        {
            Mesh mesh = mf.mesh;
            if (mesh != null)
            {
                mesh.colors = null;
            }
        }

        for (int i = 0; i < go.transform.childCount; ++i)
        {
            modifyMesh(go.transform.GetChild(i).gameObject);
        }
    }


  
    void Start()
    {
        modifyMesh(gameObject);
        StaticBatchingUtility.Combine(this.gameObject);

        Resources.UnloadUnusedAssets();
    }
}
