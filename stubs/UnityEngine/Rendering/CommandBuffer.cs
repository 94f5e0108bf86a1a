// Stand-in for UnityEngine.Rendering.CommandBuffer and RenderTargetIdentifier (Unity engine):
// records the commands given to it and runs none.
using System.Collections.Generic;

namespace UnityEngine.Rendering
{
    public class CommandBuffer
    {
        public string name { get; set; }

        /// <summary>Host only (Unity lacks it): the commands recorded so far, by name and arguments.</summary>
        public List<(string Name, object[] Args)> Commands { get; } = new List<(string Name, object[] Args)>();

        public void GetTemporaryRT(int nameID, int width, int height, int depthBuffer, FilterMode filter, RenderTextureFormat format, RenderTextureReadWrite readWrite)
        {
            Commands.Add((nameof(GetTemporaryRT), new object[] { nameID, width, height, depthBuffer, filter, format, readWrite }));
        }

        public void Blit(RenderTargetIdentifier source, RenderTargetIdentifier dest)
        {
            Commands.Add((nameof(Blit), new object[] { source, dest }));
        }

        public void SetGlobalTexture(string name, RenderTargetIdentifier value)
        {
            Commands.Add((nameof(SetGlobalTexture), new object[] { name, value }));
        }

        /// <summary>
        /// Unity's DrawRenderer also takes a submesh index and a shader pass, both optional. This
        /// stub has neither and only records the renderer and material.
        /// </summary>
        public void DrawRenderer(Renderer renderer, Material material)
        {
            Commands.Add((nameof(DrawRenderer), new object[] { renderer, material }));
        }
    }

    /// <summary>A render target: a built-in one or a temporary one by property id.</summary>
    public struct RenderTargetIdentifier
    {
        public RenderTargetIdentifier(BuiltinRenderTextureType type)
        {
            Type = type;
            NameID = -1;
        }

        public RenderTargetIdentifier(int nameID)
        {
            Type = BuiltinRenderTextureType.PropertyName;
            NameID = nameID;
        }

        internal BuiltinRenderTextureType Type { get; }

        internal int NameID { get; }

        public static implicit operator RenderTargetIdentifier(BuiltinRenderTextureType type)
        {
            return new RenderTargetIdentifier(type);
        }

        public static implicit operator RenderTargetIdentifier(int nameID)
        {
            return new RenderTargetIdentifier(nameID);
        }

        public override string ToString()
        {
            return Type == BuiltinRenderTextureType.PropertyName ? "NameID " + NameID : Type.ToString();
        }
    }
}
