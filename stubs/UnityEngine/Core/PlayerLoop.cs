// Stand-in for UnityEngine.PlayerLoop (Unity's engine is not available here): the namespace the game imports; its phases are marker types, the frame loop is StandIn's.
namespace UnityEngine.PlayerLoop
{
    /// <summary>The first phase of a frame.</summary>
    public struct Initialization { }
}
