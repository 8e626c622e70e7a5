/*
 * Builds a vertical pair of a caption and a multi-line editor for entering a comment. Each child
 * is bound back to this view, so setting Text from outside fills the editor, and typing in the
 * editor writes back to Text.
 */
using SelveVia.Forms.Views;

using Xamarin.Forms;

namespace SelveVia.Views
{
    public class CommentView : StackLayout
    {
        /// <summary>
        /// Defaults to TwoWay, so a binding on Text returns edits to its source without stating a
        /// mode.
        /// </summary>
        public static readonly BindableProperty TextProperty = BindableProperty.Create("Text", typeof(string), typeof(CommentView), default, BindingMode.TwoWay);
        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        public static readonly BindableProperty LabelTextProperty = BindableProperty.Create("LabelText", typeof(string), typeof(CommentView), default, BindingMode.OneWay);
        public string LabelText
        {
            get { return (string)GetValue(LabelTextProperty); }
            set { SetValue(LabelTextProperty, value); }
        }

        public CommentView(string editorAutomationId = null)
        {
            StyledLabel commentsLabel = new StyledLabel();
            // Binding to this view instead of an inherited context makes the LabelText path
            // resolve against this control's own property.
            commentsLabel.BindingContext = this;
            commentsLabel.SetBinding(Label.TextProperty, nameof(LabelText), BindingMode.OneWay);
            Children.Add(commentsLabel);

            ExtendedEditor commentsEditor = new ExtendedEditor();
            commentsEditor.BindingContext = this;
            commentsEditor.SetBinding(Editor.TextProperty, nameof(Text), BindingMode.TwoWay);
            commentsEditor.HeightRequest = 90;
            
            // With null, the editor's AutomationId stays unset.
            if (editorAutomationId != null)
            {
                commentsEditor.AutomationId = editorAutomationId;
            }
            
            Children.Add(commentsEditor);
        }
    }
}
