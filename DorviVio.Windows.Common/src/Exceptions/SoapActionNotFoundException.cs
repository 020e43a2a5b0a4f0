/*
 * Exception whose message names a missing SOAP action: actionName "Login" gives "Soap action
 * 'Login' not found !".
 */
using System;

namespace DorviVio.Windows.Common.Exceptions
{
    public class SoapActionNotFoundException : Exception
    {
        public SoapActionNotFoundException (String actionName) : base (String.Format ("Soap action '{0}' not found !" , actionName))
        {
        }

        /// <summary>
        /// Formats the same message and keeps the inner exception.
        /// </summary>
        public SoapActionNotFoundException ( String actionName , Exception innerException ) :
            base (String.Format ("Soap action '{0}' not found !" , actionName) , innerException)
        {
        }
    }
}
