using Android.Runtime;
using Java.Lang;

using Com.Ralvato.Soma.Exception;

namespace Com.Ralvato.Soma
{   
    public partial interface IAdListenerInterface
    {
    }
}
