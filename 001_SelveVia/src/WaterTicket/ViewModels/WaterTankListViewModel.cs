/*
 * Extends the shared tank list view model so each row can tell water tanks from oil tanks. The
 * added properties all read BackingData.IsWater to pick a flag, an automation id and an embedded
 * icon. The constructors only pass their arguments on to the base class.
 */
using SelveVia;
using SelveVia.Content;

namespace WaterTicket.ViewModels
{
    public class WaterTankListViewModel : SelveVia.ViewModels.TankListViewModel
    {
        public bool IsWaterTank
        {
            get
            {
                return BackingData.IsWater;
            }
        }

        public string AutomationId
        {
            get
            {
                // Puts W or O before the tank id. For example, a water tank with id 7 gives "W7",
                // so a water tank and an oil tank with the same id get different ids.
                return (BackingData.IsWater ? "W" : "O") + BackingData.TankId;
            }
        }

        public Xamarin.Forms.ImageSource Image
        {
            get
            {
                // Each read loads the icon again through the container's ContentManager, because
                // this class keeps no cached copy.
                if (IsWaterTank)
                {
                    return Container.Get<ContentManager>().Load("SelveVia.Resources.embedded.WaterDrop.png", typeof(ContentManager));
                }
                else
                {
                    return Container.Get<ContentManager>().Load("SelveVia.Resources.embedded.OilBarrel.png", typeof(ContentManager));
                }
            }
        }

        public WaterTankListViewModel() : base()
        {
        }

        public WaterTankListViewModel(string nameOfWell, string tankDescription) : base(nameOfWell, tankDescription)
        {
        }
    }
}
