/*
 * Custom Xamarin.Forms view that holds an image path, a tint colour string, a tint switch and an
 * aspect as bindable properties. It relays their changes through the CustomPropertyChanged event.
 * That way a platform renderer or other listener can redraw the image without subscribing to each
 * property separately.
 */
using System;
using Xamarin.Forms;

namespace SpreaderToolbox.Models.UI
{
  public class CustomImage : View
  {
    /// <summary>
    /// Each bindable property's propertyChanged callback raises CustomPropertyChanged with the
    /// registered name. Because registration uses nameof on the field, that name is
    /// "tintColorStringProperty", not "tintColorString". Defaults: empty string here, false for
    /// tintOn, null for path, AspectFit for aspect.
    /// </summary>
    public static readonly BindableProperty tintColorStringProperty
      = BindableProperty.Create(nameof(tintColorStringProperty), typeof(string), typeof(CustomImage), string.Empty,
                                propertyChanged: (bindAble, oldValue, newValue) => { (bindAble as CustomImage)?.CustomPropertyChanged?.Invoke(bindAble, tintColorStringProperty?.PropertyName); });

    public static readonly BindableProperty tintOnProperty
      = BindableProperty.Create(nameof(tintOnProperty), typeof(bool), typeof(CustomImage), false,
                                propertyChanged: (bindAble, oldValue, newValue) => { (bindAble as CustomImage)?.CustomPropertyChanged?.Invoke(bindAble, tintOnProperty?.PropertyName); });

    public static readonly BindableProperty pathProperty
      = BindableProperty.Create(nameof(pathProperty), typeof(string), typeof(CustomImage), null,
                                propertyChanged: (bindAble, oldValue, newValue) => { (bindAble as CustomImage)?.CustomPropertyChanged?.Invoke(bindAble, pathProperty?.PropertyName); });

    public static readonly BindableProperty aspectProperty
      = BindableProperty.Create(nameof(aspectProperty), typeof(Aspect), typeof(CustomImage), Aspect.AspectFit,
                                propertyChanged: (bindAble, oldValue, newValue) => { (bindAble as CustomImage)?.CustomPropertyChanged?.Invoke(bindAble, aspectProperty?.PropertyName); });
    
    public string tintColorString
    {
      get => (string)GetValue(tintColorStringProperty);
      set => SetValue(tintColorStringProperty, value);
    }

    public bool tintOn
    {
      get => (bool)GetValue(tintOnProperty);
      set => SetValue(tintOnProperty, value);
    }

    public string path
    {
      get => (string)GetValue(pathProperty);
      set => SetValue(pathProperty, value);
    }
    
    public Aspect aspect
    {
      get => (Aspect)GetValue(aspectProperty);
      set => SetValue(aspectProperty, value);
    }


    /// <summary>
    /// Carries the registered BindableProperty name, such as "pathProperty", not the CLR property
    /// name, so listeners must compare against those names.
    /// </summary>
    public event EventHandler<string> CustomPropertyChanged;

    /// <summary>
    /// Also raises CustomPropertyChanged for the tint colour, tint switch and aspect whenever the
    /// base class reports them. path is not in this list and reaches listeners only through its
    /// propertyChanged callback.
    /// </summary>
    protected override void OnPropertyChanged(string propertyName)
    {
      base.OnPropertyChanged(propertyName);

      if (propertyName == tintColorStringProperty?.PropertyName
       || propertyName == tintOnProperty?.PropertyName
       || propertyName == aspectProperty?.PropertyName)
        CustomPropertyChanged?.Invoke(this, propertyName);
    }
  }
}
