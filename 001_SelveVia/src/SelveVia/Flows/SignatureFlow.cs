/*
 * Shows a signature pad in landscape and sends the drawn signature to the web service once it is
 * confirmed. It then returns to the previous page and switches back to portrait. StartFlow wires
 * the confirmation event before pushing the page; the handler does the upload and navigation.
 */
using SelveVia.Interfaces;
using SelveVia.Pages;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace SelveVia.Flows {
	public class SignatureFlow {
		public async Task StartFlow() {
			Container.Get<IMetricReporting>().Track("Show SignaturePage");
			var page = new SignaturePadPage();
			page.SignatureConfirmed += HandleSignaturePageResponse;
			NavigationPage.SetHasBackButton(page, false);
			await Container.Get<INavigation>().PushAsync(page);
			Container.Get<IOrientation>().SetLandscape();
		}

		/// <summary>
		/// Throws if the sender isn't a SignaturePadPage; as this is async void, the exception
		/// reaches no awaiting caller.
		/// </summary>
		async void HandleSignaturePageResponse(object sender, EventArgs e) {
			Container.Get<IMetricReporting>().Track("Submit Signature");
			var sigPage = sender as SignaturePadPage;
			if(sigPage == null) {
				throw new NullReferenceException("Signature Page is null in: SignatureFlow: HandleSignaturePageResponse");
			}
			var popup = Container.Get<IPopup>();
			await popup.ShowSpinner(Managers.Strings.Get(key: "T_SubmittingSignature_SignatureFlow"));
			var response = ErrorHandling.GeneralResponse.SuccessfulResponse;
			var bytes = await sigPage.GetSignatureAsByteArray();
			response = await Container.Get<ITruckerWebServices>().SubmitSignature(bytes);

			if(response.Succeeded) {
				// The success metric is tracked only when MarkSignatureAsSent returns true; the
				// page is popped either way.
				bool shouldSubmitRemoteAccept = await Container.Get<IPinLoginManager>().MarkSignatureAsSent();
				if(shouldSubmitRemoteAccept) {
					Container.Get<IMetricReporting>().Track("Signature submit success");
				}
			}
			await popup.HideSpinnersAndToast();
			if(!response.Succeeded) {
				// On failure the page is popped only from the message's continue callback, so the
				// error is seen before leaving.
				await Container.Get<IPopup>().ShowMessage(response.Message, continueCallback: async () => {
					await Container.Get<INavigation>().PopAsync();
				});
			} else {
				await Container.Get<INavigation>().PopAsync();
			}
			Container.Get<IOrientation>().SetPortrait();
		}
	}
}
