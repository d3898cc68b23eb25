// Stand-in for Unity Standard Assets' PostEffectsBase: support checks always pass and materials are made from their shaders; renders nothing.
using System.Collections.Generic;
using UnityEngine;

namespace UnityStandardAssets.ImageEffects
{
    public class PostEffectsBase : MonoBehaviour
    {
        protected bool isSupported = true;
        private readonly List<Material> createdMaterials = new List<Material>();

        public virtual bool CheckResources() => isSupported;

        protected void Start() { CheckResources(); }

        void OnDestroy()
        {
            foreach (var m in createdMaterials) if (m != null) DestroyImmediate(m);
            createdMaterials.Clear();
        }
    }
}
