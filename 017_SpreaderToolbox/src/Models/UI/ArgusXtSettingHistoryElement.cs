/*
 * Setting-history list entry for the Argus XT, built from rows of cell specifications and a tap
 * callback.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Selviria.IoM.UIFramework.ViewModels;
using Selviria.IoM.UIFramework.ViewModels.Table;

namespace SpreaderToolbox.Models.UI;

public class ArgusXtSettingHistoryElement : SettingHistoryElement
{
  #region Constructor

  /// <summary>
  /// Passes both arguments straight to SettingHistoryElement and fixes its third argument to an
  /// empty string, so this type adds no state of its own.
  /// </summary>
  public ArgusXtSettingHistoryElement(IList<Row<CellSpecGridItemViewModel>> cellSpecs,
                                      Func<SettingHistoryElement, Task> onItemTapped) : base(cellSpecs, onItemTapped, string.Empty)
  { }

  #endregion
}
