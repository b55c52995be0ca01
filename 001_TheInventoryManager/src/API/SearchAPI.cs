/*
 * Searches address data on the server by a search type and a search text, and wraps either the
 * result list or the server's error text in a Response.
 */
using System;
using Newtonsoft.Json;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using TheInventoryManager.Domain.Server;
using TheInventoryManager.Resource;
using TheInventoryManager.Utility;
using static TheInventoryManager.Resource.ResourceMessage;

namespace TheInventoryManager.API
{
    public class SearchAPI
    {
        /// <summary>
        /// Both arguments become path segments as given, so "type1" and "abc" request
        /// "Address/GetAddressData/type1/abc"; a 2xx reply places a List of AddressData in Value.
        /// </summary>
        public async Task<Response> GetAddressData(string searchType, string searchText)
        {
            Response mResponse = new Response();
            try
            {
                using (HttpClientFactory hcf = new HttpClientFactory(null, null, Common.Token))
                {
                    HttpResponseMessage response = await hcf.GetAsync(string.Format("Address/GetAddressData/{0}/{1}", searchType, searchText));
                    string content = await response.Content.ReadAsStringAsync();
                    if (response.IsSuccessStatusCode)
                    {
                        mResponse.IsSucess = true;
                        mResponse.Value = Newtonsoft.Json.JsonConvert.DeserializeObject<System.Collections.Generic.List<AddressData>>(content);

                    }
                    else if (response.StatusCode == System.Net.HttpStatusCode.Forbidden || response.StatusCode == System.Net.HttpStatusCode.InternalServerError || response.StatusCode == System.Net.HttpStatusCode.Unauthorized)
                    {
                        mResponse.IsSucess = false;
                        // Error bodies are parsed as JSON strings; a body that is not one throws,
                        // and the general catch replaces the message with connectionFail.
                        mResponse.ErrorMessage = Newtonsoft.Json.JsonConvert.DeserializeObject<string>(content);
                    }
                    else if (response.StatusCode == System.Net.HttpStatusCode.ServiceUnavailable || response.StatusCode == System.Net.HttpStatusCode.NotFound)
                    {
                        // 404 is grouped with 503 here and gets the same parsing of the body into
                        // ErrorMessage.
                        mResponse.IsSucess = false;
                        mResponse.ErrorMessage = Newtonsoft.Json.JsonConvert.DeserializeObject<string>(content);
                    }
                    // Any other status returns the Response as constructed.
                    return mResponse;
                }
            }
            catch (WebException wEx)
            {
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
                // Catches parse errors and other failures, logs them through FileManager and
                // reports connectionFail.
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                mResponse.IsSucess = false;
                mResponse.ErrorMessage = connectionFail;
                return mResponse;
            }
        }
    }
}
