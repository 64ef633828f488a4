// Nyx.Reports.Resources and Nyx.Reports.Common: imported by the purchase-order notice, none of their members are used.
namespace Nyx.Reports.Resources { internal static class Namespace { } }
namespace Nyx.Reports.Common { internal static class Namespace { } }
