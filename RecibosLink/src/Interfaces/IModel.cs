/*
 * Marks a model type that raises property-change notifications; adds no members.
 */
using System.ComponentModel;

namespace RecibosLink.Interfaces
{
    public interface IModel : INotifyPropertyChanged
    {
    }
}
