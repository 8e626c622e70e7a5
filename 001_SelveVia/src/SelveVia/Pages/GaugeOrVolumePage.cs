/*
 * Presents a titled choice between gauge height, entering a volume and, when the view model allows
 * it, no volume measurement, with a back button at the end. Each button's click is forwarded to a
 * matching page event, so whoever subscribes decides what follows. The page holds no state beyond
 * the controls built once in the constructor.
 */
using System;
using System.Threading.Tasks;
using Xamarin.Forms;

using SelveVia.Forms.Views;
using SelveVia.Managers;
using SelveVia.ViewModels;

namespace SelveVia.Pages
{
    public class GaugeOrVolumePage : FlowPageBase
    {
        public GaugeOrVolumePage() : base(true, false, true)
        {
            CreateLayout();
        }

        public event Func<Task> GaugeHeightClicked;

        public event Func<Task> EnterVolumeClicked;

        public event Func<Task> NoVolumeMeasurementClicked;

        /// <summary>
        /// Reinterprets the binding context and yields null when it is not a
        /// GaugeOrVolumeViewModel.
        /// </summary>
        public new GaugeOrVolumeViewModel ViewModel => BindingContext as GaugeOrVolumeViewModel;

        private void CreateLayout()
        {
            Title = Strings.Get("T_Title_GaugeOrVolumePage");

            var prompt = new StyledLabel
            {
                Text = Strings.Get("T_WouldYouLike_GaugeOrVolumePage")
            };
            MainStackLayout.Children.Add(prompt);
            AddGap(15);

            var gaugeBtn = new StyledButton
            {
                AutomationId = "GaugeHeight_Button",
                Text = Strings.Get("T_GaugeHeight_GaugeOrVolumePage"),
            };
            // The lambda hands the subscriber's task back to the button's ClickedAsync handler
            // rather than discarding it.
            gaugeBtn.ClickedAsync += () => GaugeHeightClicked();
            MainStackLayout.Children.Add(gaugeBtn);
            AddGap(10);

            var volumeBtn = new StyledButton
            {
                Text = Strings.Get("T_EnterVolume_GaugeOrVolumePage"),
                AutomationId = "EnterVolume_Button",
            };
            volumeBtn.ClickedAsync += () => EnterVolumeClicked();
            MainStackLayout.Children.Add(volumeBtn);
            AddGap(10);

            var noVolumeMeasurementBtn = new StyledButton
            {
                Text = "No Volume Measurement"
            };
            // Visibility follows ShowNoVolumeMeasurementButton on whatever binding context the
            // page has, so this button can appear and disappear without rebuilding the layout.
            noVolumeMeasurementBtn.SetBinding(IsVisibleProperty, "ShowNoVolumeMeasurementButton");
            noVolumeMeasurementBtn.AutomationId = "NoVolumeMeasurement_Button";
            noVolumeMeasurementBtn.ClickedAsync += () => NoVolumeMeasurementClicked();
            MainStackLayout.Children.Add(noVolumeMeasurementBtn);
            AddGap(15);

            AddBackButton();
        }
    }
}
