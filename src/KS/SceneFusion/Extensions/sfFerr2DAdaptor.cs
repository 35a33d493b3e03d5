/*
 * Tracks whether the object's MeshFilter holds the mesh its Ferr2DT_PathTerrain names. The check
 * runs on Awake or whenever CheckMesh is called, and each newly matched mesh is reported through
 * the static NewFerr2DMeshCallback.
 */
using UnityEngine;

namespace KS.SceneFusion.Extensions
{
    [AddComponentMenu("")]
    [ExecuteInEditMode]
    public class sfFerr2DAdaptor : MonoBehaviour
    {
        public static NewFerr2DMeshHandler NewFerr2DMeshCallback;
        public delegate void NewFerr2DMeshHandler(Mesh mesh);
        public bool HasControlledMesh;
        
        private void Awake()
        {
            CheckMesh();
        }
        public void CheckMesh()
        {
            // Objects flagged NotEditable are skipped and keep their previous HasControlledMesh
            // value.
            if ((gameObject.hideFlags & HideFlags.NotEditable) == HideFlags.NotEditable)
            {
                return;
            }
            var PT = GetComponent<Ferr2DT_PathTerrain>();
            if (PT == null)
            {
                HasControlledMesh = false;
                return;
            }
            var MF = GetComponent<MeshFilter>();
            if (MF == null)
            {
                HasControlledMesh = false;
                return;
            }
            bool was = HasControlledMesh;
            HasControlledMesh = MF.sharedMesh != null && MF.sharedMesh.name == PT.GetMeshName();
            // Fires only on a false-to-true change, so repeated checks of the same matched mesh
            // invoke the callback once.
            if (!was && HasControlledMesh && NewFerr2DMeshCallback != null)
            {
                NewFerr2DMeshCallback.Invoke(MF.sharedMesh);
            }
        }
    }
}
