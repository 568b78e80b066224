/*
 * Namespaces that some files import although no type of theirs is used (BaseAICharacter.cs and
 * BaseEnemy.cs import DRAVATRO.Pool, Building.cs DRAVATRO.Event, ArcadeManager.cs and
 * MetricDataManager.cs DRAVATRO.Analytics, ObjectPool.cs Assets.Scripts). C# needs a type in a
 * namespace for it to exist, so each holds an empty internal marker class.
 */
namespace DRAVATRO.Pool
{
    internal static class NamespaceMarker { }
}

namespace DRAVATRO.Event
{
    internal static class NamespaceMarker { }
}

namespace DRAVATRO.Analytics
{
    internal static class NamespaceMarker { }
}

namespace Assets.Scripts
{
    internal static class NamespaceMarker { }
}
