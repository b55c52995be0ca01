/*
 * Logs a user in through Authentication/Login and turns the HTTP outcome into a Response. The
 * request is built with no token and carries the device id as a request header. The trimmed
 * username and the untrimmed password are URL-encoded into the query string, and the login flag is
 * formatted as True or False.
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
    public class UserAPI
    {
        /// <summary>
        /// Status 200 yields a LoginUser in Value. 404 uses the local strNotFound text; every other
        /// status puts the body, parsed as a JSON string, into ErrorMessage. A null Username throws
        /// at Trim, which reaches the general catch, is logged and comes back as connectionFail; so
        /// does any throw while deserializing an error body.
        /// </summary>
        public async Task<Response> Authentication(string Username,string password,bool isLogin,string deviceId)
        {
            Response mResponse = new Response();

            try
            {
                using (HttpClientFactory httpClientFactory = new HttpClientFactory(null, null, null))
                {
                    httpClientFactory.client.DefaultRequestHeaders.Add("deviceId", deviceId);
                    HttpResponseMessage response = await httpClientFactory
                        .GetAsync(string.Format("Authentication/Login?userName={0}&password={1}&isLogin={2}",
                        System.Net.WebUtility.UrlEncode(Username.Trim()), System.Net.WebUtility.UrlEncode(password), isLogin));

                    var result = await response.Content.ReadAsStringAsync();
                    if (response.StatusCode == System.Net.HttpStatusCode.OK)
                    {
                        mResponse.Value = JsonConvert.DeserializeObject<LoginUser>(result);
                        mResponse.IsSucess = true;
                    }
                    else if ( response.StatusCode == System.Net.HttpStatusCode.Forbidden
                        || response.StatusCode == System.Net.HttpStatusCode.InternalServerError
                        || response.StatusCode == System.Net.HttpStatusCode.Unauthorized)
                    {
                        // The error body is parsed as a JSON string here, whereas the SupportAPI
                        // submit methods keep it raw.
                        mResponse.ErrorMessage= JsonConvert.DeserializeObject<string>(result); 
                        mResponse.IsSucess = false;
                    }
                    else if(response.StatusCode == System.Net.HttpStatusCode.NotFound)
                    {
                        mResponse.ErrorMessage = ResourceMessage.strNotFound;
                        mResponse.IsSucess = false;
                    }
                    else
                    {
                        mResponse.ErrorMessage = JsonConvert.DeserializeObject<string>(result);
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
