/*
 * Minimal page contracts: the login page exposes a title and binding context, and the PIN page
 * exposes only a binding context.
 */
namespace SelveVia.Pages
{
    public interface ILoginPage
    {
        string Title { get; set; }
        object BindingContext { get; set; }
    }

    public interface IPinPage
    {        
        object BindingContext { get; set; }
    }
}
