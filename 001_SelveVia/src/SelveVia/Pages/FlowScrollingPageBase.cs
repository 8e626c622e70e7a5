namespace SelveVia.Pages
{
    // Just making it obvious that we want to create a ScrollingView
    public class FlowScrollingPageBase : FlowPageBase
    {
        /// <summary>
        /// Always scrolls and always places its content in row 1, so scrollView is never null here.
        /// </summary>
        public FlowScrollingPageBase(bool addDefaultPadding = true)
            : base(addDefaultPadding, shouldScroll: true, shouldSetMainContent: true)
        {
        }
    }
}
