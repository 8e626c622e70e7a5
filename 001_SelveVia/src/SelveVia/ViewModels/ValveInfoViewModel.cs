using Newtonsoft.Json;
using SelveVia.Dto;

namespace SelveVia.ViewModels
{
    public class ValveInfoViewModel : ViewModel
    {
        private bool isHighlighted;
        private string labelText;
        private string valveValue;

        /// <summary>
        /// Gets or sets the type.
        /// </summary>
        /// <value>
        /// The type.
        /// </value>
        public ValveTypes ValveType { get; set; }


        /// <summary>
        /// Gets or sets a value indicating whether this instance is highlighted.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is highlighted; otherwise, <c>false</c>.
        /// </value>
        public bool IsHighlighted
        {
            get
            {
                return isHighlighted;
            }
            set
            {
                this.SetProperty(ref isHighlighted, value, nameof(IsHighlighted));
            }
        }

        /// <summary>
        /// Gets or sets the label text.
        /// </summary>
        /// <value>
        /// The label text.
        /// </value>
        public string LabelText
        {
            get
            {
                return labelText;
            }
            set
            {
                // Stored with two spaces of padding on each side, so the getter returns e.g. "  A
                // " for "A", and a null value becomes four spaces.
                this.SetProperty(ref labelText, "  " + value + "  ", nameof(LabelText));
            }
        }

        /// <summary>
        /// Gets or sets the valve value.
        /// </summary>
        /// <value>
        /// The valve value.
        /// </value>
        public string ValveValue
        {
            get
            {
                return valveValue;
            }
            set
            {
                this.SetProperty(ref valveValue, value, nameof(ValveValue));
            }
        }

        protected override void AddValidationRules()
        {
        }
    }
}
