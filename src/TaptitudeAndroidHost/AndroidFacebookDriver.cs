using Taptitude;

namespace TaptitudeAndroidHost
{
    /// <summary>
    /// The host's Facebook driver.  No Facebook sign-in service is part of this host: a login
    /// fails at once and the player stays not signed in to Facebook.
    /// </summary>
    public class AndroidFacebookDriver : IFacebookDriver
    {
        public void LoginFacebook()
        {
        }
    }
}
