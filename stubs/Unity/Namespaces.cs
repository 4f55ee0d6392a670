// Stand-in for Unity's assemblies: the namespaces first-commit files import without using a type from them, so their
// using lines resolve.
namespace UnityEngine.Assertions { internal static class NamespaceMarker { } }
namespace UnityEngine.Profiling { internal static class NamespaceMarker { } }
namespace UnityEngine.TextCore { internal static class NamespaceMarker { } }
