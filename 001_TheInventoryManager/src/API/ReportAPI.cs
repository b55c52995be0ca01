/*
 * Fetches the user options stored for one account number and wraps them in a Response. Errors set
 * only IsSucess to false and are shown to the user through Common, leaving ErrorMessage unset.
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
    public class ReportAPI
    {
        /// <summary>
        /// Requests a route with a literal AccountNumber segment, so accountNumber 42 gives
        /// "Reports/GetUserOptionsByAccountNumber/AccountNumber/42", and places a List of
        /// Domain.Database.UserOptions in Value on a 2xx status.
        /// </summary>
        public async Task<Response> GetUserOptionsByAccountNumber(int accountNumber)
        {
            Response mResponse = new Response();
            try
            {
                using (HttpClientFactory hcf = new HttpClientFactory(null, null, Common.Token))
                {
                    HttpResponseMessage response = await hcf.GetAsync(string.Format("Reports/GetUserOptionsByAccountNumber/AccountNumber/{0}", accountNumber));
                    string content = await response.Content.ReadAsStringAsync();
                    if (response.IsSuccessStatusCode)
                    {
                        mResponse.IsSucess = true;
                        mResponse.Value = Newtonsoft.Json.JsonConvert.DeserializeObject<System.Collections.Generic.List<TheInventoryManager.Domain.Database.UserOptions>>(content);
                    }
                    else if (response.StatusCode == System.Net.HttpStatusCode.Forbidden || response.StatusCode == System.Net.HttpStatusCode.InternalServerError || response.StatusCode == System.Net.HttpStatusCode.Unauthorized)
                    {
                        mResponse.IsSucess = false;
                    }
                    else if (response.StatusCode == System.Net.HttpStatusCode.ServiceUnavailable)
                    {
                        mResponse.IsSucess = false;
                    }
                    // Statuses matched by no branch, such as 404, return the Response without
                    // IsSucess being set here.
                    return mResponse;
                }
            }
            catch (WebException wEx)
            {
                mResponse.IsSucess = false;
                if (wEx.Status == WebExceptionStatus.Timeout)
                {
                    Common.DisplayInfoMessage(ResourceMessage.connectionFail);
                    // Only the timeout branch returns inside the catch; the other WebException
                    // case and the general catch fall through to the final return.
                    return mResponse;
                }
                else
                {
                    Common.DisplayErrorMessage(ResourceMessage.connectionFail);
                }
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                mResponse.IsSucess = false;
                // Unexpected exceptions are logged and shown as an information message, not an
                // error message.
                Common.DisplayInfoMessage(ResourceMessage.connectionFail);
            }

            return mResponse;
        }
    }
}
