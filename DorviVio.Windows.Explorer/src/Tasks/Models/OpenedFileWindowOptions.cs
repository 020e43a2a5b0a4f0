/*
 * Describes an opened file window: its handle, owning process, title and lock state, and the regex
 * and regex type used to pull a document name from it.
 */
using System;

namespace DorviVio.Windows.Explorer.Tasks.Models;

public class OpenedFileWindowOptions
{
    /// <summary>
    /// Fallback for a window whose name pattern is not known: the regex (.*) captures the whole
    /// text up to the first line break.
    /// </summary>
    public static OpenedFileWindowOptions GetUnknownOptions(IntPtr hWnd)
    {
        return new OpenedFileWindowOptions() {
            Handle = hWnd,
            DocumentNameRegexType = DocumentNameRegexType.Unknown,
            DocumentNameRegex = "(.*)"
        };
    }

    public IntPtr Handle { get; set; }
    public string DocumentNameRegex { get; set; }
    public DocumentNameRegexType DocumentNameRegexType { get; set; }
    public bool IsClosed { get; set; }
    public int ProcessId { get; set; }
    public string Title { get; set; }
    public bool IsFileLocked { get; set; }

    public override string ToString()
    {
        return $"{{ Handle: {Handle}, ProcessId: {ProcessId}, IsClosed: {IsClosed}, " +
            $"IsLocked: {IsFileLocked}, RegexType: {DocumentNameRegexType}, " +
            $"Regex: {DocumentNameRegex}, Title: {Title} }}";
    }
}
