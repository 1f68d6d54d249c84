/*
 * Contract for view models that hold a selection flag and a command to select them.
 */
using System.Windows.Input;

namespace StoreExecution.ViewModels
{
    public interface ISelectable
    {
        bool IsSelected { get; set; }

        ICommand SelectCommand { get; set; }
    }

}
