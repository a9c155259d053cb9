/*
 * Kinds of product a listing describes, with Unknown as default.
 */
namespace ApolloLauncher
{
    public enum ApolloProductType
    {
        Unknown,
        Durable,
        Consumable,
    }
}
