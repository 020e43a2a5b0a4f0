/*
 * Exception with only a parameterless constructor, so it carries no message.
 */
using System;

namespace DorviVio.Windows.FileActivity.Exceptions.FileActivity
{
    public class NoActionDefined : Exception
    {
        public NoActionDefined() { }
    }
}
