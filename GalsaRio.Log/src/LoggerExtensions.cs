/*
 * Extension methods on any object that log through Logger with the object's runtime type as
 * senderType, so the prefix shows that class together with the calling method taken from the
 * stack. Because Logger skips frames of this class when finding the method, the code calling the
 * extension is reported. Calling on a null reference throws at GetType before anything is logged;
 * SetCurrentThreadName ignores the sender.
 */
namespace GalsaRio.Log
{
    public static class LoggerExtensions
    {
        public static void LogI(this object sender, string msg, params object[] arg)
        {
            Logger.LogI(sender.GetType(), msg, arg);
        }

        public static void LogW(this object sender, string msg, params object[] arg)
        {
            Logger.LogW(sender.GetType(), msg, arg);
        }

        public static void LogD(this object sender, string msg, params object[] arg)
        {
            Logger.LogD(sender.GetType(), msg, arg);
        }

        public static void LogE(this object sender, System.Exception ex)
        {
            Logger.LogE(sender.GetType(), "", ex);
        }

        public static void LogE(this object sender, string msg, params object[] arg)
        {
            Logger.LogE(sender.GetType(), msg, arg);
        }

        public static void LogE(this object sender, string msg, System.Exception ex, params object[] arg)
        {
            Logger.LogE(sender.GetType(), msg, ex, arg);
        }

        public static void LogT(this object sender, string msg, params object[] arg)
        {
            Logger.LogT(sender.GetType(), msg, arg);
        }

        public static void SetCurrentThreadName(this object sender, string prefix)
        {
            Logger.SetCurrentThreadName(prefix);
        }
    }
}
