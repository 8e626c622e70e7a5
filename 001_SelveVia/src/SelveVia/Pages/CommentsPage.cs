/*
 * Collects a free-text comment, plus a witness email for witness comments, and styles the subtitle
 * bar by comment type. The layout is built only once a CommentViewModel is the binding context,
 * because building it reads CommentType. Next runs the view model's AfterSuccessfulValidation
 * callback and then raises NextClicked; back pops the page first and then raises BackClicked.
 */
using SelveVia.Forms;
using SelveVia.Forms.Views;
using SelveVia.ViewModels;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace SelveVia.Pages
{
	public class CommentsPage : FlowPageBase
	{
		public class Ids : FlowPageBase.Ids
		{
			public const string CommentEditor = "CommentEditor";
			public const string WitnessEmailEntry = "WitnessEmailEntry";
		}

		public CommentViewModel ViewModel { get { return BindingContext as CommentViewModel; } }
		
		public event Func<Task> NextClicked;
		public event Func<Task> BackClicked;

		public CommentsPage() : base(true, false, true)
		{
			// No layout is built here, because CommentType is unknown until the binding context
			// arrives.
			BindingContextChanged += HandleBindingContextChangedInternal;
		}

		private void HandleBindingContextChangedInternal(object sender, EventArgs e)
		{
			// The cast in ViewModel returns null for a context of any other type, so such a
			// context leaves the page empty.
			if (ViewModel != null)
			{
				CreateLayout();
			}
		}

		protected void CreateLayout()
		{
			SetUpSubtitleBar();

			if (ViewModel.CommentType == CommentType.Witness)
			{
				AddWitnessCommentEmailSection();
			}

			AddGap(10);

			AddEditor();

			AddGap(20);		

			AddBackNextButtons(HandleNextClicked, HandleBackClicked);

		}

		/// <summary>
		/// The view model's callback runs before NextClicked subscribers, and each is skipped
		/// without error when null.
		/// </summary>
		private async Task HandleNextClicked()
		{
			ViewModel?.AfterSuccessfulValidation?.Invoke();
			if (NextClicked != null)
			{
				await NextClicked.Invoke();
			}
		}

		/// <summary>
		/// PopConsideringModalAsync completes before BackClicked is raised, so subscribers run
		/// after the page has been removed.
		/// </summary>
		private async Task HandleBackClicked()
		{
			await PopConsideringModalAsync();
			if (BackClicked != null)
			{
				await BackClicked.Invoke();
			}
		}

		private void AddEditor()
		{
			var commentInstructionText = new StyledLabel();
			commentInstructionText.SetBinding(Label.TextProperty, nameof(CommentViewModel.CommentLabelText));
			MainStackLayout.Children.Add(commentInstructionText);

			var textEditor = new ExtendedEditor();
			textEditor.AutomationId = Ids.CommentEditor;
			// The editor is given the page's current context directly, which is the
			// CommentViewModel that triggered CreateLayout.
			textEditor.BindingContext = this.BindingContext;
			textEditor.SetBinding(Editor.TextProperty, nameof(CommentViewModel.Comment));			
			textEditor.HeightRequest = 90;

			MainStackLayout.Children.Add(textEditor);
		}

		private void AddWitnessCommentEmailSection()
		{
			var emailTextBoxLabel = new StyledLabel
			{
				Text = Managers.Strings.Get("T_EnterWitnessEmail_Comments")
			};
			MainStackLayout.Children.Add(emailTextBoxLabel);

			var entry = new ExtendedEntry
			{
				AutomationId = Ids.WitnessEmailEntry,
				Keyboard = Keyboard.Email,
				Placeholder = Managers.Strings.Get("T_ExampleEmail_Comments")
			};
			// The two-way binding writes typed text back to WitnessEmail, and the entry is
			// disabled whenever IsWitnessEmailEditable is false.
			entry.SetTextAndErrorBinding(nameof(CommentViewModel.WitnessEmail), BindingMode.TwoWay, null);
			entry.SetBinding(IsEnabledProperty, nameof(CommentViewModel.IsWitnessEmailEditable));

			MainStackLayout.Children.Add(entry);
		}

		private void SetUpSubtitleBar()
		{
			// Every case except Other replaces SubtitleText with a localized title, while Other
			// keeps whatever text the view model already had. An unlisted CommentType throws, and
			// because this runs from the BindingContextChanged handler, the exception surfaces
			// when the context is assigned.
			switch (ViewModel.CommentType)
			{
				case CommentType.EmbeddedInTicket:
					ViewModel.SubtitleText = SelveVia.Managers.Strings.Get("T_CommentsTitle_Comments");
					subtitleBar.BackgroundColor = SelveVia.Forms.Styling.SubtitleOuterColorEmmbeddedComment;
					subtitleBar.InnerColor = SelveVia.Forms.Styling.SubtitleInnerColorEmmbeddedComment;
					break;
				case CommentType.Witness:
					ViewModel.SubtitleText = SelveVia.Managers.Strings.Get("T_WitnessSubtitle_Comments");
					subtitleBar.BackgroundColor = SelveVia.Forms.Styling.SubtitleOuterColorWitnessComment;
					subtitleBar.InnerColor = SelveVia.Forms.Styling.SubtitleInnerColorOtherComment;
					break;
				case CommentType.Delivery:
					ViewModel.SubtitleText = SelveVia.Managers.Strings.Get("T_DeliveryCommentTitle_DeliveryCommentSubmission");
					subtitleBar.BackgroundColor = SelveVia.Forms.Styling.SubtitleOuterColorOtherComment;
					subtitleBar.InnerColor = SelveVia.Forms.Styling.SubtitleInnerColorOtherComment;
					break;
				case CommentType.RtmTankDisagreement:
					ViewModel.SubtitleText = Managers.Strings.Get("T_TankDisagreement_Comments");
					subtitleBar.BackgroundColor = SelveVia.Forms.Styling.SubtitleOuterColorOtherComment;
					subtitleBar.InnerColor = SelveVia.Forms.Styling.SubtitleInnerColorOtherComment;
					break;
				case CommentType.Other:
					subtitleBar.BackgroundColor = SelveVia.Forms.Styling.SubtitleOuterColorOtherComment;
					subtitleBar.InnerColor = SelveVia.Forms.Styling.SubtitleInnerColorOtherComment;
					break;
				default:
					throw new NotImplementedException(string.Format("Type not handled: {0}", ViewModel.CommentType));
			}
		}
	}
}
