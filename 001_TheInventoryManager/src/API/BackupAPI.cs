/*
 * Sends dictionary backups to the server and reads dictionary headers and records back, returning
 * plain values rather than a Response wrapper. Each call uses a new HttpClientFactory built with
 * Common.Token. Failures are shown to the user directly through Common.DisplayErrorMessage or
 * DisplayInfoMessage instead of being returned. Callers therefore get false, an empty object or
 * null on failure and receive no error text.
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
    public class BackupAPI
    {
        /// <summary>
        /// Serializes the backup to JSON, posts it, and returns the server's own boolean; only an
        /// exact 200 OK is parsed, so 201 or 204 leave the result false.
        /// </summary>
        public async Task<Boolean> BackupDictionary(BackupDictionary backupDictionary)
        {
            Boolean mResponse = false;
            try
            {
                using (HttpClientFactory hcf = new HttpClientFactory(null, null, Common.Token))
                {
                    string jsonString = JsonConvert.SerializeObject(backupDictionary);
                    HttpResponseMessage response = await hcf.PostAsync("Dictionary/BackupDictionary", jsonString);
                    string content = await response.Content.ReadAsStringAsync();
                    if (response.StatusCode == System.Net.HttpStatusCode.OK)
                    {
                        mResponse = Newtonsoft.Json.JsonConvert.DeserializeObject<Boolean>(content);
                    }
                    else if (response.StatusCode == System.Net.HttpStatusCode.Forbidden || response.StatusCode == System.Net.HttpStatusCode.InternalServerError || response.StatusCode == System.Net.HttpStatusCode.Unauthorized)
                    {
                        // The error body is parsed as a JSON string before display; if it is not
                        // one, the parse throws and the general catch shows connectionFail
                        // instead.
                        Common.DisplayErrorMessage(Newtonsoft.Json.JsonConvert.DeserializeObject<String>(content));
                    }
                }
                // The return sits after the using block, so the client is disposed before the
                // result is handed back.
                return mResponse;
            }
            catch (WebException wEx)
            {
                mResponse = false;
                if (wEx.Status == WebExceptionStatus.Timeout)
                {
                    Common.DisplayErrorMessage(ResourceMessage.connectionFail);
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
                mResponse = false;
                Common.DisplayErrorMessage(ResourceMessage.connectionFail);
                return mResponse;
            }
        }

        /// <summary>
        /// Returns the dictionary headers. A non-success status and a WebException both return the
        /// empty list created above, while any other exception returns null, so callers need to
        /// test for both.
        /// </summary>
        public async Task<System.Collections.Generic.List<DictionaryHeader>> GetDictionaryList()
        {
            System.Collections.Generic.List<DictionaryHeader> mResponse = new System.Collections.Generic.List<DictionaryHeader>();
            try
            {
                using (HttpClientFactory hcf = new HttpClientFactory(null, null, Common.Token))
                {
                    HttpResponseMessage response = await hcf.GetAsync(string.Format("Dictionary/GetDictionaryList"));
                    string content = await response.Content.ReadAsStringAsync();
                    if (response.IsSuccessStatusCode)
                    {
                        mResponse = Newtonsoft.Json.JsonConvert.DeserializeObject<System.Collections.Generic.List<DictionaryHeader>>(content);
                    }
                    return mResponse;
                }
            }
            catch (WebException wEx)
            {
                // A timeout is shown as an information message and other network errors as an
                // error message, both with connectionFail.
                if (wEx.Status == WebExceptionStatus.Timeout)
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
                mResponse = null;
                Common.DisplayErrorMessage(ResourceMessage.connectionFail);
                return mResponse;
            }
        }

        /// <summary>
        /// Loads the records of one dictionary, for example dictionaryId 3 requests
        /// "Dictionary/GetRecordsByDictionaryId/3"; its failure cases mirror GetDictionaryList,
        /// returning a new empty DictionaryData or null.
        /// </summary>
        public async Task<DictionaryData> GetRecordsByDictionaryId(int dictionaryId)
        {
            DictionaryData mResponse = new DictionaryData();
            try
            {
                using (HttpClientFactory hcf = new HttpClientFactory(null, null, Common.Token))
                {
                    HttpResponseMessage response = await hcf.GetAsync(string.Format("Dictionary/GetRecordsByDictionaryId/{0}", dictionaryId));
                    string content = await response.Content.ReadAsStringAsync();
                    if (response.IsSuccessStatusCode)
                    {
                        mResponse = Newtonsoft.Json.JsonConvert.DeserializeObject<DictionaryData>(content);
                    }
                    return mResponse;
                }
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
                return mResponse;
            }
            catch (Exception ex)
            {
                FileManager.SaveLog(Environment.NewLine + " [Error] " + ex.ToString());
                // Setting null here is what separates an unexpected failure from a network
                // failure, which keeps the empty instance.
                mResponse = null;
                Common.DisplayErrorMessage(ResourceMessage.connectionFail);
                return mResponse;
            }
        }
    }
}
