namespace Xamarin.Forms
{
    /// <summary>
    /// Lets a view be set up where it is created inside an expression: the action runs on the
    /// object, which is then handed back so calls can be chained.
    /// </summary>
    public static class BindableObjectAssignExtensions
    {
        public static T Assign<T>(this T bindable, System.Action<T> assign) where T : BindableObject
        {
            assign(bindable);
            return bindable;
        }
    }
}
