namespace Com.Ralvato.Soma
{
    public partial interface IAdDownloaderInterface
    {
    }
}
