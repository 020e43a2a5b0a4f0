/*
 * Keeps a reference count for each relative path of a file being worked on, so other code can ask
 * IsFileInProgress. The full-path variants strip the home share folder prefix and ignore paths
 * outside it. Adds take effect at once, while removals wait 5 seconds on a background task, so a
 * file still reads as in progress for a while after its work ends. ProcessFile and ProcessFiles
 * wrap an action between an add and a delayed remove, and all dictionary access is done under one
 * lock.
 */
using GalsaRio.Common.Config;
using GalsaRio.Log;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace DorviVio.Windows.Common.Utils
{
  public class FilesInProgressUtil
  {
    private static FilesInProgressUtil mInstance = null;

    /// <summary>
    /// The instance is created lazily on first access.
    /// </summary>
    public static FilesInProgressUtil Instance
    {
      get 
      {
        if (mInstance == null)
        {
          mInstance = new FilesInProgressUtil();
        }
        return mInstance;
      }
    }

    private static object oProgressLock = new object();
    private Dictionary<String, int> fInProgress = new Dictionary<string, int>();

    public void AddFileInProgressFullPath(string localPath)
    {
      string dorviVioFolder = GetDorviVioFolder();
      // The prefix ends with a backslash, so the relative path has no leading separator. For
      // example, folder "C:\Users\a\S\" and path "C:\Users\a\S\doc.txt" give "doc.txt".
      if (localPath.StartsWith(dorviVioFolder))
      {
        string relativePath = localPath.Substring(dorviVioFolder.Length);
        AddFileInProgress(relativePath);
      }
    }

    public void AddFileInProgress(String relativePath)
    {
      lock (oProgressLock)
      {
        int c = 0;
        // Counts nest, so a path added twice needs two removals before it stops being in progress.
        if (fInProgress.ContainsKey(relativePath))
        {
          c = fInProgress[relativePath] + 1;
          fInProgress[relativePath] = c;
        }
        else
        {
          fInProgress.Add(relativePath, 1);
          c = 1;
        }
      }
    }

    public void RemoveFileInProgressFullPath(string localPath)
    {
      string dorviVioFolder = GetDorviVioFolder();
      if (localPath.StartsWith(dorviVioFolder))
      {
        string relativePath = localPath.Substring(dorviVioFolder.Length);
        RemoveFileInProgress(relativePath);
      }
    }

    public void RemoveFileInProgress(String relativePath)
    {
      // Returns immediately, and the decrement happens about 5000 ms later on a thread-pool task.
      Task.Run(async () =>
      {
        await Task.Delay(5000);
        lock (oProgressLock)
        {
          int c = -1;
          // An unknown path is ignored. When the count reaches zero, the key is removed, so the
          // dictionary holds only positive counts.
          if (fInProgress.ContainsKey(relativePath))
          {
            c = fInProgress[relativePath] - 1;
            if (c <= 0)
            {
              fInProgress.Remove(relativePath);
            }
            else
            {
              fInProgress[relativePath] = c;
            }
          }
        }
      });
    }

    public Boolean IsFileInProgress(String relativePath)
    {
      lock (oProgressLock)
      {
        // A missing key counts as -1, which reads as not in progress.
        int c = fInProgress.ContainsKey(relativePath) ? fInProgress[relativePath] : -1;
        return c > 0;
      }
    }

    public void ProcessFile(String relativePath, Action action)
    {
      ProcessFile(relativePath, 500, action);
    }

    public void ProcessFile(String relativePath, int delay, Action action)
    {
      AddFileInProgress(relativePath);
      try
      {
        action();
      }
      finally
      {
        // Removal is scheduled even when the action throws, and the exception still propagates to
        // the caller.
        Task.Factory.StartNew(() =>
        {
          RemoveFileInProgress(relativePath);
        });
      }
    }

    public void ProcessFiles(List<String> relativePathList, Action action)
    {
      ProcessFiles(relativePathList, 500, action);
    }

    public void ProcessFiles(List<String> relativePathList, int delay, Action action)
    {
      foreach (String relativePath in relativePathList)
      {
        AddFileInProgress(relativePath);
      }
      try
      {
        action();
      }
      finally
      {
        // Each path in the list is decremented once, so a path listed twice was also counted
        // twice.
        Task.Factory.StartNew(() =>
        {
          foreach (String relativePath in relativePathList)
          {
            RemoveFileInProgress(relativePath);
          }
        });
      }
    }



    private String GetDorviVioFolderForHome(String homePath)
    {
      String result = homePath;
      // Adds a separator only when the home path lacks one, so the result never has a doubled
      // backslash.
      if (!result.EndsWith("\\"))
      {
        result += "\\";
      }
      result += "MELNOLIX Share";
      return result;
    }

    private String GetDorviVioFolder()
    {
      try
      {
        return GetDorviVioFolderForHome(SettingsBase<Common.Config.Configuration>.Instance.GetHomeFolder()) + "\\";
      }
      catch(Exception ex)
      {
        Logger.Error(ex);
        // If reading the configured home folder throws, the error is logged and the user profile
        // is used as the home folder instead.
        return GetDorviVioFolderForHome(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile)) + "\\";
      }
    }
  }
}
