// Stand-in for the NetGuard licence server, which can't be had here. It answers the client's
// POST {address}/api/v3/{Action} with the client's own result classes and always refuses a
// licence: it holds none, registers none and grants no session.
// Usage: NetGuardServer <url> [--offline-minutes N] [--auth-interval-minutes N]
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.IO;
using System.Net;
using System.Text;
using NetGuardClient.Enums;
using NetGuardClient.Extensions;
using NetGuardClient.RequestResult;
using Newtonsoft.Json;

namespace NetGuardServer {
	public static class Program {

		public static void Main(string[] args) {
			string prefix = args[0].EndsWith("/") ? args[0] : args[0] + "/";
			double offlineMinutes = GetOption(args, "--offline-minutes", 60);
			int authIntervalMinutes = (int) GetOption(args, "--auth-interval-minutes", 5);

			ApiResult MissingLicense(StatusEnum status) => new ApiResult(status, MessageEnum.cMissingLicense);

			// akcja -> typ żądania i odpowiedź na nie
			var actions = new Dictionary<string, Tuple<Type, Func<HttpListenerRequest, ApiResult>>> {
				["TestConnection"] = Handler<TestConnectionRequest>(request => new TestConnectionResult {
					Status = StatusEnum.PING, Message = MessageEnum.cNone, ServerAddress = request.Url.GetLeftPart(UriPartial.Authority)
				}),
				["GetClientConfig"] = Handler<GetClientConfigRequest>(request => new GetClientConfigResult {
					Status = StatusEnum.OK, Message = MessageEnum.cNone, OfflineMinutes = offlineMinutes, AuthIntervalMinutes = authIntervalMinutes
				}),
				["Register"] = Handler<RegisterRequest>(request => new ApiResult(StatusEnum.ERROR, MessageEnum.cBadLicenseKeyOrProduct)),
				["Login"] = Handler<LoginRequest>(request => MissingLicense(StatusEnum.ERROR)),
				["OfflineWork"] = Handler<OfflineWorkRequest>(request => MissingLicense(StatusEnum.ERROR)),
				["Unregister"] = Handler<UnregisterRequest>(request => MissingLicense(StatusEnum.MISSING_LICENSE)),
				["Logout"] = Handler<LogoutRequest>(request => MissingLicense(StatusEnum.MISSING_LICENSE)),
				["GetSessions"] = Handler<GetSessionsRequest>(request => MissingLicense(StatusEnum.ERROR)),
				["GetLicenses"] = Handler<GetLicensesRequest>(request => MissingLicense(StatusEnum.ERROR)),
				["KillSessions"] = Handler<KillSessionsRequest>(request => MissingLicense(StatusEnum.ERROR)),
				["UnregisterLicenses"] = Handler<UnregisterLicensesRequest>(request => MissingLicense(StatusEnum.ERROR)),
			};

			var listener = new HttpListener();
			listener.Prefixes.Add(prefix);
			listener.Start();
			Console.WriteLine($"NetGuard stand-in listening on {prefix}");

			while (true) {
				HttpListenerContext context = listener.GetContext();
				string path = context.Request.Url.AbsolutePath;
				string action = path.StartsWith("/api/v3/") ? path.Substring("/api/v3/".Length) : path;

				if (!actions.TryGetValue(action, out var handler)) {
					context.Response.StatusCode = 404;
					context.Response.Close();
					Console.WriteLine($"{action}: 404");
					continue;
				}

				string body = new StreamReader(context.Request.InputStream, Encoding.UTF8).ReadToEnd();
				ApiResult result = IsValid(body, handler.Item1) ? handler.Item2(context.Request) : new ApiResult(StatusEnum.ERROR, MessageEnum.cArgumentError);

				byte[] answer = Encoding.UTF8.GetBytes(result.AsJson());
				context.Response.ContentType = "application/json";
				context.Response.OutputStream.Write(answer, 0, answer.Length);
				context.Response.Close();
				Console.WriteLine($"{action}: {result.Status} {result.Message}");
			}
		}

		private static Tuple<Type, Func<HttpListenerRequest, ApiResult>> Handler<TRequest>(Func<HttpListenerRequest, ApiResult> answer) where TRequest : BaseApiRequest {
			return Tuple.Create(typeof(TRequest), answer);
		}

		// treść musi dać się odczytać jako żądanie akcji, z wypełnionymi polami [Required]
		private static bool IsValid(string body, Type requestType) {
			try {
				object request = JsonConvert.DeserializeObject(body, requestType);
				return request != null && Validator.TryValidateObject(request, new ValidationContext(request), null, true);
			} catch (JsonException) {
				return false;
			}
		}

		private static double GetOption(string[] args, string name, double defaultValue) {
			int index = Array.IndexOf(args, name);
			return index >= 0 && index + 1 < args.Length ? double.Parse(args[index + 1], System.Globalization.CultureInfo.InvariantCulture) : defaultValue;
		}
	}
}
