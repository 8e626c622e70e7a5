namespace SelveVia.Dto
{
    /// <summary>
    /// What the server asks the app to do at start-up (ServerRequestedStartupAction.RemoteCommandCodeId).
    /// The home page works as usual on 1 and hides the buttons that create data on 2.
    /// </summary>
    public enum StartupActionCode
    {
        /// <summary>
        /// Carry on as usual, showing the server's message if there is one.
        /// </summary>
        SpinnerAndAnnatation = 1,

        /// <summary>
        /// This app version may not submit data until it is updated.
        /// </summary>
        AppVersionRequiresAction = 2,
    }
}
