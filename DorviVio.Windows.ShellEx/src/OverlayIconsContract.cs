/*
 * Supplies Windows Explorer icon overlay handlers for five file states, each a COM class whose
 * Initialize picks a window message number and an icon index. The base constructor calls
 * Initialize, so these values are set before the shell uses the object. For each path, IsMemberOf
 * finds a top-level window by its title and asks it, through that message, whether the overlay
 * applies. GetOverlayInfo gives the shell the icon file path, which is the assembly itself by
 * default, plus the chosen index. Register and Unregister add and remove each class under the
 * shell's overlay identifiers registry key.
 */
using System;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using GalsaRio.Common;
using GalsaRio.Log;
using Microsoft.Win32;


namespace DorviVio.Windows.ShellEx
{
    #region Calss: OverlayIconsBase - base
    /// <summary>
    /// Each subclass differs only in its GUID, message number and icon index. The index picks an
    /// icon by position inside the file returned by GetPathToDorviVioIcon, so indices 0 to 4 select
    /// icons in that file.
    /// </summary>
    [ComVisible(true)]
    [Guid("F99AE810-5A8C-456D-BBF8-E0D2B5E9CB23")]
    public class DorviVioWindows1Synced : OverlayIconsBase
    {
        protected override void Initialize()
        {
            WmOverlayCommand = WM_ES_GET_OVERLAY_DEFINITIONS_GREEN;
            OverlayIconIndex = 0;
        }
    }

    [ComVisible(true)]
    [Guid("F99AE811-5A8C-456D-BBF8-E0D2B5E9CB23")]
    public class DorviVioWindows2Uploading : OverlayIconsBase
    {
        protected override void Initialize()
        {
            WmOverlayCommand = WM_ES_GET_OVERLAY_DEFINITIONS_YELLOW;
            OverlayIconIndex = 1;
        }
    }

    [ComVisible(true)]
    [Guid("F99AE812-5A8C-456D-BBF8-E0D2B5E9CB23")]
    public class DorviVioWindows3Error : OverlayIconsBase
    {
        protected override void Initialize()
        {
            WmOverlayCommand = WM_ES_GET_OVERLAY_DEFINITIONS_RED;
            OverlayIconIndex = 2;
        }
    }

    [ComVisible(true)]
    [Guid("F99AE813-5A8C-456D-BBF8-E0D2B5E9CB23")]
    public class DorviVioWindows4Conflict : OverlayIconsBase
    {
        protected override void Initialize()
        {
            WmOverlayCommand = WM_ES_GET_OVERLAY_DEFINITIONS_AMBER;
            OverlayIconIndex = 3;
        }
    }

    [ComVisible(true)]
    [Guid("F99AE814-5A8C-456D-BBF8-E0D2B5E9CB23")]
    public class DorviVioWindows5CheckOut : OverlayIconsBase
    {
        protected override void Initialize()
        {
            WmOverlayCommand = WM_ES_GET_OVERLAY_DEFINITIONS_CHECK_OUT;
            OverlayIconIndex = 4;
        }
    }

    public abstract class OverlayIconsBase : IShellIconOverlayIdentifier
    {
        /// <summary>
        /// Message numbers sent to the watched window; the window's reply to a given number decides
        /// whether that state's overlay shows for a path.
        /// </summary>
        public const int WM_ES_GET_OVERLAY_DEFINITIONS_GREEN = 1040;
        public const int WM_ES_GET_OVERLAY_DEFINITIONS_YELLOW = 1041;
        public const int WM_ES_GET_OVERLAY_DEFINITIONS_RED = 1042;
        public const int WM_ES_GET_OVERLAY_DEFINITIONS_AMBER = 1050;
        public const int WM_ES_GET_OVERLAY_DEFINITIONS_CHECK_OUT = 1057;

        // Bit mask flags for IShellIconOverlayIdentifier.GetOverlayInfo   
        public const int ISIOI_ICONFILE = 0x00000001; // path specified in GetOverlayInfo is a path to icon file
        public const int ISIOI_ICONINDEX = 0x00000002; // path specified in GetOverlayInfo refers to icon in file with index <> 0


        protected uint WmOverlayCommand = 0;
        /// <summary>
        /// FindWindow matches this title exactly, with no class name filter. If no window has this
        /// title, IsMemberOf reports no overlay for every path.
        /// </summary>
        protected string WmWindowName = "@@MELNOLIX ShareSyncWin@@";
        /// <summary>
        /// Null in all shown subclasses, so GetPathToDorviVioIcon returns the assembly path itself.
        /// </summary>
        protected string OverlayIconName = null;
        /// <summary>
        /// -1 means no index: GetOverlayInfo then reports index 0 without the ISIOI_ICONINDEX flag.
        /// </summary>
        protected int OverlayIconIndex = -1;

        protected abstract void Initialize();

        [DllImport("shell32.dll")]
        public static extern void SHChangeNotify(int eventID, uint flags, IntPtr item1, IntPtr item2);

        /// <summary>
        /// Initialize is a virtual call from the base constructor, so it runs before any subclass
        /// constructor body. The field initializers above have already run, so Initialize can
        /// overwrite them.
        /// </summary>
        public OverlayIconsBase()
        {
            this.Initialize();
        }


        public int IsMemberOf(string path, uint attributes)
        {
            // 0 (S_OK) shows the overlay and 1 (S_FALSE) skips it. Starting at 1 means a missing
            // window, a false reply or any exception all leave the file without this overlay. The
            // attributes argument is not used.
            int result = 1;
            try
            {
                bool bIsMember = false;
                var wndHandle = WinApiProvider.FindWindow(null, this.WmWindowName);
                if (wndHandle != IntPtr.Zero)
                {
                    // The path travels as the message payload, and only the boolean reply is used.
                    bIsMember = WinApiProvider.SendMessageBool(wndHandle, this.WmOverlayCommand, 0, path);
                }

                if (bIsMember)
                {
                    result = 0;
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ex, "");
            }
            return result;
        }

        /// <summary>
        /// Copies the icon path as UTF-16 into the shell's buffer, whose size the check below
        /// compares against a character count. Returns 0 even when the copy fails or is skipped, so
        /// the shell still gets the index and flags.
        /// </summary>
        public int GetOverlayInfo(IntPtr iconFileBuffer, int iconFileBufferSize, out int iconIndex, out uint flags)
        {
            try
            {
                var iconPath = this.GetPathToDorviVioIcon();
                var iconPathLen = System.Text.Encoding.Unicode.GetByteCount(iconPath);
                byte[] bytes = System.Text.Encoding.Unicode.GetBytes(iconPath);
                // The buffer needs room for every character plus the terminator. For example, a
                // 40-character path is copied only when the size is more than 41; otherwise the
                // buffer is left untouched.
                if (iconPath.Length + 1 < iconFileBufferSize)
                {
                    for (var i = 0; i < bytes.Length; i++)
                    {
                        System.Runtime.InteropServices.Marshal.WriteByte(iconFileBuffer, i, bytes[i]);
                    }
                    // Two zero bytes form one UTF-16 null terminator after the copied bytes.
                    System.Runtime.InteropServices.Marshal.WriteByte(iconFileBuffer, bytes.Length, 0);
                    System.Runtime.InteropServices.Marshal.WriteByte(iconFileBuffer, bytes.Length + 1, 0);
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ex, "");
            }

            // Example: DorviVioWindows1Synced sets index 0, so iconIndex is 0 and flags is
            // ISIOI_ICONFILE | ISIOI_ICONINDEX = 3. With the default -1, the index would be 0 and
            // flags would be 1.
            iconIndex = OverlayIconIndex >= 0 ? OverlayIconIndex : 0;
            flags = (uint)ISIOI_ICONFILE;
            if (OverlayIconIndex >= 0)
                flags |= (uint)ISIOI_ICONINDEX;
            return 0;
        }


        public string GetPathToDorviVioIcon()
        {
            // Location of the assembly that declares the concrete class. When OverlayIconName is
            // set, that name is resolved in the same folder, e.g. folder\x.dll with the name a.ico
            // gives folder\a.ico.
            string assemblyPath = System.Reflection.Assembly.GetAssembly(this.GetType()).Location;

            if (!string.IsNullOrEmpty(OverlayIconName))
            {
                string folder = Path.GetDirectoryName(assemblyPath);
                assemblyPath = Path.Combine(folder, OverlayIconName);
            }
            return assemblyPath;
        }



        public int GetPriority(out int priority)
        {
            // 0 is the highest priority in the shell's 0 to 100 range for overlays competing on
            // the same item.
            priority = 0;
            return 0;
        }


        //---------------------------
        //-----  registration   -----
        //---------------------------

        // This function is executed after the COM class has been registered.

        [ComRegisterFunction]

        public static void Register(Type t)

        {
            // The key name is the shell's overlay list path plus three spaces and the class name,
            // e.g. "   DorviVioWindows1Synced". Its default value is the class GUID in braces and
            // upper case, which links the entry to the registered COM class. Unregister builds the
            // same name, so the two must stay in step.
            try
            {
                // Create the string containing the path that is used under   

                // HKEY_LOCAL_MACHINE 

                string KeyName = "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Explorer\\ShellIconOverlayIdentifiers\\   " + t.Name;

                // Open the key under HKEY_LOCAL_MACHINE  

                var registryKey = Registry.LocalMachine.CreateSubKey(KeyName);

                // And create the key that associates the GUID with the name of this  

                // class i.e. registered with COM 

                registryKey.SetValue(string.Empty, t.GUID.ToString("B").ToUpper());

                registryKey.Close();

                // Inform the shell that a file association has changed  

                OverlayIconsBase.SHChangeNotify(0x8000000, 0x0000, IntPtr.Zero, IntPtr.Zero); //interop method
            }
            catch (Exception ex)
            {
                // Failures, such as lacking rights to write under HKEY_LOCAL_MACHINE, are only
                // logged, so the caller sees no error and the shell is not notified.
                Logger.Error(ex, "");
            }
        }

        //This function is executed before the COM class has been unregistered. 
        [ComUnregisterFunction]

        public static void Unregister(Type t)

        {
            // DeleteSubKeyTree throws when the key is absent. The catch only logs the error, and
            // the shell is then not notified.
            try
            {

                // Create the string containing the path that is used under    

                // HKEY_LOCAL_MACHINE  

                string KeyName = "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Explorer\\ShellIconOverlayIdentifiers\\   " + t.Name;

                // Delete the key under HKEY_LOCAL_MACHINE   

                Registry.LocalMachine.DeleteSubKeyTree(KeyName);


                // Inform the shell that a file association has changed    
                OverlayIconsBase.SHChangeNotify(0x8000000, 0x0000, IntPtr.Zero, IntPtr.Zero);//interop method

            }
            catch (Exception ex)
            {
                Logger.Error(ex, "");
            }
        }
    }
    #endregion

    #region Interface: ShellIconOverlayIdentifier
    /// <summary>
    /// COM declaration of the shell's IShellIconOverlayIdentifier interface. PreserveSig keeps each
    /// int return as the raw HRESULT instead of turning failures into exceptions, which is why the
    /// methods above return 0 and 1 directly.
    /// </summary>
    [Guid("0C6C4200-C589-11D0-999A-00C04FD655E1"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown), ComVisible(false)]
    [ComImport]
    public interface IShellIconOverlayIdentifier
    {
        [PreserveSig]
        int IsMemberOf([MarshalAs(UnmanagedType.LPWStr)] string path, uint attributes);

        [PreserveSig]
        int GetOverlayInfo(IntPtr iconFileBuffer, int iconFileBufferSize, out int iconIndex, out uint flags);

        [PreserveSig]
        int GetPriority(out int priority);
    }

    #endregion
}
