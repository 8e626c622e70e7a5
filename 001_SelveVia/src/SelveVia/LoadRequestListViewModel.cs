/*
 * Turns a LoadRequestModel into the four texts, image name and column widths that a four-text list
 * cell shows. SetFrom looks up the well and tank through the registered finder and uses
 * placeholder text when a lookup fails. It also keeps the model as BackingData. Image and the
 * widths are computed on each read.
 */
using System;
using SelveVia.Content;
using SelveVia.Forms.Cells;
using SelveVia.Interfaces;
using SelveVia.Models;
using SelveVia.ViewModels;
using Xamarin.Forms;

namespace SelveVia
{
    // A helper class that holds the view model for the LoadRequestCell.
    public class LoadRequestListViewModel : ViewModel, IFourTextImageViewModel
    {
        public LoadRequestModel BackingData { get; set; }
        public int WellId { get; set; }
        public int TankId { get; set; }
        public string TopLeftText { get; set; }
        public string BottomLeftText { get; set; }
        public string TopRightText { get; set; }
        public string BottomRightText { get; set; }
        public string ImageName { get; set; }

        public ImageSource Image
        {
            get
            {
                // A new image source is loaded on every read and gets ImageName as its automation
                // id.
                var imageSource = Container.Get<ContentManager>().LoadGlobal(ImageName);
                imageSource.AutomationId = ImageName;
                return imageSource;
            }
        }

        public string AutomationId
        {
            get
            {
                return ImageName;
            }
        }

        public GridLength ImageColumnWidth
        {
            get
            {
                return GridLength.Auto;
            }
        }

        public GridLength FirstTextColumnWidth
        {
            get
            {
                // The two text columns split the width left after the auto-sized image column
                // 65/35.
                return new GridLength(.65, GridUnitType.Star);
            }
        }

        public GridLength SecondTextColumnWidth
        {
            get
            {
                return new GridLength(.35, GridUnitType.Star);
            }
        }

        public void SetFrom(LoadRequestModel model)
        {
            var repository = Container.Get<IFinder>();
            var well = repository.GetWellByKey(model.WellId);

            // Left Side
            // Right now it's just a static image.
            ImageName = "icon_unsent.png";
            // If the well lookup returns null, reading Name throws, and GetStringSafe turns that
            // into "Unknown Well".
            TopLeftText = GetStringSafe(() => well.Name, "Unknown Well");
            BottomLeftText = GetStringSafe(() => 
            {
                // A load with no tank is shown as a metered load. Otherwise the tank's ProducerId
                // is shown, or "Unknown Tank" when the lookup returns null or throws.
                if (model.TankId is null)
                    return "Metered Load";

                var tank = repository.GetTankByKey(model.TankId);
                return tank != null ? tank.ProducerId : "Unknown Tank";
            },
            "Unknown Tank");
            

            // Right Side
            var endDate = model.EntryEndDate;
            // Converted to local time, then formatted as a short date in the current culture.
            endDate = endDate.ToLocalTime();
            BottomRightText = endDate.ToString("d");

            // For example, ServerKey 42 with order 7 gives "LR#42" above "Order#7". Without an
            // order it gives only "LR#42".
            if (string.IsNullOrEmpty(model.OrderNumber))
            {
                TopRightText = string.Format("LR#{0}", 
                                             model.ServerKey);
            }
            else
            {
                TopRightText = string.Format("LR#{0}\nOrder#{1}", 
                                             model.ServerKey,
                                             model.OrderNumber);
            }

            // Data
            if (model.WellId != null)
                WellId = (int)model.WellId;
            // When WellId or TankId is null on the model, the matching property keeps the value it
            // already had.
            if (model.TankId != null)
                TankId = (int)model.TankId;

            BackingData = model;
        }

        /// <summary>
        /// Any exception from the delegate is swallowed and replaced by the fallback text. A null
        /// result is returned as null.
        /// </summary>
        string GetStringSafe(Func<string> funcToCall, string errorMessage = "Unknown")
        {
            string value = null;

            try
            {
                value = funcToCall.Invoke();
            }
            catch
            {
                value = errorMessage;
            }

            return value;
        }

        protected override void AddValidationRules()
        {
        }
    }
}
