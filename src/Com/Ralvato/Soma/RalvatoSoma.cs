namespace Com.Ralvato.Soma
{
	public partial class RalvatoSoma
	{
	}
}
