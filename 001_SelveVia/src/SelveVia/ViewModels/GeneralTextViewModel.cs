/*
 * Holds a header, a list of message lines, two button captions, a cancel-only flag and two click
 * callbacks, each text property raising change notifications through SetProperty.
 */
using System;
using System.Collections.Generic;
using SelveVia.Managers;

namespace SelveVia.ViewModels
{
    public class GeneralTextViewModel : ViewModel
    {
        private string header = "Header";
        public string Header
        {
            get => header;
            set => SetProperty(ref header, value);
        }

        public List<string> Messages { get; set; } = new List<string>();

        /// <summary>
        /// Captions are looked up from Strings once, when each instance is created.
        /// </summary>
        private string acceptButtonText = Strings.Get("T_Accept");
        public string AcceptButtonText
        {
            get => acceptButtonText;
            set => SetProperty(ref acceptButtonText, value);
        }

        private string cancelButtonText = Strings.Get("T_Cancel");
        public string CancelButtonText
        {
            get => cancelButtonText;
            set => SetProperty(ref cancelButtonText, value);
        }

		private bool useCancelButtonOnly;
		public bool UseCancelButtonOnly
		{
			get => useCancelButtonOnly;
			set => SetProperty(ref useCancelButtonOnly, value);
		}

		/// <summary>
		/// Both callbacks start null, so code invoking them must check first.
		/// </summary>
		public Action AcceptClick = null;

		public Action CancelClick = null;

		protected override void AddValidationRules()
		{
		}
	}
}
