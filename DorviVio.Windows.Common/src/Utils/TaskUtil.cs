/*
 * Returns a task that completes after the given milliseconds, using a one-shot timer that disposes
 * itself when it fires.
 */
using System.Threading;
using System.Threading.Tasks;

namespace DorviVio.Windows.Common.Utils
{
  public class TaskUtil
  {
    public static Task Delay(int milliseconds)
    {
      var tcs = new TaskCompletionSource<object>();
      Timer timer = null;
      timer = new Timer((_) => { timer.Dispose(); tcs.SetResult(null); });
      timer.Change(milliseconds, Timeout.Infinite);
      return tcs.Task;
    }
  }
}
