// Stand-in for the maker's aspect library on PostSharp (not served): nothing is woven, the attribute only marks the method.
using System;
using System.Windows;
using PostSharp.Extensibility;

namespace GalsaRio.PostSharp.Aspects
{
    /// <summary>
    /// What a method marked with MethodExceptionPolicy does with an exception it throws.
    /// </summary>
    public enum ExceptionStrategy
    {
        /// <summary>The exception is swallowed and the method returns, its return value left as it was.</summary>
        ContinueNoReturnValueReset = 0,
    }

    /// <summary>
    /// Exception policy aspect of the project. PostSharp is a stand-in here (no weaving), so the
    /// attribute only marks the method; derived attributes supply the message and how it is shown.
    /// </summary>
    [Serializable]
    public class MethodExceptionPolicyAttribute : MulticastAttribute
    {
        public MethodExceptionPolicyAttribute() { }

        public MethodExceptionPolicyAttribute(ExceptionStrategy strategy) { }

        protected virtual string GetExceptionMessage(Exception ex)
        {
            return ex.Message;
        }

        protected virtual void ShowExceptionMessageBox(Exception ex, Window window)
        {
        }
    }
}
