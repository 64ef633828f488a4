namespace Nyx.Models
{
    /// <summary>
    /// Sign-in request; Device is the key of the registered device it comes from.
    /// </summary>
    public class LoginModel
    {
        public string UserName { get; set; }
        public string Password { get; set; }
        public bool RememberMe { get; set; }
        public string Device { get; set; }
    }
}
