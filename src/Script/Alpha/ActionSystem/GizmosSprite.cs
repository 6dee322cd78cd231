/*
 * Builds a preview mesh and material from a tk2d sprite definition and draws them at a transform,
 * outside play mode only. SetSprite destroys any previous mesh, builds a new one from the
 * definition's positions, UVs and indices, and takes the definition's material. DrawGizmos renders
 * whatever is loaded. An exception while loading clears the material, which turns drawing off.
 */
using UnityEngine;

namespace Alpha
{
    public class GizmosSprite
    {
        private Material _previewMaterial;
        private Mesh _previewMesh;
        private string _tk2dAtlasPath;
        private string _tk2dSpriteName;

        public GizmosSprite()
        {
        }

        public void SetSprite(string tk2dAtlasPath, string tk2dSpriteName)
        {
            if (tk2dAtlasPath == _tk2dAtlasPath && tk2dSpriteName == _tk2dSpriteName) return;
            try
            {
                // Resources.Load gives null for a missing path, so the next line then throws and
                // control reaches the catch.
                var atlas =  Resources.Load<tk2dSpriteCollectionData>(tk2dAtlasPath);
                var sd = atlas.GetSpriteDefinition(tk2dSpriteName);
                // DestroyImmediate works in edit mode, where Destroy cannot be used.
                if (_previewMesh != null) MonoBehaviour.DestroyImmediate(_previewMesh);
                _previewMesh = new Mesh();
                _previewMesh.vertices = sd.positions;
                _previewMesh.uv = sd.uvs;
                // Triangles are assigned after vertices because Unity checks each index against
                // the current vertex count.
                _previewMesh.triangles = sd.indices;
                _previewMaterial = sd.material;
            }
            catch(System.Exception){
                // A null material is what DrawGizmos checks, so a failed load draws nothing.
                _previewMaterial = null;
                _tk2dAtlasPath = null;
                _tk2dSpriteName = null;
            }
        }
        private void OnDisable()
        {
            if (_previewMesh != null){
                MonoBehaviour.DestroyImmediate(_previewMesh);
                _previewMesh = null;
            }
        }

        public void SetSprite(tk2dSpriteCollectionData atlas, string tk2dSpriteName)
        {
            if (atlas == null || (atlas.assetName == _tk2dAtlasPath && tk2dSpriteName == _tk2dSpriteName)) return;
            try
            {
                var sd = atlas.GetSpriteDefinition(tk2dSpriteName);
                if (_previewMesh != null) MonoBehaviour.DestroyImmediate(_previewMesh);
                _previewMesh = new Mesh();
                _previewMesh.vertices = sd.positions;
                _previewMesh.uv = sd.uvs;
                _previewMesh.triangles = sd.indices;
                _previewMaterial = sd.material;
            }
            catch (System.Exception)
            {
                _previewMaterial = null;
                _tk2dAtlasPath = atlas.name;
                _tk2dSpriteName = null;
            }
        }

        // Draw it in OnDrawGizmos
        public void DrawGizmos(Transform transform, bool drawNow = false)
        {
            // SetPass(0) binds the material's first pass for the immediate DrawMeshNow call, and
            // the transform's local-to-world matrix places the mesh.
            if (!Application.isPlaying && _previewMaterial)
            {
                _previewMaterial.SetPass(0);
                Graphics.DrawMeshNow(_previewMesh, transform.localToWorldMatrix);
            }
        }
    }
}
