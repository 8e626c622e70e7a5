/*
 * Fills a host layout with detail rows: labeled fields take functions that supply the label and
 * value text, with overloads for strings, bools, ints and floating or decimal values that accept
 * an optional number of decimals, alongside sections, comments, buttons and multiline blocks.
 * SetHostLayout supplies the Layout<View> that the other members add to.
 */
using Xamarin.Forms;
using System;

namespace SelveVia.Interfaces
{
    public interface IDetailBuilder
    {
        void SetHostLayout(Layout<View> hostLayout);

        void AddLabeledFieldSafe(Func<string> labelTextFunc, Func<string> fieldTextFunc);
        /// <summary>
        /// Same as the plain string overload, but takes a prefix for the automation ids of the
        /// added views.
        /// </summary>
        void AddLabeledFieldSafe(Func<string> labelTextFunc, Func<string> fieldTextFunc, string automationIdPrefix);
        void AddLabeledFieldSafe(Func<string> labelTextFunc, Func<bool> fieldTextFunc);
        void AddLabeledFieldSafe(Func<string> labelTextFunc, Func<int> fieldTextFunc);
        void AddLabeledFieldSafe( Func<string> labelTextFunc, Func<float> fieldTextFunc, int? numberOfDecimals = null );
        void AddLabeledFieldSafe( Func<string> labelTextFunc, Func<double> fieldTextFunc, int? numberOfDecimals = null );
        void AddLabeledFieldSafe( Func<string> labelTextFunc, Func<decimal> fieldTextFunc, int? numberOfDecimals = null );
        void AddLabeledFieldSafe(Func<string> labelTextFunc, Func<decimal?> fieldTextFunc, int? numberOfDecimals = null);
        /// <summary>
        /// String variant meant for values that may be null or empty, unlike the plain string
        /// overload.
        /// </summary>
        void AddLabeledFieldSafeIfNotNullOrEmpty(Func<string> labelTextFunc, Func<string> fieldTextFunc);
        void AddSection(string section);
        void AddComment(string comment);
        void AddCommentWithHeader(string headerText, string comment);
        void AddButton(string buttonText, Action handleClick);
        void AddMultilineWithHeader(string headerText, string bodyText);
        /// <summary>
        /// Multiline block that also takes a prefix for automation ids.
        /// </summary>
        void AddMultilineWithHeader(string headerText, string bodyText, string automationIdPrefix);
    }
}
