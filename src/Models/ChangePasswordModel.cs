namespace Nyx.Models
{
    /// <summary>
    /// The signed-in user's password change, posted in the body so that no password goes in a URL.
    /// </summary>
    public class ChangePasswordModel
    {
        public string OldPassword { get; set; }
        public string NewPassword { get; set; }
    }
}
