/*
 * States an asynchronous store operation passes to its completion callback.
 */
namespace ApolloLauncher
{
    public enum ApolloAsyncStatus
    {
        Started,
        Completed,
        Canceled,
        Error,
    }
}
