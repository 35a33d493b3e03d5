// Stand-in for Ferr2D, an outside terrain asset: a terrain that puts its mesh on its MeshFilter when
// it builds, on Awake, and the material that the game sets on it.
using UnityEngine;

public class Ferr2DT_Material : ScriptableObject { }

public class Ferr2DT_PathTerrain : MonoBehaviour
{
    public Ferr2DT_Material material;

    public string GetMeshName() => "Ferr2DMesh " + gameObject.name;

    void Awake()
    {
        GetComponent<MeshFilter>().sharedMesh = new Mesh { name = GetMeshName() };
    }
}
