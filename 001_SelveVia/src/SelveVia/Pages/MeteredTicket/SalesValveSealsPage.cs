/*
 * Shows a seal editor for sales valves inside the base grid page and raises NextClicked only after
 * the base page's Next validation succeeds.
 */
using System;
using System.Threading.Tasks;
using SelveVia.Dto;
using SelveVia.Managers;
using SelveVia.Models;
using SelveVia.ViewModels;
using SelveVia.Views;
using Xamarin.Forms;

namespace SelveVia.Pages.MeteredTicket
{
    public class SalesValveSealsPage : FlowGridPageBase
    {
        public SalesValveSealsPage(UserRole userRole) : base(true, true)
        {
            this.userRole = userRole;
        }

        private readonly UserRole userRole;

        public event Func<Task> NextClicked;

        protected override void CreateLayout(bool shouldScroll)
        {
            base.CreateLayout(shouldScroll);

            ValveSealsEditView salesValveSealsView = 
                new ValveSealsEditView(
                    userRole: userRole,
                    valveType: ValveTypes.Sales);

            MainStackLayout.Children.Add(salesValveSealsView);

            // NextClicked is invoked without a null check, so a successful Next with no subscriber
            // throws NullReferenceException. With several subscribers, only the last handler's
            // Task is returned.
            AddBackNextButtons(
                afterSuccessfulNextValidation: () => NextClicked());
        }
    }
}
