// Stand-in for the Unity engine: render pipeline settings (the built-in pipeline; nothing is drawn).
namespace UnityEngine.Rendering
{
    public abstract class RenderPipelineAsset : ScriptableObject { }

    public static class GraphicsSettings
    {
        public static RenderPipelineAsset currentRenderPipeline => null;
    }

    public static class OnDemandRendering
    {
        public static int renderFrameInterval { get; set; } = 1;
    }
}
