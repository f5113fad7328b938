// Stand-in for UnityEngine.Rendering's CommandBuffer, RenderTargetIdentifier, CameraEvent and BuiltinRenderTextureType (Unity's engine is not available here): a buffer records its commands as text; nothing is run or drawn.
using System.Collections.Generic;

namespace UnityEngine.Rendering
{
    public enum CameraEvent
    {
        BeforeDepthTexture, AfterDepthTexture, BeforeDepthNormalsTexture, AfterDepthNormalsTexture, BeforeGBuffer, AfterGBuffer,
        BeforeLighting, AfterLighting, BeforeFinalPass, AfterFinalPass, BeforeForwardOpaque, AfterForwardOpaque,
        BeforeImageEffectsOpaque, AfterImageEffectsOpaque, BeforeSkybox, AfterSkybox, BeforeForwardAlpha, AfterForwardAlpha,
        BeforeImageEffects, AfterImageEffects, AfterEverything
    }

    public enum BuiltinRenderTextureType { None = 0, CurrentActive = 1, CameraTarget = 2, Depth = 3, DepthNormals = 4 }

    /// <summary>A render target: a built-in one, a shader property id or a texture.</summary>
    public struct RenderTargetIdentifier
    {
        private readonly string description;

        private RenderTargetIdentifier(string description, bool _) { this.description = description; }
        public RenderTargetIdentifier(BuiltinRenderTextureType type) : this(type.ToString(), true) { }
        public RenderTargetIdentifier(int nameID) : this("#" + nameID, true) { }
        public RenderTargetIdentifier(Texture tex) : this(tex != null ? tex.name : "null", true) { }

        public static implicit operator RenderTargetIdentifier(BuiltinRenderTextureType type) { return new RenderTargetIdentifier(type); }
        public static implicit operator RenderTargetIdentifier(int nameID) { return new RenderTargetIdentifier(nameID); }
        public static implicit operator RenderTargetIdentifier(Texture tex) { return new RenderTargetIdentifier(tex); }

        /// <summary>The built-in type's name, "#id" for a property id, or the texture's name.</summary>
        public override string ToString() { return description ?? "None"; }
    }

    public class CommandBuffer : System.IDisposable
    {
        private readonly List<string> commands = new List<string>();

        public string name { get; set; } = "";

        /// <summary>Stand-in only: the commands added so far, as text (e.g. "Blit CurrentActive #3"; property ids as "#id").</summary>
        public IReadOnlyList<string> Commands { get { return commands; } }

        public void GetTemporaryRT(int nameID, int width, int height, int depthBuffer, FilterMode filter) { commands.Add("GetTemporaryRT #" + nameID + " " + width + " " + height + " " + depthBuffer + " " + filter); }
        public void Blit(RenderTargetIdentifier source, RenderTargetIdentifier dest) { commands.Add("Blit " + source + " " + dest); }
        public void SetGlobalTexture(string name, RenderTargetIdentifier value) { commands.Add("SetGlobalTexture " + name + " " + value); }
        public void Clear() { commands.Clear(); }
        public void Release() { commands.Clear(); }
        public void Dispose() { Release(); }
    }
}
