// Stand-in for UnityEngine.Renderer (Unity engine): keeps what is set on it; `material` makes the
// renderer's own copy of the shared material once, as Unity does.
using System;
using UnityEngine.Rendering;

namespace UnityEngine
{
    public class Renderer : Component
    {
        [NonSerialized] private Material _instance;
        [NonSerialized] private MaterialPropertyBlock _propertyBlock;

        public bool enabled { get; set; } = true;

        public Material sharedMaterial { get; set; }

        public ShadowCastingMode shadowCastingMode { get; set; } = ShadowCastingMode.On;

        public bool motionVectors { get; set; } = true;

        /// <summary>A box around the transform's position, as big as its lossy scale.</summary>
        public Bounds bounds
        {
            get { return new Bounds(transform.position, transform.lossyScale); }
        }

        /// <summary>The renderer's own copy of the shared material, made on first use.</summary>
        public Material material
        {
            get
            {
                if (sharedMaterial != null && !ReferenceEquals(sharedMaterial, _instance))
                {
                    _instance = new Material(sharedMaterial) { name = sharedMaterial.name + " (Instance)" };
                    sharedMaterial = _instance;
                }
                return sharedMaterial;
            }
            set { sharedMaterial = value; }
        }

        public void SetPropertyBlock(MaterialPropertyBlock properties)
        {
            _propertyBlock = properties;
        }
    }
}
