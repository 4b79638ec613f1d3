/*
 * Writes information lines to a daily rolling Serilog history file and reads those files back,
 * newest line first. The logger is built once under a lock on first use and then shared by every
 * call.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Serilog;
using Serilog.Events;

namespace NetGuardClient.Services {
    public static class LoginService {

        private static bool _loggerIsConfigured = false;
        private static readonly object locker = new object();

        private static ILogger _logger = null;

        public static void LogInformation(string path, string productName, string information) {
            // If the logger cannot be built, the message is silently dropped.
            if (ConfigureLogger(path, productName)) {
                _logger.Information(information);
            }
        }

        private static bool ConfigureLogger(string path, string productName) {
            try {
                lock (locker) {
                    // Only the first call's path and product name are used, and later calls reuse
                    // that logger whatever they pass.
                    if (!_loggerIsConfigured) {
                        // For product App, Serilog puts the day's date before .history in
                        // App-.history and keeps three such files. With shared set, several
                        // processes can write to one file.
                        _logger = new LoggerConfiguration()
                            .WriteTo
                            .File($"{path}/{productName}-.history", LogEventLevel.Information,
                                $"{{Timestamp:yyyy-MM-dd HH:mm:ss.fff zzz}} NetGuard {{Message}}{{NewLine}}{{Exception}}",
                                shared: true,
                                rollingInterval: RollingInterval.Day,
                                retainedFileCountLimit: 3).CreateLogger();
                        _loggerIsConfigured = true;

                        return true;
                    }
                    return true;
                }
            } catch { }

            return false;
        }

        public static IList<string> LoadLogHistory(string path, string productName) {
            Regex reg = new Regex("^" + Regex.Escape(productName) + ".*.history");
            var lines = new List<string>();

            // Sorting paths in descending order puts later-dated files first. Reversing each
            // file's lines then makes the whole list newest first.
            foreach (var file in Directory.GetFiles(path).Where(f => reg.IsMatch(Path.GetFileName(f))).OrderByDescending(f => f)
                .ToList()) {
                // ReadWrite sharing allows reading a file the logger still holds open, and
                // disposing the reader closes it.
                var fs = new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);

                var currFileLines = new List<string>();

                using (var sr = new StreamReader(fs)) {
                    while (!sr.EndOfStream) {
                        currFileLines.Add(sr.ReadLine());
                    }
                }

                currFileLines.Reverse();
                lines.AddRange(currFileLines);
            }

            return lines;
        }
    }
}
