#region Using Directives

using SelveVia.Popups;
using SelveVia.Threading.Droid;

#endregion Using Directives

namespace SelveVia.Forms.Popup.Droid
{
    /// <summary>
    /// Defines the <see cref="AndroidPopup" />
    /// </summary>
    public class AndroidPopup : PopupManagerBase
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="AndroidPopup"/> class.
        /// </summary>
        public AndroidPopup() : base()
        {
        }// end:constructor
    }// end:class

}// end:namespace
