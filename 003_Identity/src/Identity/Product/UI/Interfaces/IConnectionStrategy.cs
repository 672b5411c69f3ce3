/*
 * Abstracts a yes-or-no check of whether a connection is available.
 */
namespace Identity.Product.UI.Interfaces
{
    public interface IConnectionStrategy
    {
        bool ConnectionAvailable();
    }
}
