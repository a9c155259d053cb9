using Android.Runtime;
using Java.Lang;


namespace Com.Ralvato.Soma
{   
    public partial interface IAdListenerInterface
    {
    }
}
