/*
 * Holds a bindable collection of tile categories and raises a change notification whenever the
 * whole collection is replaced.
 */
using System.Collections.ObjectModel;
namespace StoreExecution.ViewModels
{
    public class TilesViewModel : BaseViewModel
    {
		public TilesViewModel()
        {}

		private ObservableCollection<Categories> _categorias;
		public ObservableCollection<Categories> Categorias
		{
			get { return _categorias; }
			set { _categorias = value; OnPropertyChanged("Categorias"); }
		}
    }
}
