/*
 * Default sign-in provider that reports a signed-in user with no account name who cannot sign out;
 * Login and Logout invoke their callback immediately, and TryAutoSignIn does nothing.
 */
using System;

namespace MiveNix.Core
{
    public class AuthManager
    {
        public AuthManager()
        {
        }

        public virtual void TryAutoSignIn( string desiredName )
        {
        }

        public virtual void Login( Action callback )
        {
            callback();
        }

        public virtual void Logout( Action callback )
        {
            callback();
        }

        public virtual string AccountName
        {
            get
            {
                return null;
            }
        }

        public virtual bool IsSignedIn
        {
            get
            {
                return true;
            }
        }

        public virtual bool CanSignOut
        {
            get
            {
                return false;
            }
        }
    }
}
