/*
 * Plain data holder for one menu entry: id, title, icon and the async action run when it is
 * tapped.
 */
using System;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace SpreaderToolbox.Models.UI;

public class CustomMenuItem {
  
  #region Instance Properties

  public int Id { get; set; }

  public string Title { get; set; }

  public ImageSource Icon { get; set; }

  public Func<Task> ItemTappedAction { get; set; }

  #endregion
}
