namespace Com.Ralvato.Soma
{
	public partial class AdDimension
	{
	}
}
