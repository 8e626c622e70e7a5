/*
 * Concrete multi-PIN login page with an empty body, so it keeps every MultiPinUserLoginPageBase
 * behaviour unchanged.
 */
using SelveVia.Managers;
using SelveVia.Pages;
using WaterTicket.ViewModels;
using SelveVia.Interfaces;
using Container = SelveVia.Container;

namespace WaterTicket.Pages
{
    public class MultiPinUserLoginPage : MultiPinUserLoginPageBase
    {
        public MultiPinUserLoginPage()
        {
        }
    }
}
