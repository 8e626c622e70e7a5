/*
 * Registers the Android versions of the device, connection, threading, keyboard, orientation,
 * audio, printing, screenshot, barcode and popup services in the static Container.
 * CreateCriticalContainers registers only the popup service. SetSharedContainers runs the base
 * class registrations first and then the Android ones.
 */
#region Using Directives

using SelveVia.Builder.Shared;
using SelveVia.Flows;
using SelveVia.Forms.ContainerModels.Droid;
using SelveVia.Forms.Droid;
using SelveVia.Forms.Droid.IO;
using SelveVia.Forms.Droid.Managers;
using SelveVia.Forms.Popup.Droid;
using SelveVia.Interfaces;
using SelveVia.IO.Droid;
using SelveVia.Printing;
using SelveVia.Threading.Droid;
#endregion Using Directives

namespace SelveVia.Forms.Builder.Droid
{
    /// <summary>
    /// Defines the <see cref="AndroidContainerBuilder" />
    /// </summary>
    public abstract class AndroidContainerBuilder : ContainerBuilderBase
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="AndroidContainerBuilder"/> class.
        /// </summary>
        /// <param name="useOwnEncrypter">The <see cref="bool"/></param>
        /// <param name="useOwnPathManager">The <see cref="bool"/></param>
        protected AndroidContainerBuilder(bool useOwnEncrypter, bool useOwnPathManager) : base (useOwnEncrypter, useOwnPathManager)
        { }// end:constructor

        /// <summary>
        /// The CreateCriticalContainers
        /// </summary>
        public override void CreateCriticalContainers()
        {
            // Only the popup service is registered here. AndroidPopup adds nothing to
            // PopupManagerBase beyond a parameterless constructor.
            Container.Set<IPopup>(new AndroidPopup());
        }// end:method

        /// <summary>
        /// The SetSharedContainers
        /// </summary>
        protected override void SetSharedContainers()
        {
            // The base registrations run first, and the Android registrations below follow them.
            base.SetSharedContainers();

            SetAndroidSharedContainers();
        }// end:method

        /// <summary>
        /// The SetAndroidSharedContainers
        /// </summary>
        private void SetAndroidSharedContainers()
        {
            // This static flag is set back to false each time the shared containers are built.
            PinLoginFlowBase.HasAlreadyCalledHomePageOnAppearing = false;

            Container.Set<IConnection>(new AndroidConnectionManager());
            // Creating AndroidDevice only parses Build.VERSION.Release. Most of its members read
            // AndroidApplicationStatus.ApplicationContext, which stays null until ChangeActivity
            // receives a non-null activity.
            Container.Set<IDevice>(new AndroidDevice());
            Container.Set<IThreadManager>(new AndroidThreadManager());
            Container.Set<IKeyboard>(new AndroidKeyboardHelper());
            Container.Set<IOrientation>(new OrientationManager());
            Container.Set<IAudioPlayer>(new AndroidAudioPlayer());
            Container.Set<IPrinter>(new PrinterAndroid());
            Container.Set<IScreenShotService>(new ScreenshotServiceAndroid());
            Container.Set<IBarcodeScanner>(new AndroidBarcodeScanner());
        }// end:method
    }// end:class

}// end:namespace
