/*
 * Contract with a single call that starts a Facebook login.
 */
namespace Taptitude
{
    public interface IFacebookDriver
    {
        void LoginFacebook();
    }
}
