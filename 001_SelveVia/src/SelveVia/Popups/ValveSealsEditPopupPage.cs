/*
 * Shows the valve seals edit view inside a flow scrolling page, configured by user role, optional
 * valve type and the IxleRia flag. Its next button raises NextClicked for the host.
 */
using System;
using System.Threading.Tasks;
using SelveVia.Dto;
using SelveVia.Models;
using SelveVia.Pages;
using SelveVia.Views;
using SelveVia.ViewModels;
using Xamarin.Forms;

namespace SelveVia.Popups
{
    public class ValveSealsEditPopupPage : FlowScrollingPageBase
    {
        public event Func<Task> NextClicked;

        public ValveSealsEditPopupPage(
            UserRole   userRole   = UserRole.NotSpecified,
            ValveTypes? valveType = null,
            bool isIxleRia = false) :
            base(true)
        {
            MainStackLayout.Children.Add(new ValveSealsEditView(userRole, valveType, isIxleRia));

            AddBackNextButtons(() => NextClicked());
        }
    }
}
