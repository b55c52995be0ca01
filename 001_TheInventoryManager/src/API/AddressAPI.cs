/*
 * Wraps three authenticated GET calls to the server and turns each reply into a Response carrying
 * IsSucess, a deserialized Value or an ErrorMessage. Each method builds a relative route with
 * string.Format and sends it through a new HttpClientFactory. That factory is created with
 * Common.Token and disposed when the using block ends. The method reads the body as text and then
 * picks a branch from the HTTP status. Exceptions do not escape: the catches report the shared
 * connectionFail text from ResourceMessage, logging through FileManager where they call it, and
 * callers check IsSucess before casting Value to the type the method deserialized.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using TheInventoryManager.Domain.Server;
using TheInventoryManager.Resource;
using TheInventoryManager.Utility;
using static TheInventoryManager.Resource.ResourceMessage;

namespace TheInventoryManager.API
{
    public class AddressAPI
    {
        /// <summary>
        /// Asks the server for the download data of one inventory and, on any 2xx status, places an
        /// InventoryDownloadBase in Value; for example inventoryId 12 requests
        /// "Address/GetInventoryDownload/12".
        /// </summary>
        public async Task<Response> GetInventoryDownload(Int32 inventoryId)
        {
            Response mResponse = new Response();
            try
            {
                using (HttpClientFactory hcf = new HttpClientFactory(null, null, Common.Token))
                {
                    HttpResponseMessage response = await hcf.GetAsync(string.Format("Address/GetInventoryDownload/{0}", inventoryId));
                    // The body is read before the status is tested so that the error branches can
                    // pass the server's text on.
                    string content = await response.Content.ReadAsStringAsync();
                    if (response.IsSuccessStatusCode)
                    {
                        mResponse.IsSucess = true;
                        // A JSON parse failure here throws and is handled by the general catch
                        // below, which replaces the result with connectionFail.
                        mResponse.Value = Newtonsoft.Json.JsonConvert.DeserializeObject<InventoryDownloadBase>(content);
                    }
                    else if (response.StatusCode == System.Net.HttpStatusCode.Forbidden || response.StatusCode == System.Net.HttpStatusCode.InternalServerError || response.StatusCode == System.Net.HttpStatusCode.Unauthorized)
                    {
                        // Here and in the 503 branch the raw body is stored without being parsed
                        // as a JSON string, so any quotes the server sends stay in ErrorMessage.
                        mResponse.IsSucess = false;
                        mResponse.ErrorMessage = content;
                    }
                    else if (response.StatusCode == System.Net.HttpStatusCode.ServiceUnavailable)
                    {
                        mResponse.IsSucess = false;
                        mResponse.ErrorMessage = content;
                    }
                    // Statuses matched by no branch, such as 404, return the Response as it was
                    // constructed, with neither Value nor ErrorMessage set here.
                    return mResponse;
                }
            }
            catch (WebException wEx)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + wEx.ToString());
                mResponse.IsSucess = false;
                if (wEx.Status == WebExceptionStatus.Timeout)
                {
                    mResponse.ErrorMessage = connectionFail;
                }
                else
                {
                    mResponse.ErrorMessage = connectionFail;
                }
                return mResponse;
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                mResponse.IsSucess = false;
                mResponse.ErrorMessage = connectionFail;
                return mResponse;
            }
        }

        /// <summary>
        /// Fetches a photo's data as a string in Value, routed under Dictionary rather than
        /// Address; a null inventoryId formats as an empty segment, so id 5 with null gives
        /// "Dictionary/GetPhotoByIdandInventoryId/5/".
        /// </summary>
        public async Task<Response> GetPhotoByIdandInventoryId(int id, int? inventoryId)
        {
            Response mResponse = new Response();
            try
            {
                using (HttpClientFactory hcf = new HttpClientFactory(null, null, Common.Token))
                {
                    HttpResponseMessage response = await hcf.GetAsync(string.Format("Dictionary/GetPhotoByIdandInventoryId/{0}/{1}", id, inventoryId));
                    string content = await response.Content.ReadAsStringAsync();
                    if (response.IsSuccessStatusCode)
                    {
                        mResponse.IsSucess = true;
                        mResponse.Value = Newtonsoft.Json.JsonConvert.DeserializeObject<string>(content);
                    }
                    else if (response.StatusCode == System.Net.HttpStatusCode.Forbidden || response.StatusCode == System.Net.HttpStatusCode.InternalServerError || response.StatusCode == System.Net.HttpStatusCode.Unauthorized)
                    {
                        mResponse.IsSucess = false;
                        mResponse.ErrorMessage = content;
                    }
                    else if (response.StatusCode == System.Net.HttpStatusCode.ServiceUnavailable)
                    {
                        mResponse.IsSucess = false;
                        mResponse.ErrorMessage = content;
                    }
                    return mResponse;
                }
            }
            catch (WebException wEx)
            {
                // This WebException path sets the error without writing to the log, unlike the
                // other two methods in this class.
                mResponse.IsSucess = false;
                if (wEx.Status == WebExceptionStatus.Timeout)
                {
                    mResponse.ErrorMessage = connectionFail;
                }
                else
                {
                    mResponse.ErrorMessage = connectionFail;
                }
                return mResponse;
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                mResponse.IsSucess = false;
                mResponse.ErrorMessage = connectionFail;
                return mResponse;
            }
        }

        /// <summary>
        /// Lists tenant comments for one inventory and report type as a List of
        /// TenantApprovalTenantComments; reportType is placed in the path as given, so 7 and "In"
        /// produce "Address/GetTenantCommentsList/7/In".
        /// </summary>
        public async Task<Response> GetTenantCommentsList(Int32 inventoryId, string reportType)
        {
            Response mResponse = new Response();
            try
            {
                using (HttpClientFactory hcf = new HttpClientFactory(null, null, Common.Token))
                {
                    HttpResponseMessage response = await hcf.GetAsync(string.Format("Address/GetTenantCommentsList/{0}/{1}", inventoryId, reportType));
                    string content = await response.Content.ReadAsStringAsync();
                    if (response.IsSuccessStatusCode)
                    {
                        mResponse.IsSucess = true;
                        // A body of JSON null deserializes to a null list while IsSucess is still
                        // true, so callers should handle both null and an empty list.
                        mResponse.Value = Newtonsoft.Json.JsonConvert.DeserializeObject<System.Collections.Generic.List<TenantApprovalTenantComments>>(content);
                    }
                    else if (response.StatusCode == System.Net.HttpStatusCode.Forbidden || response.StatusCode == System.Net.HttpStatusCode.InternalServerError || response.StatusCode == System.Net.HttpStatusCode.Unauthorized)
                    {
                        mResponse.IsSucess = false;
                        mResponse.ErrorMessage = content;
                    }
                    else if (response.StatusCode == System.Net.HttpStatusCode.ServiceUnavailable)
                    {
                        mResponse.IsSucess = false;
                        mResponse.ErrorMessage = content;
                    }
                    return mResponse;
                }
            }
            catch (WebException wEx)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + wEx.ToString());
                mResponse.IsSucess = false;
                if (wEx.Status == WebExceptionStatus.Timeout)
                {
                    mResponse.ErrorMessage = connectionFail;
                }
                else
                {
                    mResponse.ErrorMessage = connectionFail;
                }
                return mResponse;
            }
            catch (Exception ex)
            {
                // Reached by anything else, including parse errors from the success branch; the
                // full exception text is logged and connectionFail is reported.
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                mResponse.IsSucess = false;
                mResponse.ErrorMessage = connectionFail;
                return mResponse;
            }
        }
    }
}
