using NetGuardClient.Enums;
using NetGuardClient.RequestResult;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading.Tasks;

namespace NetGuardClient.Services
{
	/// <summary>
	/// Serwis służący do komunikacji serwerem, ogólne metody dostępu 
	/// </summary>
	public class HttpService
	{
		// wersja api, zmieniana dopiero w przypadku zmian w strukturze komunikatów (nowych/usuniętych pól)
		private const string cApiVersion = "v3";

		// przechowuje adresy, na które będą wysłane żądania
		private static readonly List<string> ApiUrls = new List<string>();

		// index aktualnie używanego adresu, pomocne przy dynamicznie zmiennym adresie (wszystkie pod rząd nie respondują)
		private static int lastWorkingAddress = 0;

		/// <summary>
		///  Pobiera adresy rozdzielone znakiem nowej linii
		/// </summary>
		/// <returns></returns>
		internal static string GetAdresses()
		{
			var addresses = "";
			foreach (var addr in ApiUrls)
			{
				// The addresses are joined by new lines, with no trailing separator.
				if (addresses != "") addresses += Environment.NewLine;
				addresses += addr;
			}
			return addresses;
		}

		/// <summary>
		/// Pobiera adres, który ostatnio rzeczywiście odpowiedział
		/// </summary>
		/// <returns></returns>
		public static string GetLastWorkingAddress() =>
					(ApiUrls.Count > lastWorkingAddress && ApiUrls.Count > 0)
					? ApiUrls[lastWorkingAddress] : string.Empty;

		/// <summary>
		/// Zapisuje adresy rozdzielone __
		/// </summary>
		/// <param name="addresses"></param>
		internal static void SetUrls(string addresses)
		{
			// Each call replaces the whole list instead of adding to it.
			ApiUrls.Clear();
			if (!string.IsNullOrEmpty(addresses))
			{
				// For example, "a__b" becomes "a/api/v3/" and "b/api/v3/".
				foreach (var item in addresses.Split(new string [] { "__"}, StringSplitOptions.RemoveEmptyEntries))
					ApiUrls.Add(item + "/api/" + cApiVersion + "/");
			}
		}

		// adres i port proxy
		private static string proxyIp = "";
		private static string proxyPort = "";

		/// <summary>
		/// Zapisuje adres i port proxy
		/// </summary>
		/// <param name="ip"></param>
		/// <param name="port"></param>
		internal static void SetProxy(string ip, string port)
		{
			proxyIp = ip;
			proxyPort = port;
		}

		/// <summary>
		/// Metoda wykonujaca żądanie do serwera i zwraca odpowiedni typ odpowiedz
		/// </summary>
		/// <typeparam name="T"></typeparam>
		/// <param name="action"></param>
		/// <param name="requestJson"></param>
		/// <param name="timeout"></param>
		/// <returns></returns>
		internal static async Task<T> Post<T>(string action, string requestJson, int timeout) where T : ApiResult
		{
			using (var httpClientHandler = new HttpClientHandler())
			{
				httpClientHandler.ServerCertificateCustomValidationCallback = CertificateValidationCallBack;

				// ustawienie używanego rodzaju protokołu bezpieczeństwa
				ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;

				// parametry proxy tylko jak są stringi
				if (!string.IsNullOrEmpty(proxyIp) && !string.IsNullOrEmpty(proxyPort))
				{
					WebProxy webProxy = new WebProxy(new Uri("http://" + proxyIp + ":" + proxyPort));
					httpClientHandler.Proxy = webProxy;
				}

				// wykonanie klienta, z uwzględosnieniem proxy
				using (var client = new HttpClient(httpClientHandler))
				{
					// A zero or negative timeout falls back to 10 seconds.
					if (timeout < 1)
						timeout = 10; // domyślny timeout 10s

					client.Timeout = TimeSpan.FromSeconds(timeout);

					// The addresses are tried in order. A non-success status or an exception moves
					// on to the next one.
					for (int i = 0; i < ApiUrls.Count; i++)
					{
						try
						{
							string requestUri = $"{ApiUrls[i]}{action}";

							var httpResponse = await client.PostAsync(requestUri,
								new StringContent(requestJson, Encoding.UTF8, "application/json"));

							if (httpResponse.IsSuccessStatusCode)
							{
								// The responding address is swapped to index 0 so the next call
								// tries it first. After this block lastWorkingAddress is always 0.
								lastWorkingAddress = i;
								if (lastWorkingAddress != 0)
								{   
									// reorder ApiURLs. LastWorking address first.
									var addresTemp = ApiUrls[0];
									ApiUrls[0] = ApiUrls[lastWorkingAddress];
									ApiUrls[lastWorkingAddress] = addresTemp;
									lastWorkingAddress = 0;
								}

								return JsonConvert.DeserializeObject<T>(
									await httpResponse.Content.ReadAsStringAsync());
							}

							// kod != 200 wraca, w granicach ApiURLs manewruj a
						}
						catch (Exception)
						{
							// error, zapewne brak połączenia z internetem lub błąd po stronie serwera
							// manewrujemy w granicach ApiUrls
						}
					}
					// When every address fails, or the list is empty, a NO_RESPONSE result is
					// round-tripped through JSON so it can be returned as T.
					return JsonConvert.DeserializeObject<T>(
						JsonConvert.SerializeObject(new ApiResult(StatusEnum.NO_RESPONSE, MessageEnum.cNoResponse)));
				}
			}
		}

		/// <summary>
		/// Weryfikacja certyfikatu
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="certificate"></param>
		/// <param name="chain"></param>
		/// <param name="sslPolicyErrors"></param>
		/// <returns></returns>
		private static bool CertificateValidationCallBack(object sender, X509Certificate certificate,
			X509Chain chain, SslPolicyErrors sslPolicyErrors)
		{
			// powrot od razu bez zmeczenia procesora
			if (sslPolicyErrors == SslPolicyErrors.None)
				return true;

			// dany certyfikat nie został wystawiony przez za ufany urząd certyfikacji lub poprawny w 100%
			if (sslPolicyErrors == SslPolicyErrors.RemoteCertificateChainErrors)
			{
				// A chain-only error is accepted only when every reported chain status is NoError.
				// Any other policy error falls through to false.
				if (chain != null && chain.ChainStatus != null)
				{
					// weryfikacja chaina - wszystko musi być w porządku
					foreach (X509ChainStatus status in chain.ChainStatus)
					{
						if (certificate.Subject == certificate.Issuer)
						{
							// most likely a self signed cert!
							if (status.Status == X509ChainStatusFlags.UntrustedRoot)
							{
								// self-signed-certy (certyfikaty wystawione przez siebie samego) spoza zaufanych nie są dozwolone
								return false;
							}
						}
						// liczy się tylko NoError aby wszystko bylo OK
						if (status.Status != X509ChainStatusFlags.NoError)
						{
							// w pozostałych przypadków zgłaszamy błąd
							return false;
						}
					}
				}

				// zwracamy dobry wynik jak wszystko jest ok
				return chain != null && chain.ChainStatus != null;
			}

			// nie przewidziane błędy -> brak połączenia
			return false;
		}
	}
}
