/*
 * Client calls to the server's support-code, export and user-log endpoints, plus a direct download
 * of a database file by URI. Each server call builds its own HttpClientFactory with Common.Token
 * and disposes it when the call ends; the download uses a WebClient instead. Failures come back as
 * a result rather than being rethrown. The bool methods and the restore and download calls show
 * connectionFail to the user themselves, while SubmitUserDatabase, SubmitLogFile and SaveUserLog
 * put the text in ErrorMessage for the caller to show. Exceptions other than WebException are also
 * appended to the log through FileManager.SaveLog.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;
using Newtonsoft.Json;
using TheInventoryManager.Domain.Server;
using TheInventoryManager.Resource;
using TheInventoryManager.Utility;
using Xamarin.Forms;

namespace TheInventoryManager.API
{
    public class SupportAPI
    {
        /// <summary>
        /// Asks the server whether a support code is valid for this platform and app version. The
        /// three values become path segments in that order: code "1234", platform "iOS" and version
        /// "2.1" give Authentication/IsCorrectSupportCode/1234/iOS/2.1. The server's JSON bool is
        /// returned only on a success status; any other status, or any caught exception, yields
        /// false.
        /// </summary>
        public async Task<bool> IsCorrectSupportCode(string code, string platform,string appVersion)
        {
            bool mResponse = false;

            try
            {
                using (HttpClientFactory httpClientFactory = new HttpClientFactory(null, null, Common.Token))
                {

                    HttpResponseMessage response = await httpClientFactory.GetAsync(string.Format("Authentication/IsCorrectSupportCode/{0}/{1}/{2}", code,platform,appVersion));
                    var result = await response.Content.ReadAsStringAsync();
                    // IsSuccessStatusCode accepts every 2xx code, unlike the submit methods below,
                    // which accept only 200.
                    if (response.IsSuccessStatusCode)
                    {
                        // If deserialization throws, the general catch below logs it and the
                        // method returns false.
                        mResponse = JsonConvert.DeserializeObject<bool>(result);
                        return mResponse;
                    }

                    return mResponse;
                }
            }
            catch (System.Net.WebException ex)
            {
                mResponse = false;
                // Timeouts and other connection failures show the same connectionFail text; only
                // the kind of dialog differs (info versus error).
                if (ex.Status == System.Net.WebExceptionStatus.Timeout)
                {
                    Common.DisplayInfoMessage(ResourceMessage.connectionFail);
                }
                else
                {
                    Common.DisplayErrorMessage(ResourceMessage.connectionFail);
                }
                return mResponse;
            }

            catch (Exception ex)
            {
                // Every non-web failure, including a failed deserialization, is appended to the
                // log on a new line with an [Error] prefix.
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                mResponse = false;
                Common.DisplayInfoMessage(ResourceMessage.connectionFail);
                return mResponse;
            }
        }

        /// <summary>
        /// Posts the database export as JSON to Export/SubmitUserDatabase. Only status 200 sets
        /// IsSucess, with Value read from the body as a JSON string. Statuses 403, 500 and 401 put
        /// the raw body in ErrorMessage. Any other status, such as 404 or 204, returns the Response
        /// exactly as newly constructed, so the caller gets whatever Response holds by default.
        /// </summary>
        public async Task<Response> SubmitUserDatabase(SubmitUserDatabase submitUserDatabase)
        {
            Response response = new Response();
            try
            {
                using (HttpClientFactory httpClientFactory = new HttpClientFactory(null, null, Common.Token))
                {
                    string jsonString = JsonConvert.SerializeObject(submitUserDatabase);
                    var httpResponse = await httpClientFactory.PostAsync("Export/SubmitUserDatabase", jsonString);
                    var result = await httpResponse.Content.ReadAsStringAsync();
                    if (httpResponse.StatusCode == System.Net.HttpStatusCode.OK)
                    {
                        response.Value = JsonConvert.DeserializeObject<string>(result);
                        response.IsSucess = true;
                    }
                    else if ((httpResponse.StatusCode == System.Net.HttpStatusCode.Forbidden)
                        || (httpResponse.StatusCode == System.Net.HttpStatusCode.InternalServerError)
                        || (httpResponse.StatusCode == System.Net.HttpStatusCode.Unauthorized))
                    {
                        // The body is stored as received, without the JSON parsing done on
                        // success, so a JSON-encoded message keeps its quotation marks.
                        response.ErrorMessage = result;
                        response.IsSucess = false;
                    }
                }
                return response;
            }
            catch (System.Net.WebException ex)
            {
                response.IsSucess = false;
                // A timeout passes back the exception's own message; every other web failure
                // becomes the localized connectionFail text. Nothing is shown to the user here.
                if (ex.Status == System.Net.WebExceptionStatus.Timeout)
                {
                    response.ErrorMessage = ex.Message;
                }
                else
                {
                    response.ErrorMessage = ResourceMessage.connectionFail;
                }
                return response;
            }

            catch (Exception ex)
            {
                // Unexpected errors are logged and their message is passed back as ErrorMessage.
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                response.IsSucess = false;
                response.ErrorMessage = ex.Message;
                return response;
            }
        }

        /// <summary>
        /// Asks the server to cancel a running database submission. Returns true only when a 2xx
        /// response carries a JSON true; a non-2xx status or any caught exception gives false.
        /// </summary>
        public async Task<bool> CancelSubmitUserDatabaseProcess()
        {
            bool mResponse = false;

            try
            {
                using (HttpClientFactory httpClientFactory = new HttpClientFactory(null, null, Common.Token))
                {
                    // string.Format with no placeholders returns the path unchanged.
                    HttpResponseMessage response = await httpClientFactory.GetAsync(string.Format("Export/CancelSubmitUserDatabaseProcess"));
                    var result = await response.Content.ReadAsStringAsync();
                    if (response.IsSuccessStatusCode)
                    {
                        mResponse = JsonConvert.DeserializeObject<bool>(result);
                        return mResponse;
                    }

                    return mResponse;
                }
            }
            catch (System.Net.WebException ex)
            {
                // Both branches show the same info message, and mResponse is already false from
                // its initialisation.
                if (ex.Status == System.Net.WebExceptionStatus.Timeout)
                {
                    mResponse = false;
                    Common.DisplayInfoMessage(ResourceMessage.connectionFail);
                }
                else
                {
                    Common.DisplayInfoMessage(ResourceMessage.connectionFail);
                }
                return mResponse;
            }

            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                mResponse = false;
                Common.DisplayInfoMessage(ResourceMessage.connectionFail);
                return mResponse;
            }
        }

        /// <summary>
        /// Posts user logs as JSON to UserSupportLog/SubmitLogFile. On 200 the body is read back
        /// into Value as a SubmitUserLogs object. Other statuses and errors are handled as in
        /// SubmitUserDatabase.
        /// </summary>
        public async Task<Response> SubmitLogFile(SubmitUserLogs submitUserLogs)
        {
            Response mResponse = new Response();
            try
            {
                using (HttpClientFactory httpClientFactory = new HttpClientFactory(null, null, Common.Token))
                {
                    string jsonString = JsonConvert.SerializeObject(submitUserLogs);

                    var httpResponse = await httpClientFactory.PostAsync("UserSupportLog/SubmitLogFile", jsonString);

                    var result = httpResponse.Content.ReadAsStringAsync().Result;
                    if (httpResponse.StatusCode == System.Net.HttpStatusCode.OK)
                    {
                        mResponse.Value = JsonConvert.DeserializeObject<SubmitUserLogs>(result);
                        mResponse.IsSucess = true;
                    }
                    else if ((httpResponse.StatusCode == System.Net.HttpStatusCode.Forbidden)
                        || (httpResponse.StatusCode == System.Net.HttpStatusCode.InternalServerError)
                        || (httpResponse.StatusCode == System.Net.HttpStatusCode.Unauthorized))
                    {
                        mResponse.ErrorMessage = result;
                        mResponse.IsSucess = false;
                    }
                }
                return mResponse;
            }
            catch (System.Net.WebException ex)
            {
                mResponse.IsSucess = false;
                if (ex.Status == System.Net.WebExceptionStatus.Timeout)
                {
                    mResponse.ErrorMessage = ex.Message;
                }
                else
                {
                    mResponse.ErrorMessage = ResourceMessage.connectionFail;
                }
                return mResponse;
            }

            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());

                mResponse.IsSucess = false;
                mResponse.ErrorMessage = ex.Message;
                return mResponse;
            }
        }

        /// <summary>
        /// Posts one UserSupportLog to UserSupportLog/SaveUserLog. A 200 body is parsed as a JSON
        /// string into Value; all other outcomes follow the same rules as SubmitLogFile.
        /// </summary>
        public async Task<Response> SaveUserLog(UserSupportLog userSupportLog)
        {
            Response mResponse = new Response();
            try
            {
                using (HttpClientFactory httpClientFactory = new HttpClientFactory(null, null, Common.Token))
                {
                    string jsonString = JsonConvert.SerializeObject(userSupportLog);

                    var httpResponse = await httpClientFactory.PostAsync("UserSupportLog/SaveUserLog", jsonString);

                    var result = httpResponse.Content.ReadAsStringAsync().Result;
                    if (httpResponse.StatusCode == System.Net.HttpStatusCode.OK)
                    {
                        mResponse.Value = JsonConvert.DeserializeObject<string>(result);
                        mResponse.IsSucess = true;
                    }
                    else if ((httpResponse.StatusCode == System.Net.HttpStatusCode.Forbidden)
                        || (httpResponse.StatusCode == System.Net.HttpStatusCode.InternalServerError)
                        || (httpResponse.StatusCode == System.Net.HttpStatusCode.Unauthorized))
                    {
                        mResponse.ErrorMessage = result;
                        mResponse.IsSucess = false;
                    }
                }
                return mResponse;
            }
            catch (System.Net.WebException ex)
            {
                mResponse.IsSucess = false;
                if (ex.Status == System.Net.WebExceptionStatus.Timeout)
                {
                    mResponse.ErrorMessage = ex.Message;
                }
                else
                {
                    mResponse.ErrorMessage = ResourceMessage.connectionFail;
                }
                return mResponse;
            }

            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());

                mResponse.IsSucess = false;
                mResponse.ErrorMessage = ex.Message;
                return mResponse;
            }
        }

        /// <summary>
        /// Requests a restore for userName from the export endpoint. Any 2xx status sets IsSucess
        /// and stores the body, parsed as a JSON string, in Value. Statuses 403, 500, 401 and 503
        /// mark failure but leave ErrorMessage unset, and other statuses keep the newly constructed
        /// Response. Connection errors and unexpected exceptions are shown to the user here instead
        /// of being placed in ErrorMessage.
        /// </summary>
        public async Task<Response> RestoreUserDatabase(string userName)
        {
            Response mResponse = new Response();

            try
            {
                using (HttpClientFactory httpClientFactory = new HttpClientFactory(null, null, Common.Token))
                {
                    HttpResponseMessage response = await httpClientFactory.GetAsync(string.Format("Export/RestoretUserDatabase/{0}", userName ));
                    var result = await response.Content.ReadAsStringAsync();
                    if (response.IsSuccessStatusCode)
                    {
                        mResponse.IsSucess = true;
                        mResponse.Value = JsonConvert.DeserializeObject<string>(result);
                    }
                    else if ((response.StatusCode == System.Net.HttpStatusCode.Forbidden)
                        || (response.StatusCode == System.Net.HttpStatusCode.InternalServerError)
                        || (response.StatusCode == System.Net.HttpStatusCode.Unauthorized))
                    {

                        mResponse.IsSucess = false;
                    }

                    else if (response.StatusCode == System.Net.HttpStatusCode.ServiceUnavailable)
                    {
                        mResponse.IsSucess = false;
                    }

                    
                    return mResponse;
                }
            }
            catch (System.Net.WebException ex)
            {
                mResponse.IsSucess = false;
                if (ex.Status == System.Net.WebExceptionStatus.Timeout)
                {
                    Common.DisplayInfoMessage(ResourceMessage.connectionFail);
                }
                else
                {
                    Common.DisplayErrorMessage(ResourceMessage.connectionFail);
                }
                return mResponse;
            }

            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                mResponse.IsSucess = false;
                Common.DisplayInfoMessage(ResourceMessage.connectionFail);
                return mResponse;
            }

        }

        /// <summary>
        /// Downloads the file at databaseUri into Value as a byte array. It uses a fresh WebClient
        /// rather than HttpClientFactory, so no token is attached by this code. new Uri throws for
        /// a null, relative or malformed string; the general catch logs that and shows
        /// connectionFail.
        /// </summary>
        public async Task<Response> DownloadDabaseFile(string databaseUri)
        {
            Response mResponse = new Response();

            try
            {
                using (var webClient = new System.Net.WebClient())
                {
                    webClient.DownloadProgressChanged += WebClient_DownloadProgressChanged;
                    webClient.DownloadDataCompleted += WebClient_DownloadDataCompleted;
                    var responseResult = await webClient.DownloadDataTaskAsync(new Uri(databaseUri));

                    // A zero-length body still passes this check, since only null is treated as
                    // failure.
                    if (responseResult != null)
                    {
                        mResponse.IsSucess = true;
                        mResponse.Value = responseResult;
                    }
                    else
                    {
                        mResponse.IsSucess = false;
                        mResponse.ErrorMessage = ResourceMessage.strDownloadingDbError;
                    }

                    return mResponse;
                }
            }
            catch (System.Net.WebException ex)
            {
                mResponse.IsSucess = false;
                if (ex.Status == System.Net.WebExceptionStatus.Timeout)
                {
                    Common.DisplayInfoMessage(ResourceMessage.connectionFail);
                }
                else
                {
                    Common.DisplayErrorMessage(ResourceMessage.connectionFail);
                }
                return mResponse;
            }

            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                mResponse.IsSucess = false;
                Common.DisplayInfoMessage(ResourceMessage.connectionFail);
                return mResponse;
            }

        }

        private void WebClient_DownloadDataCompleted(object sender, System.Net.DownloadDataCompletedEventArgs e)
        {

        }

        private void WebClient_DownloadProgressChanged(object sender, System.Net.DownloadProgressChangedEventArgs e)
        {

        }
    }
}
