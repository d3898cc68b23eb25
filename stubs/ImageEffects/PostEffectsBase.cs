// Stand-in for Unity Standard Assets' PostEffectsBase: support checks always pass and materials are made from their shaders; renders nothing.
using System.Collections.Generic;
using UnityEngine;

namespace UnityStandardAssets.ImageEffects
{
    public class PostEffectsBase : MonoBehaviour
    {
        protected bool supportHDRTextures = true;
        protected bool supportDX11 = false;
        protected bool isSupported = true;
        private readonly List<Material> createdMaterials = new List<Material>();

        protected Material CheckShaderAndCreateMaterial(Shader s, Material m2Create)
        {
            if (s == null) return m2Create;
            if (m2Create != null && m2Create.shader == s) return m2Create;
            var m = new Material(s);
            createdMaterials.Add(m);
            return m;
        }

        public virtual bool CheckResources() => isSupported;

        protected void Start() { CheckResources(); }

        protected bool CheckSupport() => CheckSupport(false);
        protected bool CheckSupport(bool needDepth) { isSupported = true; return true; }

        protected void ReportAutoDisable() { Debug.LogWarning("The image effect " + ToString() + " has been disabled as it's not supported on the current platform."); }

        protected void NotSupported() { enabled = false; isSupported = false; }

        void OnDestroy()
        {
            foreach (var m in createdMaterials) if (m != null) DestroyImmediate(m);
            createdMaterials.Clear();
        }
    }
}
