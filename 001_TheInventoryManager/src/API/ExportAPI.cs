/*
 * Posts export requests, photo exports and video uploads to the server as JSON bodies and reports
 * the outcome. Each method serializes its argument with JsonConvert and posts it through a new
 * HttpClientFactory built with Common.Token. Only an exact 200 OK counts as success. ExportReport
 * returns a bare integer and shows network errors to the user itself, while the other two return a
 * Response and leave any display to the caller.
 */
using System;
using Newtonsoft.Json;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using TheInventoryManager.Domain.Server;
using TheInventoryManager.Resource;
using TheInventoryManager.Utility;

namespace TheInventoryManager.API
{
    public class ExportAPI
    {
        /// <summary>
        /// Returns the integer the server sends back for the export; 0 comes back for a non-OK
        /// status, a network error or any other exception, so a server result of 0 looks the same
        /// as a failure.
        /// </summary>
        public async Task<int> ExportReport(Export mExport)
        {
            int mResponseResult = 0;
            try
            {
                using (HttpClientFactory hcf = new HttpClientFactory(null, null, Common.Token))
                {
                    string jsonString = JsonConvert.SerializeObject(mExport);
                    HttpResponseMessage response = await hcf.PostAsync("Export/ExportReport", jsonString);
                    string content = await response.Content.ReadAsStringAsync();
                    if (response.StatusCode == System.Net.HttpStatusCode.OK)
                    {
                        // A 200 body that is not a JSON integer throws here and is turned into 0
                        // by the final catch.
                        mResponseResult = Newtonsoft.Json.JsonConvert.DeserializeObject<int>(content);
                    }
                }
                return mResponseResult;
            }
            catch (WebException wEx)
            {
                if (wEx.Status == WebExceptionStatus.Timeout)
                {
                    Common.DisplayInfoMessage(ResourceMessage.connectionFail);
                }
                else
                {
                    Common.DisplayErrorMessage(ResourceMessage.connectionFail);
                }
                return mResponseResult;
            }
            catch
            {
                // This catch takes every remaining exception and returns 0 with no message shown
                // and no log entry written.
                mResponseResult = 0;
                return mResponseResult;
            }
        }

        /// <summary>
        /// Exports a photo and returns the server's string in Value when the status is exactly 200
        /// OK.
        /// </summary>
        public async Task<Response> ExportPhoto(ExportPhoto exportPhoto)
        {
            Response mResponse = new Response();
            try
            {
                using (HttpClientFactory hcf = new HttpClientFactory(null, null, Common.Token))
                {
                    string jsonString = JsonConvert.SerializeObject(exportPhoto);
                    HttpResponseMessage response = await hcf.PostAsync("Export/ExportPhoto", jsonString);
                    string content = await response.Content.ReadAsStringAsync();
                    if (response.StatusCode == System.Net.HttpStatusCode.OK)
                    {
                        mResponse.Value = Newtonsoft.Json.JsonConvert.DeserializeObject<string>(content);
                        mResponse.IsSucess = true;
                    }
                    else if (response.StatusCode == System.Net.HttpStatusCode.Forbidden || response.StatusCode == System.Net.HttpStatusCode.InternalServerError || response.StatusCode == System.Net.HttpStatusCode.Unauthorized)
                    {
                        mResponse.IsSucess = false;
                        // The error body must be a JSON string; anything else throws and reaches
                        // the final catch, which returns IsSucess false with no ErrorMessage.
                        mResponse.ErrorMessage = Newtonsoft.Json.JsonConvert.DeserializeObject<string>(content);
                    }

                }
                // Statuses other than 200, 401, 403 and 500 return the Response as constructed.
                return mResponse;
            }
            catch (WebException wEx)
            {
                mResponse.IsSucess = false;
                if (wEx.Status == WebExceptionStatus.Timeout)
                {
                    mResponse.ErrorMessage = ResourceMessage.connectionFail;
                }
                else
                {
                    mResponse.ErrorMessage = ResourceMessage.connectionFail;
                }
                return mResponse;
            }
            catch
            {
                // ErrorMessage is left unset here, so callers reading it on failure must allow for
                // that.
                mResponse.IsSucess = false;
                return mResponse;
            }
        }

        /// <summary>
        /// Uploads a video with the same flow as ExportPhoto; it differs in the route and in its
        /// final catch, which logs the exception and sets connectionFail.
        /// </summary>
        public async Task<Response> UploadVideo(UploadVideo uploadVideo)
        {
            Response mResponse = new Response();
            try
            {
                using (HttpClientFactory hcf = new HttpClientFactory(null, null, Common.Token))
                {
                    string jsonString = JsonConvert.SerializeObject(uploadVideo);
                    HttpResponseMessage response = await hcf.PostAsync("Export/UploadVideo", jsonString);
                    string content = await response.Content.ReadAsStringAsync();
                    if (response.StatusCode == System.Net.HttpStatusCode.OK)
                    {
                        mResponse.Value = Newtonsoft.Json.JsonConvert.DeserializeObject<string>(content);
                        mResponse.IsSucess = true;
                    }
                    else if (response.StatusCode == System.Net.HttpStatusCode.Forbidden || response.StatusCode == System.Net.HttpStatusCode.InternalServerError || response.StatusCode == System.Net.HttpStatusCode.Unauthorized)
                    {
                        mResponse.IsSucess = false;
                        mResponse.ErrorMessage = Newtonsoft.Json.JsonConvert.DeserializeObject<string>(content);
                    }

                }
                return mResponse;
            }
            catch (WebException wEx)
            {
                mResponse.IsSucess = false;
                if (wEx.Status == WebExceptionStatus.Timeout)
                {
                    mResponse.ErrorMessage = ResourceMessage.connectionFail;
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
                mResponse.ErrorMessage = ResourceMessage.connectionFail;
                return mResponse;
            }
        }
    }
}
