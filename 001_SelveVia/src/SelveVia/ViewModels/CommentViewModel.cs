/*
 * Edits one comment and, for witness comments, an optional witness email. One rule checks the
 * comment for presence when IsRequired and for length against MaxCommentLength; another checks the
 * email's format and a 50-character limit. The label comes from a caller-set override or falls
 * back by CommentType.
 */
using System;
using SelveVia.Managers;

namespace SelveVia.ViewModels
{
    public class CommentViewModel : ViewModel
    {
        private const int MaxWitnessEmailLength = 50;
        public string Comment
        {
            get { return Get<string>(); }
            set { Set(value); }
        }

        // "null" heretically uses the default value as defined by the UI.
        private string customCommentLabelText;

        /// <summary>
        /// A non-blank custom label wins; otherwise witness comments get a fixed label and others
        /// return null. The setter raises the change itself because the custom text lives outside
        /// the property store.
        /// </summary>
        [DependsOn(nameof(CommentType))]
        public string CommentLabelText
        {
            get
            {
                if (!customCommentLabelText.IsNullOrWhiteSpace())
                {
                    return customCommentLabelText;
                }
                switch (CommentType)
                {
                    case CommentType.Witness:
                        return Strings.Get("T_WitnessPageLabel_Comments");
                    case CommentType.EmbeddedInTicket:
                    case CommentType.Other:
                    default:
                        return null;
                }
            }
            set
            {
                customCommentLabelText = value;
                NotifyPropertyChanged(nameof(CommentLabelText));
            }
        }
        public CommentType CommentType { get; set; }
        public CommentParentType ParentType { get; set; }
        public bool IsAcceptedTank { get; set; }
        public string MissingCommentMessage { get; set; } = Strings.Get("T_CommentRequired_Comments");
        /// <summary>
        /// The comment rule reads this on each check, so changing it affects later checks.
        /// </summary>
        public int MaxCommentLength { get; set; } = 300;
        public string WitnessEmailLabel { get; set; }
        public bool WasWitnessEmailSuppliedByGauger {
            get => Get<bool>();
            set => Set(value);
        }
        public bool IsWitnessEmailEditable
        {
            get => Get<bool>();
            set => Set(value);
        }
        public string WitnessEmail
        {
            get => Get<string>();
            set => Set(value);
        }
        public bool IsRequired { get; set; }

        public CommentViewModel()
        {
            IsWitnessEmailEditable = true;
            AddValidationRules();
        }

        protected override void AddValidationRules()
        {
            // Whitespace-only text counts as entered. With the default limit, 301 characters fails
            // and 300 passes.
            AddRule(nameof(Comment), () =>
            {
                if (IsRequired && string.IsNullOrEmpty(Comment))
                {
                    return Strings.Get("T_CommentRequired_Comments");
                }
                else if (!string.IsNullOrEmpty(Comment) && Comment.Length > MaxCommentLength)
                {
                    return Strings.Format("T_CommentsTooLong_Comments", MaxCommentLength);
                }
                else
                {
                    return null;
                }
            });
            // Only non-empty witness emails are checked, format before length, so a malformed long
            // address reports the format message; a well-formed 51-character address fails on
            // length.
            AddRule(nameof(WitnessEmail), () =>
            {
                if (CommentType == CommentType.Witness && !string.IsNullOrEmpty(WitnessEmail))
                {
                    if (!WitnessEmail.IsValidEmail())
                    {
                        return Strings.Get("T_InvalidWitnessEmail_Comments");
                    }
                    else if(WitnessEmail.Length > MaxWitnessEmailLength)
                    {
                        return Strings.Format("T_WitnessEmailTooLong_Comments", MaxWitnessEmailLength);
                    }
                }
                return null;
            });
        }
    }
}
