/*
 * Turns an exception into one message for display and flattens exception trees into lists.
 * GetExceptionMessage checks cases in priority order: a SoapHandlerException's own ErrorMessage,
 * then the first AuthenticationException anywhere in the inner chain, then the inner message of a
 * TargetInvocationException, then a summary of an AggregateException's leaves; any other exception
 * keeps its Message. GetExceptions walks the inner chain and recurses into aggregate children.
 */
using DorviVio.Windows.Common.Exceptions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Security.Authentication;
using System.Threading;

namespace DorviVio.Windows.Common.Utils
{
  public class ExceptionUtil
  {
    public static String GetExceptionMessage(Exception ex)
    {
      String message = ex.Message;
      if (ex is SoapHandlerException soapException)
      {
        message = soapException.ErrorMessage;
      }
      else
      {
        Boolean processed = false;

        Exception exc = ex;
        // The whole inner chain is searched, so an AuthenticationException wrapped at any depth
        // wins over the wrapper's text.
        while (exc != null)
        {
          AuthenticationException aex = exc as AuthenticationException;
          if (aex != null)
          {
            message = exc.Message;
            processed = true;
            break;
          }
          exc = exc.InnerException;
        }
        if (!processed)
        {
          if (ex is TargetInvocationException && ex.InnerException != null)
          {
            message = ex.InnerException.Message;
          }
          else if (ex is AggregateException aggregateEx)
          {
            // Abort exceptions are dropped, nested aggregates are joined by newlines, and empty
            // texts are removed. Equal texts are grouped with a count prefix, so three "Timeout"
            // messages give "(3)Timeout".
            List<String> list = aggregateEx.Flatten().InnerExceptions.Where(e => !(e is ThreadAbortException) && !(e is SyncAbortException)).ToList().ConvertAll((Exception e) =>
            {
              if (e is SoapHandlerException)
              {
                return (e as SoapHandlerException).ErrorMessage;
              }
              else if (e is AggregateException internalAggex)
              {
                return String.Join("\n", internalAggex.Flatten().InnerExceptions.Select(ie => ie.Message));
              }
              return e.Message;
            }).FindAll(s =>
              {
                return !String.IsNullOrEmpty(s);
              }).GroupBy(item => item).Select(item => (item.Count() > 1 ? string.Format("({0})", item.Count()) : "") + item.Key).ToList();

            // At most 10 distinct lines are shown, followed by "...".
            if (list.Count() > 10)
            {
              message = String.Join("\n", list.Take(10)) + "\n...";
            }
            else if (list.Count() > 0)
            {
              message = String.Join("\n", list);
            }
            else
            {
              // Reached when every leaf was filtered out or had no text.
              message = ex.InnerException.Message;
            }
          }
        }
      }

      return message;
    }

    public static List<Exception> GetExceptions(Exception ex)
    {
      List<Exception> result = new List<Exception>();
      Exception exc = ex;
      while (exc != null)
      {
        // Each child of an aggregate is expanded recursively and the loop stops there. The
        // aggregate itself is not added, and its own InnerException is not walked separately.
        if (exc is AggregateException aggregateException)
        {
          List<Exception> existingExceptions = aggregateException.InnerExceptions.ToList();
          existingExceptions.ForEach(e =>
          {
            result.AddRange(GetExceptions(e));
          });
          break;
        }
        else
        {
          // Non-aggregate exceptions are added from outermost to innermost.
          result.Add(exc);
        }
        exc = exc.InnerException;
      }

      return result;
    }
  }
}
