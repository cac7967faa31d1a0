// Stand-in: namespaces the scripts name in using directives and take nothing from.
namespace UnityEngine.Networking { internal static class NamespaceMarker { } }
namespace UnityStandardAssets.ImageEffects { internal static class NamespaceMarker { } }
namespace TinyTeam.DownloadAsset { internal static class NamespaceMarker { } }
