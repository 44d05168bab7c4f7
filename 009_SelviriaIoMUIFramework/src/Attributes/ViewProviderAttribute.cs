using System;

namespace Selviria.IoM.UIFramework.Attributes
{
    /// <summary>
    /// Names the view model type (or a type it derives from or implements) that the marked view
    /// shows when the overlay service opens it.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class ViewProviderAttribute : Attribute
    {
        public Type ViewModelType { get; }

        public ViewProviderAttribute(Type viewModelType)
        {
            ViewModelType = viewModelType ?? throw new ArgumentNullException(nameof(viewModelType));
        }
    }
}
