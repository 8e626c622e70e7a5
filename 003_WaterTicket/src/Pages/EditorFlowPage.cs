/*
 * Builds a scrolling flow page that stacks a message label, a comment editor, an optional witness
 * email label and entry, and back/next buttons. The label binds to the page's own Message
 * property. The editor and email controls bind by property name to the page's inherited
 * BindingContext, expected to be a CommentViewModel. Pressing next hands control to whatever
 * handlers subscribe to NextClicked.
 */
using SelveVia.Pages;
using SelveVia.ViewModels;
using System;
using System.ComponentModel;
using System.Dynamic;
using System.Threading.Tasks;
using SelveVia.Forms.Views;
using Xamarin.Forms;

namespace WaterTicket.Pages
{
    public class EditorFlowPage : FlowScrollingPageBase
    {
        public new class Ids : FlowPageBase.Ids
        {
            /// <summary>
            /// This gives us a name that can be used when running automated UI tests
            /// </summary>
			public const string CommentsEditor = "Comment_TextBox";
            /// <summary>
            /// This gives us a name that can be used when running automated UI tests
            /// </summary>
            public const string WitnessEmailEntry = "WitnessEmail";
        }

		/// <summary>
		/// Two-way bindable property whose default text is "Replace Message", the same text the
		/// constructor assigns.
		/// </summary>
		public static readonly BindableProperty MessageProperty =
            BindableProperty.Create<EditorFlowPage, string>(p => p.Message, "Replace Message", BindingMode.TwoWay);

		public string Message
        {
            get => (string)this.GetValue(MessageProperty);
            set => this.SetValue(MessageProperty, value);
        }

        /// <summary>
        /// Yields null whenever the binding context is not a CommentViewModel; the page itself only
        /// uses it inside nameof, which never evaluates it.
        /// </summary>
        public CommentViewModel ViewModel { get { return this.BindingContext as CommentViewModel; } }

        public event Func<Task> NextClicked;


        public EditorFlowPage(bool isWitnessPage = false) : base(true)
        {
            Message = "Replace Message";

            // Call order decides the vertical order of children in MainStackLayout.
            AddLabel();
            AddEditor();
            AddGap(10);

            // Extra email box for witness only
            if (isWitnessPage)
            {
                // Add email box
                AddWitnessEmailSection();
                AddGap(10);
            };

            AddBackNextButtons(this.HandleNextClicked);
        }

		/// <summary>
		/// Returns the task from the NextClicked delegate; with several subscribers, only the last
		/// one's task is returned.
		/// </summary>
		private Task HandleNextClicked()
        {
			return this.NextClicked();
		}

        private void AddLabel()
        {
            var messageLabel = new StyledLabel
            {
                BindingContext = this
            };
            // The label's context is the page, so Message is read here rather than from the view
            // model.
            messageLabel.SetBinding(Label.TextProperty, nameof(Message));

            MainStackLayout.Children.Add(messageLabel);
        }

        private void AddEditor()
        {
            var comment = new ExtendedEditor
            {
                HeightRequest = 70,
                AutomationId = Ids.CommentsEditor
            };

			// nameof only supplies the path "Comment"; the editor sets no context of its own, so
			// it resolves against the page's BindingContext.
			comment.SetBinding(Editor.TextProperty, nameof(ViewModel.Comment), BindingMode.TwoWay);

            MainStackLayout.Children.Add(comment);
        }

        private void AddWitnessEmailSection()
        {
            var witnessEmailLabel = new StyledLabel();
            witnessEmailLabel.SetBinding(Label.TextProperty, nameof(ViewModel.WitnessEmailLabel));
            MainStackLayout.Children.Add(witnessEmailLabel);
            AddGap(10);

            var email = new ExtendedEntry()
            {
                Keyboard = Keyboard.Email,
                AutomationId = Ids.WitnessEmailEntry
            };

            email.SetBinding(Entry.TextProperty, nameof(ViewModel.WitnessEmail));

            MainStackLayout.Children.Add(email);
        }
    }
}
