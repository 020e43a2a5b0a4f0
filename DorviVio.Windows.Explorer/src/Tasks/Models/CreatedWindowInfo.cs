/*
 * Holds a window handle and whether that window has closed.
 */
using System;
namespace DorviVio.Windows.Explorer.Tasks.Models;

public class CreatedWindowInfo
{
    public IntPtr Handle
    {
        get;
        set;
    }

    public bool IsClosed
    {
        get;
        set;
    }
}
