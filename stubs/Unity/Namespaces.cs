// Stand-in for Unity's assemblies: the namespaces first-commit files import, so their using lines resolve.
namespace UnityEngine.UI { internal static class NamespaceMarker { } }
namespace TMPro { internal static class NamespaceMarker { } }
namespace UnityEngine.EventSystems { internal static class NamespaceMarker { } }
namespace UnityEngine.SceneManagement { internal static class NamespaceMarker { } }
namespace UnityEngine.Networking { internal static class NamespaceMarker { } }
namespace UnityEngine.Events { internal static class NamespaceMarker { } }
namespace UnityEngine.Assertions { internal static class NamespaceMarker { } }
namespace UnityEngine.Profiling { internal static class NamespaceMarker { } }
namespace UnityEngine.TextCore { internal static class NamespaceMarker { } }
namespace Shapes { internal static class NamespaceMarker { } }
