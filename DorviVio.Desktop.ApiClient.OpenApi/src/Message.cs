namespace DorviVio.Desktop.ApiClient.OpenApi
{
    /// <summary>
    /// A log line about what the user did, with the folder it concerns; IsAudit marks lines meant
    /// for the audit trail.
    /// </summary>
    public class Message
    {
        public string LogMessage { get; set; }

        public bool IsAudit { get; set; }

        public string ObjectFolder { get; set; }

        public string ObjectLocation { get; set; }
    }
}
