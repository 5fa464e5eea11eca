/*
 * Marker interface for views; it declares no members of its own.
 */
namespace RecibosLink.Interfaces
{
    public interface IView
    {
    }
}
