// Stand-in for the NodeCanvas / ParadoxNotion plug-in: the game only imports these namespaces, so each holds one empty marker.
namespace NodeCanvas.Framework { internal static class NamespaceMarker { } }
namespace NodeCanvas.StateMachines { internal static class NamespaceMarker { } }
namespace ParadoxNotion.Design { internal static class NamespaceMarker { } }
