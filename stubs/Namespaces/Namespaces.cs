// Stand-in for namespaces the game imports but uses nothing from (uGUI, MoreMountains tools, a circular menu kit,
// an inspector kit): each holds one internal placeholder so that it exists for the `using` lines.
namespace UnityEngine.UI
{
    internal static class Placeholder { }
}

namespace MoreMountains.Tools
{
    internal static class Placeholder { }
}

namespace CircularMenu
{
    internal static class Placeholder { }
}

namespace AdvancedInspector
{
    internal static class Placeholder { }
}
