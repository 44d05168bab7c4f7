namespace Selviria.IoM.UIFramework.Extensions
{
    public static class BindingContextExtensions
    {
        /// <summary>
        /// Gives the binding context as the view model type a view works with, or null when the
        /// context is unset or of another type, so views can skip their updates.
        /// </summary>
        public static T EnsureBindingContextOfType<T>(this object bindingContext) where T : class
            => bindingContext as T;
    }
}
