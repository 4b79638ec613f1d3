/*
 * Lazily loads config.json from the working directory into one shared Config, then derives
 * ConnectionStringDecrypted once from ConnectionString through the DecryptConnectionString
 * extension.
 */
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using NetGuardClient.Extensions;

namespace NetGuardClient.Models {
    public class Config {
        private static Config _instance;

        public string ConnectionString;

        public string ConnectionStringDecrypted { get; private set; }

        private Config() {

        }

        public static Config Instance {
            get {
                if (_instance == null) {
                    // Parsing into a JObject first rejects malformed JSON. If reading or parsing
                    // throws, _instance stays null and the next access tries again.
                    _instance = JsonConvert.DeserializeObject<Config>(JObject.Parse(File.ReadAllText("config.json")).ToString());

                    _instance.ConnectionStringDecrypted = _instance.ConnectionString.DecryptConnectionString();
                }

                return _instance;
            }
        }
    }
}
