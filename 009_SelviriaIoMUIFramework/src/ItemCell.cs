/*
 * The non-generic base lets callers hold any cell, while the generic subclass takes its view model
 * in the constructor and makes it the binding context.
 */
using Selviria.IoM.UIFramework.ViewModels;
using Xamarin.Forms;

namespace Selviria.IoM.UIFramework
{
    
    public class ItemCell : ContentView
    {
        
    }

   
    public class ItemCell<TViewModel> : ItemCell where TViewModel : IItemViewModel
    {
        private TViewModel itemViewModel;

        public ItemCell(TViewModel itemViewModel)
        {
            this.itemViewModel = itemViewModel;
            BindingContext = this.itemViewModel;
        }
    }
}
