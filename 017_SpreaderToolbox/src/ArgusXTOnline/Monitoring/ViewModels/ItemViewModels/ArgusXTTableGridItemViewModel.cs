/*
 * Holds one table row of three numbers under a fixed caption, each shown as a string that bindings
 * are notified about through SetProperty. UpdateValues writes two-decimal text and ResetValues
 * puts the dash placeholder back.
 */
using System.Globalization;
using Prism.Mvvm;

namespace SpreaderToolbox.ArgusXTOnline.Monitoring.ViewModels.ItemViewModels;

#nullable enable
public class ArgusXTTableGridItemViewModel: BindableBase
{
  public const string EmptyValue = "-";
  public string Caption { get; }

  public string LastTramLineValue
  {
    get => _lastTramLineValue ?? EmptyValue;
    private set => SetProperty(ref _lastTramLineValue, value);
  }

  public string ReferenceOne
  {
    get => _referenceOne ?? EmptyValue;
    private set => SetProperty(ref _referenceOne, value);
  }
  public string ReferenceTwo
  {
    get => _referenceTwo ?? EmptyValue;
    private set => SetProperty(ref _referenceTwo, value);
  }
  private string? _lastTramLineValue = EmptyValue;
  private string? _referenceOne = EmptyValue;
  private string? _referenceTwo = EmptyValue;
  public ArgusXTTableGridItemViewModel(string caption)
  {
    Caption = caption;
  }

  /// <summary>
  /// A null culture falls back to the current culture at call time. "F2" rounds to two decimals, so
  /// 3.14159 gives "3.14" under the invariant culture and "3,14" under a culture that uses a
  /// decimal comma.
  /// </summary>
  public void UpdateValues(double lastTramLine, double referenceOne, double referenceTwo, CultureInfo? cultureInfo = null)
  {
    cultureInfo = cultureInfo == null ? CultureInfo.CurrentCulture : cultureInfo;
    LastTramLineValue = lastTramLine.ToString("F2", cultureInfo);
    ReferenceOne = referenceOne.ToString("F2", cultureInfo);
    ReferenceTwo = referenceTwo.ToString("F2", cultureInfo);
  }

  public void ResetValues()
  {
    LastTramLineValue = EmptyValue;
    ReferenceOne = EmptyValue;
    ReferenceTwo = EmptyValue;
  }
}
