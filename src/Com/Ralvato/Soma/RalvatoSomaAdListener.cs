namespace Com.Ralvato.Soma
{   
    public partial interface IRalvatoSomaAdListener
    {
    }
    
    public partial class RalvatoSomaAdListenerImplementor
    {
    }
    
    public partial class RalvatoSomaAdListenerDelegate
    {
    }
}
