/*
 * Holds the session key kept in one process's session file.
 */
namespace NetGuardHelper.Models
{
    internal class SessionFile
    {
        public string? SessionKey { get; set; }
    }
}
