using DorviVio.Windows.FileActivity.Tests;

namespace DorviVio.Windows.Explorer.Tests
{
    /// <summary>
    /// What the SOAP answerer (007's LocalServer) answers for an action: the action's response in
    /// the services' namespace, around its result's inner XML.
    /// </summary>
    internal static class SoapAnswer
    {
        private const string Tempuri = " xmlns=\"http://tempuri.org/\"";

        public static string Answer(string action, string inner) =>
            $"<{action}Response{Tempuri}><{action}Result>{inner}</{action}Result></{action}Response>";

        /// <summary>
        /// A result the server reports as done (ResultCode 0), then the inner XML.
        /// </summary>
        public static string Ok(string action, string inner) => Answer(action, "<ResultCode>0</ResultCode>" + inner);

        /// <summary>
        /// The answers to what a sign-in asks before it logs in: the server's version (7.2) and the
        /// device's status.
        /// </summary>
        public static LocalServer SignInChecks(LocalServer server) =>
            server.On("dorviviows.asmx", "GetVersion", Answer("GetVersion", "7.2.0.0"))
                  .On("dorviviows.asmx", "GetDeviceStatus", Answer("GetDeviceStatus", "1;A"));
    }
}
