// Stand-in for Unity Standard Assets' ImageEffectBase: holds the shader and a material made from it; renders nothing.
using UnityEngine;

namespace UnityStandardAssets.ImageEffects
{
    public class ImageEffectBase : MonoBehaviour
    {
        public Shader shader;
        private Material m_Material;

        protected virtual void Start() { }

        protected Material material
        {
            get
            {
                if (m_Material == null || m_Material.shader != shader) m_Material = new Material(shader);
                return m_Material;
            }
        }

        protected virtual void OnDisable()
        {
            if (m_Material != null) DestroyImmediate(m_Material);
            m_Material = null;
        }
    }
}
