/*
 * Sends GET requests to a list of license server base URLs in turn and deserializes the first
 * successful JSON reply into an ApiResult. SetUrls fills the list, and before each call Get moves
 * the address that answered last to the front so it is tried first. When no address answers with a
 * success status, or the list is empty, Get returns a 'NoResponse' ApiResult instead of throwing.
 */
using Newtonsoft.Json;
using NetGuardHelper.Models;
using System.Collections.Generic;
using System.Net.Http;
using System.Windows;

namespace NetGuardHelper.Services
{
    /// <remarks>
    /// the class contains classes and methods necessary to interrogate the license server
    /// </remarks>
    internal class HttpService
    {
        private static readonly List<string> ApiUrls = new List<string>();
        private static int lastWorkingAddress = 0;

        internal static void SetUrls(string addresses)
        {
            if(!string.IsNullOrEmpty(addresses))
            {
                // Addresses are separated by double underscores and each gets '/api/' appended, so
                // 'hostA__hostB' adds 'hostA/api/' and 'hostB/api/'. Repeated calls append to the
                // existing list.
                foreach (var address in addresses.Split(new string[] { "__" }, System.StringSplitOptions.RemoveEmptyEntries))
                    ApiUrls.Add(address + "/api/");
            }
        }
        internal static async System.Threading.Tasks.Task<ApiResult?> Get(string path)
        {
            //ustawiam jawnie uzywany protokol w zaleznosci od uzytej wersji .NET (tylko wymagane tls1.2 i wiecej)
            System.Net.ServicePointManager.SecurityProtocol = System.Net.SecurityProtocolType.Tls12;

            // With [A, B, C], if B answered last time (index 1), the list becomes [B, A, C]. B
            // then answers at index 0, the stored index resets to 0, and later calls leave the
            // order alone.
            if (lastWorkingAddress != 0)
            {
                //zapamiętany działajacy na podstawie poprzedniego wykonania - zamienam z pierwszym
                string tmp = ApiUrls[0];
                ApiUrls[0] = ApiUrls[lastWorkingAddress];
                ApiUrls[lastWorkingAddress] = tmp;
            }

            using (HttpClient client = new HttpClient())
            {
                for (int nUrl=0; nUrl < ApiUrls.Count; nUrl++)
                {
                    try
                    {

                        string url = ApiUrls[nUrl] + path;
                        HttpResponseMessage response = await client.GetAsync(url);
                        // A non-success status or any exception moves on to the next address, and
                        // the error is not passed to the caller.
                        if (response.IsSuccessStatusCode)
                        {
                            lastWorkingAddress = nUrl;
                            return JsonConvert.DeserializeObject<ApiResult>(await response.Content.ReadAsStringAsync());
                        }
                    }
                    catch (System.Exception)
                    {
                    }
                }
            }
            return new ApiResult("NoResponse", "Brak polaczenia z serwerem NetGuard");
        }
    }
}
