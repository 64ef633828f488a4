// Nyx.Helpers: imported by several first-commit controllers, none of its members are used yet.
namespace Nyx.Helpers { internal static class Namespace { } }
