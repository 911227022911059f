/*
 * A uGUI graphic that shows a mesh filled from outside instead of building its own vertices.
 * OnPopulateMesh emits nothing, and sharedMesh is handed to the CanvasRenderer on pre-render
 * rebuilds and again on every Update.
 */
using UnityEngine;
using UnityEngine.UI;

namespace DragonBones
{
    [DisallowMultipleComponent]
    [RequireComponent(typeof(CanvasRenderer), typeof(RectTransform))]
    [ExecuteInEditMode]
    public class UnityUGUIDisplay : MaskableGraphic
    {
        [HideInInspector]
        public Mesh sharedMesh;

        private Texture _texture;

        public override Texture mainTexture
        {
            get
            {
                // Falls back to the material's texture while no texture has been assigned.
                return _texture == null ? material.mainTexture : _texture;
            }
        }

        public Texture texture
        {
            get
            {
                return _texture;
            }
            set
            {
                // Assigning the texture already held is skipped, so the material is not marked
                // dirty without need.
                if (_texture == value)
                {
                    return;
                }
                _texture = value;
                SetMaterialDirty();
            }
        }

        protected override void OnPopulateMesh(VertexHelper vh)
        {
            // Leaves the generated mesh empty; the visible geometry comes only from sharedMesh.
            vh.Clear();
        }

        public override void Rebuild(CanvasUpdate update)
        {
            base.Rebuild(update);
            // A culled renderer skips the mesh upload; the base rebuild has already run.
            if (canvasRenderer.cull)
            {
                return;
            }
            if (update == CanvasUpdate.PreRender)
            {
                canvasRenderer.SetMesh(sharedMesh);
            }
        }

        void Update()
        {
            canvasRenderer.SetMesh(sharedMesh);
        }
    }
}
