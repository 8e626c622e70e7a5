/*
 * Sends HTTP requests to the service base URL and turns every outcome into a
 * GeneralNetworkResponse instead of throwing. Each verb method builds an HttpWebRequest through
 * WriteStringToWebRequest or its async twin, which logs the call, sets the standard headers and
 * writes any body. HandleSuccessfulRequest(Async) then reads the body, status and server time. A
 * WebException goes to HandleWebExceptionRequest, which separates an unreachable server from an
 * error reply; any other exception goes to HandleGeneralExceptionRequest. Only the GET methods
 * retry, and each attempt builds a fresh request; the POST and PATCH methods make one attempt, and
 * all members are static with no shared state beyond the services taken from Container.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using SelveVia.Converters;
using SelveVia.Dto;
using SelveVia.Enums;
using SelveVia.ErrorHandling;
using SelveVia.Interfaces;
using SelveVia.Models;
using SelveVia.Remote;

namespace SelveVia.DataAccess {
    public class WebServicesBase {
        /// <summary>
        /// Set as the Timeout of every request built below: 90 × 1000 = 90,000 ms.
        /// </summary>
        private const int timeoutTimeInMs = 90*1000; //90 seconds
            #region HTTP Methods
        /// <summary>
        /// Retries only on non-web exceptions; a WebException is recorded and the loop exits at
        /// once. With maxTries 3, the first two general failures loop again and the third stores
        /// its text and stops. A current-service-time header that doesn't parse also counts as such
        /// a failure.
        /// </summary>
        protected static GeneralNetworkResponse Get(string endpoint, string authenticationHeader, string authenticationValue,
            int maxTries = 3) {
            var response = new GeneralNetworkResponse();
            response.DidAttempt = true;
            response.Succeeded = true;
            var currentTries = 0;
            while (true) {
                try {
                    var request = WriteStringToWebRequest(false, endpoint, null, "application/json; charset=utf-8", "GET");
                    // The auth header is added after the request is built. This works only because
                    // GET passes null content, so the request stream was never opened and headers
                    // can still be changed.
                    if (!string.IsNullOrEmpty(authenticationHeader))
                        request.Headers.Add(authenticationHeader, authenticationValue);
                    HandleSuccessfulRequest(request, response);
                } catch (WebException e) {
                    HandleWebExceptionRequest(e, response);
                } catch (Exception e) {
                    currentTries++;
                    if (currentTries >= maxTries) {
                        HandleGeneralExceptionRequest(e, response);
                        break;
                    }
                    continue;
                }
                break;
            }
            return response;
        }
        /// <summary>
        /// Fetches through GetAsync, then unwraps a CompressedJsonWrapper from the body and
        /// deserializes the decompressed text as T on a pool thread. On a failed fetch no parsing
        /// is attempted and Data is left unset. Parse errors are not caught here and reach the
        /// caller.
        /// </summary>
        protected static async Task<GeneralNetworkResponse<T>> GetCompressedAsync<T>(string endpoint, string authenticationHeader,
            string authenticationValue,
            int maxTries = 3) where T : new() {
            var plainResponse = await GetAsync(endpoint, authenticationHeader, authenticationValue, maxTries);
            var response = new GeneralNetworkResponse<T>(){ DidAttempt = true };
            response.SetFrom(plainResponse);
            if (plainResponse.Succeeded) {
                var wrapper = JsonConvert.DeserializeObject<CompressedJsonWrapper>(plainResponse.Message);
                var decompressed = wrapper.GetDecompressed();
                response.Data = await Task.Run(() => JsonConvert.DeserializeObject<T>(decompressed));
            }
            return response;
        }
        /// <summary>
        /// Like Get, each attempt builds its own request: a request that has had its response
        /// cannot be sent again.
        /// </summary>
        protected static async Task<GeneralNetworkResponse> GetAsync(string endpoint, string authenticationHeader,
            string authenticationValue,
            int maxTries = 3) {
            var response = new GeneralNetworkResponse();
            response.DidAttempt = true;
            response.Succeeded = true;

            // Unlike Get, WebExceptions are retried too: the failure is recorded and the next pass
            // starts with a new request, so the response returned after the last pass holds the
            // last failure. With maxTries of 0 or less the loop never runs and the response comes
            // back marked succeeded with no message.
            for (int tries = 0; tries < maxTries; tries++) {
                try {
                    var request = await WriteStringToWebRequestAsync(false, endpoint, null, "application/json; charset=utf-8", "GET");
                    if (!string.IsNullOrEmpty(authenticationHeader))
                        request.Headers.Add(authenticationHeader, authenticationValue);
                    await HandleSuccessfulRequestAsync(request, response);
                    // Succeeded is set true by HandleSuccessfulRequestAsync, so a pass that gets
                    // here returns straight away.
                    if (response.Succeeded)
                        return response;
                } catch (WebException e) {
                    HandleWebExceptionRequest(e, response);
                } catch (Exception e) {
                    // On the last allowed pass (tries == maxTries - 1, e.g. 2 when maxTries is 3)
                    // the exception text is stored and the call ends; earlier passes drop it and
                    // retry.
                    if (tries >= maxTries - 1) {
                        HandleGeneralExceptionRequest(e, response);
                        return response;
                    }
                }
            }
            return response;
        }
        /// <summary>
        /// Single attempt; a non-empty userKey replaces the stored user header value (see
        /// WriteStringToWebRequestAsync).
        /// </summary>
        protected static async Task<GeneralNetworkResponse> PostAsync(bool needsUserKey, string endpoint, object dto,
            string contentType = "application/json; charset=utf-8", string userKey = null) {
            var response = new GeneralNetworkResponse();
            response.DidAttempt = true;
            try {
                var request = await WriteToWebRequestAsync(needsUserKey, endpoint, dto, contentType, "POST", userKey);
                response.DidAttempt = true;
                await HandleSuccessfulRequestAsync(request, response);
            } catch (WebException e) {
                HandleWebExceptionRequest(e, response);
            } catch (Exception e) {
                HandleGeneralExceptionRequest(e, response);
            }
            return response;
        }
        protected static GeneralNetworkResponse Post(bool needsUserKey, string endpoint, object dto,
            string contentType = "application/json; charset=utf-8", string userKey = null) {
            var response = new GeneralNetworkResponse();
            response.DidAttempt = true;
            try {
                var request = WriteToWebRequest(needsUserKey, endpoint, dto, contentType, "POST", userKey);
                HandleSuccessfulRequest(request, response);
            } catch (WebException e) {
                HandleWebExceptionRequest(e, response);
            } catch (Exception e) {
                HandleGeneralExceptionRequest(e, response);
            }
            return response;
        }
        /// <summary>
        /// Builds the URL as endpoint + "/" + id, e.g. "items" and 7 give "items/7". The body is
        /// written asynchronously, but the reply is read with the blocking HandleSuccessfulRequest.
        /// </summary>
        protected static async Task<GeneralNetworkResponse> Patch(bool needsUserKey, string endpoint, object dto, int idToPatch,
            string contentType = "application/json; charset=utf-8") {
            var response = new GeneralNetworkResponse();
            response.DidAttempt = true;
            try {
                var fullUrl = endpoint + "/" + idToPatch;
                var request = await WriteToWebRequestAsync(needsUserKey, fullUrl, dto, contentType, "PATCH");
                HandleSuccessfulRequest(request, response);
            } catch (WebException e) {
                HandleWebExceptionRequest(e, response);
            } catch (Exception e) {
                HandleGeneralExceptionRequest(e, response);
            }
            return response;
        }
        /// <summary>
        /// Sends rawMessage as given, skipping JSON serialization.
        /// </summary>
        protected static GeneralNetworkResponse PostString(bool needsUserKey, string endpoint, string rawMessage,
            string contentType = "application/json; charset=utf-8") {
            var response = new GeneralNetworkResponse();
            response.DidAttempt = true;
            try {
                var request = WriteStringToWebRequest(needsUserKey, endpoint, rawMessage, contentType, "POST");
                HandleSuccessfulRequest(request, response);
            } catch (WebException e) {
                HandleWebExceptionRequest(e, response);
            } catch (Exception e) {
                HandleGeneralExceptionRequest(e, response);
            }
            return response;
        }
            #endregion
            #region Web Exception Handling
        /// <summary>
        /// Fills response with the failure without rethrowing. An exception while reading the error
        /// body, such as a Response that isn't an HttpWebResponse, falls back to
        /// HandleGeneralExceptionRequest.
        /// </summary>
        protected static void HandleWebExceptionRequest(WebException e, GeneralNetworkResponse response) {
            try {
                if (e.Response == null)//catch if web service is not recognized AND if server is offfline
                {
                    // These statuses, or an IOException underneath, mean no reply arrived at all.
                    // The response is then flagged as a connectivity failure with a fixed message
                    // instead of the exception text.
                    if(e.Status == WebExceptionStatus.ConnectFailure
                       || e.Status == WebExceptionStatus.Timeout
                       || e.Status == WebExceptionStatus.NameResolutionFailure
                       || e.Status == WebExceptionStatus.ReceiveFailure
                       || e.Status == WebExceptionStatus.SecureChannelFailure
                       || e.Status == WebExceptionStatus.ServerProtocolViolation
                       || e.InnerException is IOException) {
                        response.IsConnectivityFailure = true;
                        response.Message = "Could not contact server";
                        response.Succeeded = false;
                    } else {
                        response.Message = $"Status:{e.Status}\n{e.ToString()}";
                        response.Succeeded = false;
                    }
                } else {
                    var httpResponse = (HttpWebResponse)e.Response;
                    using(var data = e.Response.GetResponseStream()) {
                        using(var reader = new StreamReader(data)) {
                            var message = reader.ReadToEnd();
                            DetailedInformationDTO detailedInformationDto = null;
                            try {
                                // A body that isn't JSON throws and is treated the same as one
                                // that parses to null.
                                detailedInformationDto = JsonConvert.DeserializeObject<DetailedInformationDTO>(message);
                            } catch {
                                detailedInformationDto = null;
                            }
                            if(detailedInformationDto == null) {
                                //it either isn't json or it is the large wrapper around an internal server error ASP returns for when our php service crashes
                                ProcessOutHtmlFormatting(ref message);
                            } else {
                                // A recognised error body is converted to a model and kept on the
                                // response, and its ResponseCodeDetail becomes the message.
                                var model = Container.Get<DtoToModelConverter > ().ToModel(detailedInformationDto);
                                response.ServerExceptionResponse = model;
                                message = model.ResponseCodeDetail;
                            }
                            if(string.IsNullOrEmpty(message))
                                message = "Unknown server error";
                            // StatusCode is set only in this branch; connectivity failures leave
                            // it unset.
                            response.StatusCode = httpResponse.StatusCode;
                            response.Message = message;
                            response.Succeeded = false;
                        }
                    }
                }
            } catch (Exception e2) {
                HandleGeneralExceptionRequest(e2, response);
            }
        }
        /// <summary>
        /// Keeps the text from the later of two markers onward. Example: if "The exception message
        /// is" is at index 40 and "&lt;/body&gt;" is absent (-1), Max gives 40 and the message
        /// starts at that phrase. If both occur the later index wins, and if neither occurs the
        /// message is unchanged.
        /// </summary>
        private static void ProcessOutHtmlFormatting(ref string message) {
            var markerIndexes = new[] {
                message.IndexOf("The exception message is"),
                message.IndexOf("</body>"),
            };
            var largestValueIndex = markerIndexes.Max();
            if(largestValueIndex != -1)
                message = message.Substring(largestValueIndex);
        }
        /// <summary>
        /// Takes the base GeneralResponse so non-network responses can use it too. It stores the
        /// full exception text, stack trace included.
        /// </summary>
        protected static void HandleGeneralExceptionRequest(Exception e, GeneralResponse response) {
            response.Message = e.ToString();
            response.Succeeded = false;
        }
            #endregion
            #region Helper Functions
        /// <summary>
        /// Sets each element of arr to value; an empty array is left unchanged.
        /// </summary>
        private static void Populate<T>(T[] arr, T value) {
            for (int i = 0; i < arr.Length; i++) arr[i] = value;
        }

        /// <summary>
        /// GetResponse throws WebException for error statuses, and callers send those to
        /// HandleWebExceptionRequest, so reaching the next line means a reply arrived and counts as
        /// success. The server time header is parsed with the current culture and converted to UTC.
        /// A value that doesn't parse throws FormatException out to the caller.
        /// </summary>
        private static void HandleSuccessfulRequest(HttpWebRequest request, GeneralNetworkResponse response) {
            var webResponse = (HttpWebResponse)request.GetResponse();
            response.Succeeded = true;

            var serverDateTime = webResponse.Headers["current-service-time"];
            if(serverDateTime != null)
                response.ServerDateTimeUtc = DateTime.Parse(serverDateTime, DateTimeFormatInfo.CurrentInfo, DateTimeStyles.AdjustToUniversal);

            using(var stream = webResponse.GetResponseStream()) {
                using(var strReader = new StreamReader(stream)) {
                    response.StatusCode = webResponse.StatusCode;
                    response.Message = strReader.ReadToEnd();
                }
            }
        }
        /// <summary>
        /// Async twin of HandleSuccessfulRequest. It also sets DidAttempt, and it records
        /// StatusCode only after the body has been read.
        /// </summary>
        private static async Task HandleSuccessfulRequestAsync(HttpWebRequest request, GeneralNetworkResponse response) {

            var webResponse = (HttpWebResponse)(await request.GetResponseAsync());
            response.Succeeded = true;
            response.DidAttempt = true;
            var serverDateTime = webResponse.Headers["current-service-time"];
            if(serverDateTime != null)
                response.ServerDateTimeUtc = DateTime.Parse(serverDateTime, DateTimeFormatInfo.CurrentInfo, DateTimeStyles.AdjustToUniversal);
            using(var stream = webResponse.GetResponseStream()) {
                using(var strReader = new StreamReader(stream)) {
                    response.Message = await strReader.ReadToEndAsync();
                    strReader.Close();
                    stream.Close();
                }
            }
            response.StatusCode = webResponse.StatusCode;
        }

        /// <summary>
        /// Reads the body in chunks of at most 256 characters. Example: ContentLength 600 gives a
        /// chunk size of 256, so passes read 256, 256 and 88; a full chunk is appended whole, while
        /// the 88 are first copied to an exact-size array. An ArgumentException resets the chunk
        /// size to the length not yet read. Any other exception marks the response failed while the
        /// loop goes on until the stream ends.
        /// </summary>
        private static string ReadMessageFromWebResponse(GeneralNetworkResponse response, HttpWebResponse webResponse,
            StreamReader strReader) {
            var contentLength = webResponse.ContentLength;
            var currentBytesRead = 0;
            var totalBytesRead = 0;
            var maxCharArraySize = 256;
            var bufferArray = new char[maxCharArraySize];
            var charArraySize = (contentLength < maxCharArraySize) ? (int)contentLength : maxCharArraySize;
            var str = new StringBuilder();
            do {
                try {
                    currentBytesRead = strReader.ReadBlock(bufferArray, 0, charArraySize);
                    totalBytesRead += currentBytesRead;
                    if(currentBytesRead == maxCharArraySize)
                        str.Append(new string(bufferArray));
                    else {
                        var lastBuffer = new char[currentBytesRead];
                        Array.Copy(bufferArray, 0, lastBuffer, 0, currentBytesRead);
                        str.Append(new string(lastBuffer));
                    }
                } catch(ArgumentException) {
                    charArraySize = (int)(contentLength - totalBytesRead);
                } catch(Exception) {
                    response.Succeeded = false;
                }
            } while(!strReader.EndOfStream);
            return str.ToString();
        }
        #endregion
        #region Request preparation
        /// <summary>
        /// Serializes dto with Json.NET. A null dto becomes the text "null", which is not empty and
        /// so is sent as the body.
        /// </summary>
        private static HttpWebRequest WriteToWebRequest(bool needsUserKey, string endpoint, object dto, string contentType,
            string requestMethod, string userKey = null) {
            var json = JsonConvert.SerializeObject(dto);
            return WriteStringToWebRequest(needsUserKey, endpoint, json, contentType, requestMethod, userKey);
        }
        private static async Task<HttpWebRequest> WriteToWebRequestAsync(bool needsUserKey, string endpoint, object dto,
            string contentType, string requestMethod, string userKey = null) {
            var json = JsonConvert.SerializeObject(dto);
            return await WriteStringToWebRequestAsync(needsUserKey, endpoint, json, contentType, requestMethod, userKey);
        }
        /// <summary>
        /// Builds the URL by plain concatenation of ServiceBase and endpoint, so any separating
        /// slash must come from one of them. Every header is set before the request stream is
        /// opened, because headers can't change once the body has started. Callers that add headers
        /// afterwards must pass empty content.
        /// </summary>
        private static HttpWebRequest WriteStringToWebRequest(bool needsUserKey, string endpoint, string content,
            string contentType, string requestMethod, string userKey = null) {
            // Logging happens per built request, so each retry of a GET is logged separately.
            LogRequest(endpoint, content, requestMethod);
            var request = WebRequest.Create(Container.Get<IWebServiceLocations>().ServiceBase + endpoint) as HttpWebRequest;
            request.Timeout = timeoutTimeInMs;
            request.Method = requestMethod;
            request.ContentType = contentType;
            var headers = Container.Get<IWebServiceHeaders>();
            request.Headers.Add("Application", headers.Application);
            // Keep-alive is off, so each request opens its own connection.
            request.KeepAlive = false;
            if(needsUserKey) {
                // A non-empty userKey takes precedence; otherwise the stored UserWithTime value is
                // sent.
                var userCredentials = string.IsNullOrEmpty(userKey) ? headers.UserWithTime : userKey;
                request.Headers.Add("User", userCredentials);
            }
            var iso = DateTime.UtcNow.ToIso8601();
            request.Headers.Add("client-datetime-utc", iso);
            // Null or empty content sends no body and no ContentLength. Otherwise ContentLength is
            // the UTF-8 byte count, e.g. "é" counts as 2.
            if(!string.IsNullOrEmpty(content)) {
                var bytes = Encoding.UTF8.GetBytes(content);
                request.ContentLength = bytes.Length;
                using(Stream str = request.GetRequestStream()) {
                    str.Write(bytes, 0, bytes.Length);
                    str.Flush();
                }
            }
            return request;
        }
        /// <summary>
        /// Async twin of WriteStringToWebRequest, with the same headers, order and body rules.
        /// </summary>
        private static async Task<HttpWebRequest> WriteStringToWebRequestAsync(bool needsUserKey, string endpoint, string content,
            string contentType, string requestMethod, string userKey = null) {
            LogRequest(endpoint, content, requestMethod);
            var urlBases = Container.Get<IWebServiceLocations>();
            var request = WebRequest.Create(urlBases.ServiceBase + endpoint) as HttpWebRequest;
            request.Timeout = timeoutTimeInMs;
            request.Method = requestMethod;
            request.ContentType = contentType;
            var headers = Container.Get<IWebServiceHeaders>();
            request.Headers.Add("Application", headers.Application);
            request.KeepAlive = false;
            if(needsUserKey) {
                var userCredentials = string.IsNullOrEmpty(userKey) ? headers.UserWithTime : userKey;
                request.Headers.Add("User", userCredentials);
            }
            var iso = DateTime.UtcNow.ToIso8601();
            request.Headers.Add("client-datetime-utc", iso);
            if(!string.IsNullOrEmpty(content)) {
                var bytes = Encoding.UTF8.GetBytes(content);
                request.ContentLength = bytes.Length;
                using(var str = await request.GetRequestStreamAsync()) {
                    await str.WriteAsync(bytes, 0, bytes.Length);
                    await str.FlushAsync();
                    str.Close();
                }
            }
            return request;
        }
        #endregion
        /// <summary>
        /// Records the endpoint, method, body and local (not UTC) time through the registered
        /// IWebRequestLogger. The method name is matched case-sensitively against WebRequestType
        /// names, and a name with no match is logged as UNKNOWN.
        /// </summary>
        private static void LogRequest(string endpoint, string content, string requestMethod) {
            var log = new WebServiceRequestLog();
            log.Endpoint = endpoint;
            WebRequestType type;
            if(Enum.TryParse(requestMethod, out type))
                log.Type = type;
            else
                log.Type = WebRequestType.UNKNOWN;
            log.Json = content;
            log.LocalDate = DateTime.Now;
            Container.Get<IWebRequestLogger>().InsertRequestLog(log);
        }
        /// <summary>
        /// Streams a fixed remote file into file.pdf in DatabaseFolder, replacing any file already
        /// there. ResponseHeadersRead lets copying begin before the whole body has arrived.
        /// </summary>
        protected static async Task DownloadFile() {
            using(var client = new HttpClient()) {
                using(var response = await client.GetAsync("https://downloads.example/Sharing/00000000-0000-0000-0000-000000000000",
                           HttpCompletionOption.ResponseHeadersRead)) {
                    using(var streamToReadFrom = await response.Content.ReadAsStreamAsync()) {
                        var outputFile = Container.Get<IPathManager>().DatabaseFolder + Path.DirectorySeparatorChar + "file.pdf";
                        using(Stream streamToWriteTo = File.Open(outputFile, FileMode.Create)) {
                            await streamToReadFrom.CopyToAsync(streamToWriteTo);
                        }
                    }
                }
            }
        }
    }
}
