namespace DorviVio.Windows.Common.Utils
{
  public static class WebUtil
  {
    /// <summary>
    /// Joins a base url and a path with exactly one '/' between them, e.g. "https://h/ws/" and
    /// "/OAuth/Success.ashx" give "https://h/ws/OAuth/Success.ashx".
    /// </summary>
    public static string UrlCombine(string baseUrl, string path)
    {
      return baseUrl.TrimEnd('/') + "/" + path.TrimStart('/');
    }
  }
}
