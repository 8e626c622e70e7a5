/*
 * Bundles three callbacks for one action-sheet entry: one supplies the label, one decides whether
 * the entry is shown, and one runs the asynchronous action when chosen.
 */
using System;
using SelveVia.Managers;
using SelveVia.ViewModels;
using SelveVia.Pages;
using WaterTicket.Pages;
using SelveVia.Flows;
using WaterTicket.Flows;
using System.Threading.Tasks;
using WaterTicket.ViewModels;
using Xamarin.Forms;
using SelveVia.Models;
using SelveVia.Printing;
using SelveVia.Interfaces;
using SelveVia.DataAccess;
using SelveVia.Popups;
using WaterTicket.Printing;

namespace WaterTicket.Flows
{
    public class DisplayActionSheetItem
    {
        public Func<string> GetDisplayName;
        public Func<bool> DetermineEligiblityForDisplay;
        public Func<Task> ActionToPerform;
    }
}
