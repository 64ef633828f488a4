/*
 * Carries a device's hash string in a request.
 */
namespace Nyx.Models
{
    public class DeviceModel
    {
        public string Hash { get; set; }
    }
}
