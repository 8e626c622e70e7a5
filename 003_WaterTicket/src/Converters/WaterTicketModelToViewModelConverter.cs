/*
 * Builds list view models for load requests. Display texts come from the well and tank looked up
 * by id, and the model itself is kept as backing data.
 */
using SelveVia.Converters;
using SelveVia.Forms.Cells;
using SelveVia.Interfaces;
using SelveVia;
using SelveVia.Models;
using System;
using System.Collections.Generic;
using System.Resources;

namespace WaterTicket.Converters
{
    public class WaterTicketModelToViewModelConverter
    {
        public LoadRequestListViewModel ToViewModel(LoadRequestModel model)
        {
            // A missing WellId or TankId is looked up as key 0.
            Well well = Container.Get<IFinder>().GetWellByKey(model.WellId.GetValueOrDefault());
            Tank tank = Container.Get<IFinder>().GetTankByKey(model.TankId.GetValueOrDefault());
            var toReturn = new LoadRequestListViewModel
            {
                ImageName = "icon_unsent.png",
                TopLeftText = GetStringSafe(() => { return well.Name; }, "Unknown Well"),
                BottomLeftText = GetStringSafe(() => { return tank.ProducerId; }, "Unknown Tank"),
                BottomRightText = ""
            };
			if (model.WellId.HasValue)
			{
                toReturn.WellId = model.WellId.Value;
			}
			if (model.TankId.HasValue)
			{
                toReturn.TankId = model.TankId.Value;
			}
            // CreatedDateTime is read as ticks and shown as a short date in the current culture.
            var ticketDate = new DateTime(model.CreatedDateTime);
            toReturn.TopRightText = ticketDate.ToString("d");

            toReturn.BackingData = model;
            return toReturn;
        }


        private string GetStringSafe(Func<string> funcToCall, string errorMessage = "Unknown")
        {
            string toReturn = null;
            try
            {
                toReturn = funcToCall();
            }
            catch
            {
                toReturn = errorMessage;
            }
            return toReturn;
        }

        private int RoundToInt(float value)
        {
            // Adds one half and truncates toward zero: 2.5 gives 3 and 2.4 gives 2.
            return (int)(value + .5f);
        }

        private int RoundToInt(double value)
        {
            return (int)(value + .5);
        }
    }
}
