/*
 * Client side of the water-ticket trucking app's web service: it turns app requests into JSON or
 * byte posts and GETs through WebServicesBase, and turns the replies into typed response objects.
 * Login, registration, ticket and image submission, users and load requests are each a single call
 * that copies status fields and, on success, reads the body. The data sync is the most involved
 * path. GetAllDataAsync has PrepareIndividualSyncs build a list of IndividualSyncInformation
 * steps. PerformAllIndividualSyncs then runs those steps one after another into one shared
 * AllDataDTO, and the last failing step decides the overall status. Requests identify the caller
 * by a device key, the logged-in user's headers or an explicit user key, depending on the helper
 * used.
 */
using Newtonsoft.Json;
using SelveVia;
using SelveVia.DataAccess;
using SelveVia.Dto;
using SelveVia.ErrorHandling;
using SelveVia.Interfaces;
using SelveVia.Managers;
using SelveVia.MetricReporting;
using SelveVia.Models;
using SelveVia.Remote;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using WaterTicket.ErrorHandling;
using WaterTicket.Interfaces;
using SelveVia.DTOs;
using SelveVia.Enums;

namespace WaterTicket.Shared
{
	/// <summary>
	/// Serves as both the water-ticket and the trucker web-service implementation on top of
	/// WebServicesBase; JSON bodies are posted with the content type "application/json;
	/// charset=utf-8".
	/// </summary>
	public class WebServicesWater : WebServicesBase, IWaterTicketWebServices, ITruckerWebServices
	{
		private const int debugSecondsToDelaySync = 40;
		#region ITruckerWebServices

		/// <summary>
		/// The result of Post is discarded, so the caller never learns whether the version report
		/// reached the server.
		/// </summary>
		public void PostVersion(AppUpdateStatus appUpdateStatus)
		{
			//No response for this call
			WebServicesBase.Post(true, "version", appUpdateStatus, "application/json; charset=utf-8");
		}

		#region Authentication

		/// <summary>
		/// Handles three outcomes. On success the body becomes the LoginResponse. On a connectivity
		/// failure only the raw message is kept. On any other failure the body is read as a
		/// DetailedInformationDTO to get a readable message.
		/// </summary>
		public async Task<LoginResponse> LogInAsync(LoginDTO loginDto)
		{
			var toReturn = new LoginResponse();

			var toLog = await PostAsync(false, "GaugerLogin", loginDto, "application/json; charset=utf-8");
			if (toLog.Succeeded)
			{
				// Deserializing replaces the whole object, so Succeeded has to be set afterwards
				// rather than on the initial instance.
				toReturn = JsonConvert.DeserializeObject<LoginResponse>(toLog.Message);
				toReturn.Succeeded = true;
			}
			else if (toLog.IsConnectivityFailure)
			{
				toReturn.Succeeded = false;
				toReturn.IsConnectivityFailure = true;
				toReturn.Message = toLog.Message;
			}
			else
			{
				// A failed login carries no key or company name, so stale values cannot be
				// mistaken for valid credentials.
				toReturn.ApiKey = null;
				toReturn.CompanyName = null;
				toReturn.Succeeded = false;

				// If the body is not that JSON shape, or is empty so deserialization yields null
				// and the property access throws, the bare catch falls back to the raw response
				// text.
				try
				{
					var detailedMessage = JsonConvert.DeserializeObject<DetailedInformationDTO>(toLog.Message);
					toReturn.Message = detailedMessage.DetailedInformation;
				}
				catch
				{
					toReturn.Message = toLog.Message;
				}
			}

			return toReturn;
		}

		#endregion

		#region Startup Checks

		/// <summary>
		/// On success PopulateObject overlays the returned JSON onto a default instance, so any
		/// property the server omits keeps its default value.
		/// </summary>
		public ServerRequestedStartupAction GetServerRequestedStartupAction(AppUpdateStatus appUpdateStatus)
		{
			var toReturn = new ServerRequestedStartupAction();

			var response = WebServicesBase.Post(false, "startup-action", appUpdateStatus, "application/json; charset=utf-8");
			if (response.Succeeded)
			{
				JsonConvert.PopulateObject(response.Message, toReturn);
			}

			//In all other cases, all false default on object will exist to allow for login
			return toReturn;
		}

		#endregion

		/// <summary>
		/// The request is sent with the device key, not a user key. When given a list, Json.NET
		/// adds the JSON array's items to it, so callers wanting only the server's users should
		/// pass an empty list.
		/// </summary>
		public GeneralNetworkResponse GetUsers(List<TruckingUserDTO> listToFill)
		{
			GeneralNetworkResponse response = GetWebResponseForDevice("Users");

			if (response.Succeeded)
			{
				//Overrides all if present, otherwise, keeps defaults
				JsonConvert.PopulateObject(response.Message, listToFill);
			}

			return response;
		}

		/// <summary>
		/// Same device-key request as the overload above, but it fills a fresh list and exposes it
		/// as Data. On failure Data keeps the wrapper's default value.
		/// </summary>
		public GeneralNetworkResponse<List<TruckingUserDTO>> GetUsers()
		{
			List<TruckingUserDTO> users = new List<TruckingUserDTO>();
			GeneralNetworkResponse<List<TruckingUserDTO>> response = new GeneralNetworkResponse<List<TruckingUserDTO>>(GetWebResponseForDevice("Users"));

			if (response.Succeeded)
			{
				JsonConvert.PopulateObject(response.Message, users);
				response.Data = users;
			}

			return response;
		}

		/// <summary>
		/// Cancellation is checked before preparing, after preparing and after all syncs. This lets
		/// a cancelled token surface as OperationCanceledException even though
		/// PerformAllIndividualSyncs swallows it.
		/// </summary>
		public async Task<GeneralNetworkResponse<AllDataDTO>>
			GetAllDataAsync(CancellationToken ct, DateTime? effectiveLastFullSync, string lastSyncFilters, DateTime? lastDocumentUpdateSyncDateTime, string apiKey, IPopup popup = null)
		{
			ct.ThrowIfCancellationRequested();
			var individualSyncStart = DateTime.Now;

			List<IndividualSyncInformation> syncTasks = new List<IndividualSyncInformation>();
			try
			{
				// If preparation throws, the error is reported and syncTasks stays empty. The loop
				// then runs nothing, and the result takes its status from SuccessfulWithoutAttempt
				// with an empty AllDataDTO.
				syncTasks = PrepareIndividualSyncs(effectiveLastFullSync, lastSyncFilters, lastDocumentUpdateSyncDateTime, apiKey);
			}
			catch (Exception e)
			{
				var parameters = new Dictionary<string, string>()
				{
					{"GetAllDataAsync", "Adding IndividualSyncInformation." }
				};
				Container.Get<IMetricReporting>().Report(e, parameters);
			}
			finally
			{
				// Placed in finally so a cancelled sync stops here before any request is sent,
				// whether or not preparation threw.
				ct.ThrowIfCancellationRequested();
			}

			GeneralNetworkResponse<AllDataDTO> response = await PerformAllIndividualSyncs(syncTasks, ct);

			ct.ThrowIfCancellationRequested();
			var now = DateTime.Now;
			return response;
		}

		/// <summary>
		/// Builds the two sync steps in a fixed order: the POST to sync/all_7_0, then the GET of
		/// company-contact-details, both authenticated with the caller's apiKey. Because steps run
		/// in list order, TruckInfo is assigned after the full-sync values have been copied in.
		/// </summary>
		private List<IndividualSyncInformation> PrepareIndividualSyncs(DateTime? effectiveLastFullSync,
			string lastSyncFilters, DateTime? lastDocumentUpdateSyncDateTime, string apiKey)
		{
			#region "Pull"
			var unencryptedUserKey = apiKey;

			var allSyncSetup = new List<IndividualSyncInformation>();

			// The body arrives as a CompressedJsonWrapper. GetDecompressed yields the JSON for
			// SyncAllDto, and its values are copied into the shared AllDataDTO only when
			// deserialization produced an object.
			IndividualSyncInformation<CompressedJsonWrapper> allSync = new IndividualSyncInformation<CompressedJsonWrapper>
			{
				Name = "sync/all_7_0",
				UserApiKey = unencryptedUserKey,
				AssignmentAction = (newItem, allDataDto) => 
				{
					SelveVia.Dto.SyncAllDto finalResult = JsonConvert.DeserializeObject<SelveVia.Dto.SyncAllDto>(newItem.GetDecompressed());
					if (finalResult != null)
						allDataDto.AssignValuesFrom(finalResult);
				},
				WebRequestType = WebRequestType.POST,
				PostDto = new SyncRequestDtoWater
				{
					LastAssetSyncUtc = effectiveLastFullSync?.ToIso8601(),
					LastSyncFilters = lastSyncFilters,
				},
				AfterSync = response =>
				{
					// Runs after both successful and failed syncs. SingleOrDefault throws if two
					// stored PIN users share this key; that exception lands in
					// PerformAllIndividualSyncs' catch and marks the whole sync failed.
					var allUsersFromSyncResponse = Container.Get<LocalDataTrucker>().AllPinLoginUsers;
					var currentUserResponse = allUsersFromSyncResponse?.SingleOrDefault(u => u.UserKey == unencryptedUserKey);
					if (currentUserResponse != null)
					{
						// Only a failed response carrying InvalidUserRequest deactivates the user.
						// Every other outcome, including a connectivity failure, marks the user
						// active.
						if (!response.Succeeded && response.ServerExceptionResponse?.ResponseCode == ServiceExceptionResponseCode.InvalidUserRequest)
						{
							currentUserResponse.IsActive = false;
						}
						else
						{
							currentUserResponse.IsActive = true;
						}
					}
				},
			};
			allSyncSetup.Add(allSync);

			//Populates both the company information and TruckInfoDTO
			var truckInfo = new IndividualSyncInformation<TruckInfoDTO>
			{
				Name = "company-contact-details",
				UserApiKey = unencryptedUserKey,
				AssignmentAction = (truckInfoDto, allDataDto) =>
				{
					allDataDto.TruckInfo = truckInfoDto;
				},
				WebRequestType = WebRequestType.GET
			};
			allSyncSetup.Add(truckInfo);

			return allSyncSetup;

			#endregion
		}

		/// <summary>
		/// Runs the steps sequentially, each writing into the same AllDataDTO. The overall status
		/// is copied from the last failing step. For example, if sync/all_7_0 fails with a server
		/// error and company-contact-details succeeds, the result carries the first step's status
		/// and message; if both fail, the second step's.
		/// </summary>
		private async Task<GeneralNetworkResponse<AllDataDTO>> PerformAllIndividualSyncs(List<IndividualSyncInformation> individualSyncs, CancellationToken ct, IPopup popup = null)
		{
			GeneralNetworkResponse<AllDataDTO> allSyncsResponse = new GeneralNetworkResponse<AllDataDTO>
			{
				Succeeded = true,
				Data = new AllDataDTO(),
			};

			try
			{
				GeneralNetworkResponse lastFailedSyncResponse = GeneralNetworkResponse.SuccessfulWithoutAttempt;
				List<GeneralNetworkResponse> sendFailures = new List<GeneralNetworkResponse>();

				foreach (var syncTask in individualSyncs)
				{
					ct.ThrowIfCancellationRequested();

					var individualSyncResponse = await syncTask.Sync(allSyncsResponse.Data);
					// AfterSync sees each step's raw result before the failure is recorded, so it
					// runs even for failed steps.
					syncTask.AfterSync?.Invoke(individualSyncResponse);

					if (!individualSyncResponse.Succeeded)
					{
						sendFailures.Add(individualSyncResponse);
						lastFailedSyncResponse = individualSyncResponse;
					}
				}

				// When no step failed, these fields come from SuccessfulWithoutAttempt, while Data
				// keeps whatever the steps assigned.
				allSyncsResponse.StatusCode = lastFailedSyncResponse.StatusCode;
				allSyncsResponse.ServerExceptionResponse = lastFailedSyncResponse.ServerExceptionResponse;
				allSyncsResponse.IsConnectivityFailure = lastFailedSyncResponse.IsConnectivityFailure;
				allSyncsResponse.Identifier = lastFailedSyncResponse.Identifier;
				allSyncsResponse.Succeeded = lastFailedSyncResponse.Succeeded;
				allSyncsResponse.Message = lastFailedSyncResponse.Message;
				allSyncsResponse.ContextualId = lastFailedSyncResponse.ContextualId;
			}
			catch (Exception e)
			{
				// Cancellation is not reported as an error but still marks the result failed. The
				// caller's next ThrowIfCancellationRequested turns it into an exception.
				if (!(e is OperationCanceledException))
				{
					var parameters = new Dictionary<string, string>()
					{
						{"PerformAllIndividualSyncs", "Syncing IndividualSyncInformation." }
					};
					Container.Get<IMetricReporting>().Report(e, parameters);
				}

				allSyncsResponse.Succeeded = false;
			}

			return allSyncsResponse;
		}

		/// <summary>
		/// Records the start and end of one step's network call.
		/// </summary>
		private abstract class SyncInformationBase
		{
			public TimeSpan TimeForSync => EndTime - StartTime;

			public DateTime StartTime { get; set; }
			public DateTime EndTime { get; set; }

			/// <summary>
			/// Seconds and Milliseconds are components, not totals, so 65.5 s formats as "5.500".
			/// Milliseconds are not zero-padded, so 1.05 s formats as "1.50".
			/// </summary>
			public string TimeForSyncFormatted => $"{TimeForSync.Seconds}.{TimeForSync.Milliseconds}";
		}

		/// <summary>
		/// A non-generic base lets one list hold steps whose payload types differ. PostDto is only
		/// sent when WebRequestType is POST, and GET is the default.
		/// </summary>
		private abstract class IndividualSyncInformation : SyncInformationBase
		{
			public string Name;
			public string UserApiKey;
			public Action<GeneralNetworkResponse> AfterSync;

			public abstract Task<GeneralNetworkResponse> Sync(AllDataDTO dtoToSet);

			private object _postDto;

			public object PostDto
			{
				get => _postDto;
				set => _postDto = value;
			}

			public WebRequestType WebRequestType { get; set; } = WebRequestType.GET;
		}

		private class IndividualSyncInformation<T> : IndividualSyncInformation
		{
			/// <summary>
			/// Receives the deserialized body and the shared AllDataDTO. It is invoked after every
			/// HTTP success, including when deserialization failed.
			/// </summary>
			public Action<T, AllDataDTO> AssignmentAction;

			/// <summary>
			/// Times only the HTTP call, since EndTime is set before deserializing. It then
			/// deserializes the body as T and applies AssignmentAction, both on the thread pool. On
			/// HTTP failure the response is returned untouched.
			/// </summary>
			public override async Task<GeneralNetworkResponse> Sync(AllDataDTO dtoToSet)
			{
				GeneralNetworkResponse response;
				StartTime = DateTime.Now;

				if (WebRequestType == WebRequestType.GET)
				{
					response = await GetWebResponseForArbitraryUserAsync(Name, UserApiKey);
				}
				else
				{
					// The POST sends PostDto with the headers for UserApiKey, as the GET path does.
					response = await PostAsync(true, Name, PostDto, "application/json; charset=utf-8", UserApiKey);
				}

				EndTime = DateTime.Now;

				if (response.Succeeded)
				{
					// If deserialization throws, tempObject stays default (null for reference
					// types) and the assignment step still runs with it. A failure there is
					// reported separately with the same user message.
					T tempObject = default;
					try
					{
						tempObject = await Task.Run(() =>
						{
							return JsonConvert.DeserializeObject<T>(response.Message);
						});
					}
					catch (Exception e)
					{
						var errorParameters = new Dictionary<string, string>();
						errorParameters.Add("Reason", "JSON Read error");
						errorParameters.Add("Method", nameof(IndividualSyncInformation));
						errorParameters.Add("JSON", response.Message);
						errorParameters.Add("Type", typeof(T).Name);
						Container.Get<IMetricReporting>().Report(e, errorParameters, SelveViaSeverity.Info);

						response.Succeeded = false;
						response.Message = Strings.Get("T_InternalError_Syncing");
					}

					try
					{
						await Task.Run(() =>
						{
							AssignmentAction.Invoke(tempObject, dtoToSet);
						});
					}
					catch (Exception e)
					{
						var errorParameters = new Dictionary<string, string>();
						errorParameters.Add("Reason", "Error performing assignment option");
						errorParameters.Add("Method", nameof(IndividualSyncInformation));
						errorParameters.Add("JSON", response.Message);
						errorParameters.Add("Type", typeof(T).Name);
						Container.Get<IMetricReporting>().Report(e, errorParameters, SelveViaSeverity.Info);

						response.Succeeded = false;
						response.Message = Strings.Get("T_InternalError_Syncing");
					}
				}

				return response;
			}
		}

		/// <summary>
		/// Shows a toast if a popup was given, then posts an empty SyncRequestDtoWater with the
		/// given key. The token is checked only before and after; it does not abort the request
		/// itself.
		/// </summary>
		public async Task<GeneralNetworkResponse<DocumentSyncDtoRtm>> GetQuickDataAsync(DateTime? lastDocumentUpdateSyncDateTime, CancellationToken ct, string apiKey, IPopup popup = null)
		{
			ct.ThrowIfCancellationRequested();

			if (popup != null)
				await popup.ShowToast(Strings.Get("T_FetchingData_Syncing"), true);

			// The synchronous Post is wrapped in Task.Run so the awaiting caller's thread is not
			// blocked.
			GeneralNetworkResponse response = await Task.Run(() =>
			{
				SyncRequestDtoWater dto = new SyncRequestDtoWater();
				return WebServicesBase.Post(true, WebServiceLocationsRtm.GetDocumentSync, dto, "application/json; charset=utf-8", apiKey);
			});

			GeneralNetworkResponse<DocumentSyncDtoRtm> toReturn = new GeneralNetworkResponse<DocumentSyncDtoRtm>(response);

			ct.ThrowIfCancellationRequested();
			if (response.Succeeded)
			{
				toReturn.Data = JsonConvert.DeserializeObject<DocumentSyncDtoRtm>(response.Message);
			}

			return toReturn;
		}

		#endregion

		#region IWaterTicketWebServices

		/// <summary>
		/// Authenticates with the UserWithTime header value under the "User" header name.
		/// Assignments starts as an empty list, so a failed call returns an empty list rather than
		/// null.
		/// </summary>
		public async Task<LoadRequestDTOResponse> GetLoadRequestsAsync(CancellationToken ct)
		{
			ct.ThrowIfCancellationRequested();

			IWebServiceHeaders headers = Container.Get<SelveVia.Interfaces.IWebServiceHeaders>();

			var response = await WebServicesBase.GetAsync("LoadRequests", "User", headers.UserWithTime, 3);

			LoadRequestDTOResponse toReturn = new LoadRequestDTOResponse()
			{
				Assignments = new List<LoadRequestDto>(),
				ContextualId = response.ContextualId,
				Identifier = response.Identifier,
				IsConnectivityFailure = response.IsConnectivityFailure,
				Message = response.Message,
				StatusCode = response.StatusCode,
				Succeeded = response.Succeeded,
			};

			if (response.Succeeded)
			{
				// Message holds the same body as response.Message; Json.NET adds the array's items
				// to Assignments.
				JsonConvert.PopulateObject(toReturn.Message, toReturn.Assignments);
			}

			return toReturn;
		}

		/// <summary>
		/// Posts the ticket with the headers for userKey and returns the base response unchanged.
		/// </summary>
		public async Task<GeneralNetworkResponse> SendTicketAsync(WaterTicketDto dto, string userKey = null)
		{
			return await WebServicesBase.PostAsync(true, "water-ticket", dto, "application/json; charset=utf-8", userKey);
		}

		/// <summary>
		/// Status fields are always copied, while Data is only deserialized on success and
		/// otherwise stays at its default.
		/// </summary>
		public async Task<GeneralNetworkResponse<WaterDeliveryTicketSubmissionResponseDto>> SendWaterDeliveryTicket(WaterDeliveryTicketDto dto, string userKey = null)
		{
			GeneralNetworkResponse<WaterDeliveryTicketSubmissionResponseDto> toReturn = new GeneralNetworkResponse<WaterDeliveryTicketSubmissionResponseDto>();
			GeneralNetworkResponse response = await WebServicesBase.PostAsync(true, "water-delivery-ticket", dto, "application/json; charset=utf-8", userKey);

			toReturn.SetFrom(response);
			if (response.Succeeded)
				toReturn.Data = JsonConvert.DeserializeObject<WaterDeliveryTicketSubmissionResponseDto>(response.Message);

			return toReturn;
		}

		public async Task<GeneralNetworkResponse> SubmitTicketImage(TicketImageDTO imageDto, string userKey)
		{
			return await WebServicesBase.PostAsync(true, "SubmitTicketImage", imageDto, "application/json; charset=utf-8", userKey);
		}

		/// <summary>
		/// The ticket number is placed into the path as given, so "T123" yields
		/// "ticket/T123/demurrage". The post's result replaces the starting response.
		/// </summary>
		public async Task<GeneralNetworkResponse> SendAdditionalFreightChargesAsyncOld(AdditionalFreightChargesDtoOld dto, string SelveViaTicketNumber, string userKey = null)
		{
			//400s covered by Post, but not null/empty as no valid webpage
			GeneralNetworkResponse toReturn = GeneralNetworkResponse.SuccessfulWithoutAttempt;
			if (toReturn.Succeeded)
			{
				string apiCall = string.Format("ticket/{0}/demurrage", SelveViaTicketNumber);
				toReturn = await WebServicesBase.PostAsync(true, apiCall, dto, "application/json; charset=utf-8", userKey);
			}

			return toReturn;
		}

		/// <summary>
		/// Same pattern as the older method but with the additionalFreightCharges path. For
		/// example, parent "P9" gives "ticket/P9/additionalFreightCharges".
		/// </summary>
		public async Task<GeneralNetworkResponse> SendAdditionalFreightChargesAsync(AdditionalFreightChargesDto dto, string parentTicketNumber, string unencryptedUserApiKey)
		{
			//400s covered by Post, but not null/empty as no valid webpage
			GeneralNetworkResponse toReturn = GeneralNetworkResponse.SuccessfulWithoutAttempt;
			if (toReturn.Succeeded)
			{
				string apiCall = string.Format("ticket/{0}/additionalFreightCharges", parentTicketNumber);
				toReturn = await WebServicesBase.PostAsync(true, apiCall, dto, "application/json; charset=utf-8", unencryptedUserApiKey);
			}

			return toReturn;
		}

		/// <summary>
		/// Posts to the fixed arrived-at-shop endpoint with the given key's headers, and the post
		/// result replaces the starting response.
		/// </summary>
		public async Task<GeneralNetworkResponse> SendArrivedAtShopEventAsync(WaterTicketShopArrivalEventDto dto, string SelveViaTicketNumber, string userKey = null)
		{
			//400s covered by Post, but not null/empty as no valid webpage
			GeneralNetworkResponse toReturn = GeneralNetworkResponse.SuccessfulWithoutAttempt;
			if (toReturn.Succeeded)
			{
				toReturn = await WebServicesBase.PostAsync(true, "arrived-at-shop", dto, "application/json; charset=utf-8", userKey);
			}

			return toReturn;
		}

		/// <summary>
		/// Calling this always throws NotSupportedException synchronously instead of returning a
		/// task.
		/// </summary>
		public Task<GeneralNetworkResponse> SubmitUserDiagnosticInfo(UserDiagnosticDTO dto)
		{
			throw new NotSupportedException();
		}
		#endregion

		#region Write

		public async Task<GeneralNetworkResponse> SubmitSignature(byte[] signature)
		{
			return await PostByteArray("Signature", signature);
		}

		/// <summary>
		/// Sends raw bytes with a hand-built WebRequest instead of WebServicesBase's JSON post. The
		/// URL is ServiceBase with the endpoint appended directly, and the Application and User
		/// header values come from the logged-in headers.
		/// </summary>
		private async Task<GeneralNetworkResponse> PostByteArray(string endpoint, byte[] bytes)
		{
			GeneralNetworkResponse toReturn = new GeneralNetworkResponse();

			await Task.Run(() =>
			{
				try
				{
					WebRequest request = WebRequest.Create(Container.Get<IWebServiceLocations>().ServiceBase + endpoint);
					request.Method = "POST";
					request.ContentType = "application/octet-stream";

					IWebServiceHeaders headers = Container.Get<IWebServiceHeaders>();
					request.Headers.Add("Application", headers.Application);
					request.Headers.Add("User", headers.User);

					// HttpWebRequest needs ContentLength set before the request stream is opened.
					// Null bytes throw here and end up in the general exception handler.
					request.ContentLength = bytes.Length;

					string responseMessage = string.Empty;

					using (var stream = request.GetRequestStream())
					{
						stream.Write(bytes, 0, bytes.Length);
						stream.Flush();

						// The response is read while the request stream is still open; any
						// non-success status or network error arrives as a WebException.
						using (var webResponse = (HttpWebResponse)request.GetResponse())
						{
							using (var responseStream = webResponse.GetResponseStream())
							{
								using (var reader = new StreamReader(responseStream))
								{
									responseMessage = reader.ReadToEnd();
								}
							}
						}
					}

					toReturn.Succeeded = true;
					toReturn.Message = responseMessage;
				}
				catch (WebException ex)
				{
					// Both handlers fill toReturn in place, so the failure details reach the
					// caller through the same object.
					WebServicesBase.HandleWebExceptionRequest(ex, toReturn);
				}
				catch (Exception ex)
				{
					WebServicesBase.HandleGeneralExceptionRequest(ex, toReturn);
				}
			});

			return toReturn;
		}

		/// <summary>
		/// An HTTP success is not enough here: the body's Message must equal "Successful!" exactly.
		/// For example, {"Message":"Invalid number"} yields Succeeded false with Message "Invalid
		/// number".
		/// </summary>
		public GeneralNetworkResponse SubmitPhoneNumber(PhoneNumberDTO phoneNumber)
		{
			GeneralNetworkResponse response = WebServicesBase.Post(true, "DriverNumber", phoneNumber, "application/json; charset=utf-8");

			MessageDTO message = new MessageDTO();
			
			if (response.Succeeded)
			{
				JsonConvert.PopulateObject(response.Message, message);
				bool isSuccessMessage = message.Message == "Successful!";
				response.Succeeded = isSuccessMessage;
				response.Message = message.Message;
			}

			return response;
		}

		#endregion

		#region Login and Registration

		/// <summary>
		/// On failure RegisterResponseValues is an empty RegisterUserResponseDto, not null. Message
		/// carries the raw body in either case.
		/// </summary>
		public async Task<RegisterResponse> RegisterIndividualAsync(RegisterDTO rd)
		{
			var response = await PostAsync(false, "Register", rd, "application/json; charset=utf-8");

			RegisterUserResponseDto registerResponse = new RegisterUserResponseDto();

			if (response.Succeeded)
			{
				JsonConvert.PopulateObject(response.Message, registerResponse);
			}

			return new RegisterResponse
			{
				Message = response.Message,
				IsConnectivityFailure = response.IsConnectivityFailure,
				ContextualId = response.ContextualId,
				RegisterResponseValues = registerResponse,
				Succeeded = response.Succeeded,
			};
		}

		/// <summary>
		/// Reads the current-user record for the given key and keeps only its Pin. Status fields
		/// are copied whether or not the call succeeded, and NewPinForUser keeps its default on
		/// failure.
		/// </summary>
		public async Task<PinResponse> RetrievePin(string userKey)
		{
			var pinResponse = new PinResponse();

			var response = await GetWebResponseForArbitraryUserAsync("current-user", userKey);
			if (response.Succeeded)
			{
				var currentUser = JsonConvert.DeserializeObject<CurrentUserDto>(response.Message);
				pinResponse.NewPinForUser = currentUser.Pin;
			}

			pinResponse.IsConnectivityFailure = response.IsConnectivityFailure;
			pinResponse.Message = response.Message;
			pinResponse.ContextualId = response.ContextualId;
			pinResponse.Succeeded = response.Succeeded;

			return pinResponse;
		}

		/// <summary>
		/// Same shape as individual registration, but it posts to register/device and returns
		/// ResponseMultiDTO values.
		/// </summary>
		public async Task<RegisterMultiResponse> RegisterMultiUserAsync(RegisterMultiDTO dto)
		{
			var response = await PostAsync(false, "register/device", dto, "application/json; charset=utf-8");

			ResponseMultiDTO registerResponse = new ResponseMultiDTO();

			if (response.Succeeded)
			{
				JsonConvert.PopulateObject(response.Message, registerResponse);
			}

			return new RegisterMultiResponse
			{
				Message = response.Message,
				IsConnectivityFailure = response.IsConnectivityFailure,
				ContextualId = response.ContextualId,
				RegisterResponseValues = registerResponse,
				Succeeded = response.Succeeded,
			};
		}


		#endregion

		#region Privates

		/// <summary>
		/// Returns true without contacting the server.
		/// </summary>
		public async Task<bool> DoServerAndClientTimesMatch()
		{
			return await Task.FromResult(true);
		}

		/// <summary>
		/// Posts the delivery comment; the post result replaces the starting response.
		/// </summary>
		public async Task<GeneralNetworkResponse> SubmitDeliveryComment(DeliveryCommentDTO comment, string userKey)
		{
			GeneralNetworkResponse toReturn = GeneralNetworkResponse.SuccessfulWithoutAttempt;
			if (toReturn.Succeeded)
			{
				// Sent with the headers for the given userKey.
				toReturn = await PostAsync(true, "SubmitDeliveryComment", comment, "application/json; charset=utf-8", userKey);
			}

			return toReturn;
		}

		/// <summary>
		/// Returns null for null or empty input. Otherwise it appends "|" and the current UTC tick
		/// count before encrypting, so "abc" is encrypted as "abc|" followed by the ticks, and the
		/// plaintext differs between calls.
		/// </summary>
		private static string GetEncryptedOrNull(string unencrypted)
		{
			if (string.IsNullOrEmpty(unencrypted))
			{
				return null;
			}
			else
			{
				return Container.Get<IEncrypter>().EncryptString(unencrypted + "|" + DateTime.UtcNow.Ticks.ToString());
			}
		}

		/// <summary>
		/// Sends the logged-in user's key under the "User" header name.
		/// </summary>
		private static async Task<GeneralNetworkResponse> GetWebResponseForLoggedInUserAsync(string url)
		{
			return await WebServicesBase.GetAsync(url, "User", Container.Get<IWebServiceHeaders>().User, 3);
		}

		/// <summary>
		/// Sends the device key from the PIN login manager under the "Device" header name,
		/// synchronously.
		/// </summary>
		private static GeneralNetworkResponse GetWebResponseForDevice(string url)
		{
			var deviceKey = Container.Get<IPinLoginManager>().DeviceKey;
			return WebServicesBase.Get(url, "Device", deviceKey, 3);
		}

		/// <summary>
		/// Sends the caller-supplied key under the "User" header name, so syncs can run for any
		/// stored user, not just the logged-in one.
		/// </summary>
		private static async Task<GeneralNetworkResponse> GetWebResponseForArbitraryUserAsync(string url, string userKey)
		{
			return await WebServicesBase.GetAsync(url, "User", userKey, 3);
		}

		/// <summary>
		/// Returns SuccessfulWithoutAttempt without sending any request.
		/// </summary>
		private GeneralNetworkResponse FailWithExceptionsAccordingToDebugSettings()
		{
			return GeneralNetworkResponse.SuccessfulWithoutAttempt;
		}
		#endregion
	}
}
