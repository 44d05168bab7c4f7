/*
 * Keeps a grid-based section header in step with its view model: on each binding-context change it
 * detaches from the previous view model, attaches to the new one and applies title casing,
 * trailing button visibility, title margin and outer margin. After that, property-change
 * notifications run only the updates tied to the changed property.
 */
using System.ComponentModel;
using System.Globalization;
using Selviria.IoM.UIFramework.Extensions;
using Selviria.IoM.UIFramework.ViewModels.Section;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Selviria.IoM.UIFramework;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class SectionHeaderCell : Grid
{
    private ISectionHeaderCellViewModel? viewModel;
    
    public SectionHeaderCell()
    {
        InitializeComponent();
    }

    protected override void OnBindingContextChanged()
    {
        base.OnBindingContextChanged();

        var bindingContext = BindingContext.EnsureBindingContextOfType<ISectionHeaderCellViewModel>();

        // Detach first so the replaced view model no longer drives this cell.
        if (viewModel is not null) viewModel.PropertyChanged -= ViewModelOnPropertyChanged;

        // With no suitable context the cell keeps no view model and skips every update.
        if (bindingContext is null)
        {
            viewModel = null;
            return;
        }

        viewModel = bindingContext;
        viewModel.PropertyChanged += ViewModelOnPropertyChanged;
        
        UpdateTitleToUpper();
        // Visibility must be set before the title margin, which reads TrailingButton.IsVisible.
        UpdateTrailingImageVisibility();
        UpdateTitleMargin();
        UpdateMargin();
    }

    private void ViewModelOnPropertyChanged(object? sender, PropertyChangedEventArgs e)
    {
        switch (e.PropertyName)
        {
            case nameof(viewModel.Title):
                UpdateTitleToUpper();
                break;
            
            case nameof(viewModel.TrailingText) or nameof(viewModel.TrailingImageSource):
                UpdateTrailingImageVisibility();
                UpdateTitleMargin();
                break;
            
            case nameof(viewModel.HasTopSpacing) or nameof(viewModel.HasBottomSpacing):
                UpdateMargin();
                break;
        }
    }

    private void UpdateMargin()
    {
        if (viewModel is null) return;
        
        // Top spacing uses Scale3 and bottom Scale2; a false flag gives zero on that side.
        var marginTop = viewModel.HasTopSpacing ? Dimensions.Grid.Spacer.Scale3 : 0;
        var marginBottom = viewModel.HasBottomSpacing ? Dimensions.Grid.Spacer.Scale2 : 0;
        
        Margin = new Thickness(0, marginTop, 0, marginBottom);
    }

    private void UpdateTrailingImageVisibility()
    {
        if (viewModel is null) return;

        // Blank text such as "  " with no image hides the button.
        TrailingButton.IsVisible = !string.IsNullOrWhiteSpace(viewModel.TrailingText) || viewModel.TrailingImageSource is not null;
    }

    private void UpdateTitleToUpper()
    {
        if (viewModel is null) return;
        
        viewModel.Title = viewModel.Title.ToUpper(CultureInfo.CurrentCulture);
    }

    private void UpdateTitleMargin()
    {
        // The left inset is fixed; the right inset drops to 0 when the trailing button is visible.
        var margin = new Thickness
        {
            Left = Dimensions.Grid.Spacer.Scale2,
            Right = TrailingButton.IsVisible ? 0 : Dimensions.Grid.Spacer.Scale2
        };

        if (TitleLabel.Margin != margin) TitleLabel.Margin = margin;
    }
}
