using System;
using System.IO;
using System.Runtime.InteropServices;
using Xunit;

namespace DorviVio.Windows.ShellEx.Tests
{
    /// <summary>What each overlay answers Explorer where no answer from the app's window is needed.</summary>
    public class OverlayTests
    {
        [Fact]
        public void EachOverlayNamesItsOwnIconInTheExtensionsAssembly()
        {
            var iconFile = typeof(OverlayIconsBase).Assembly.Location;
            Assert.Equal((iconFile, 0), OverlayInfo(new DorviVioWindows1Synced(), 260));
            Assert.Equal((iconFile, 4), OverlayInfo(new DorviVioWindows5CheckOut(), 260));
        }

        [Fact]
        public void ABufferTooShortForTheIconPathIsLeftUntouched()
        {
            var iconFile = typeof(OverlayIconsBase).Assembly.Location;
            Assert.Equal(("", 1), OverlayInfo(new DorviVioWindows2Uploading(), iconFile.Length + 1));
        }

        [Fact]
        public void NothingIsAMemberWhileTheAppsWindowIsAbsent()
        {
            var overlay = new DorviVioWindows1Synced();
            Assert.Equal(1, overlay.IsMemberOf(Path.GetTempPath(), (uint)FileAttributes.Directory));
        }

        private static (string IconFile, int IconIndex) OverlayInfo(IShellIconOverlayIdentifier overlay, int bufferSize)
        {
            var buffer = Marshal.AllocHGlobal(bufferSize * 2);
            try
            {
                Marshal.WriteInt16(buffer, 0);
                Assert.Equal(0, overlay.GetOverlayInfo(buffer, bufferSize, out var iconIndex, out var flags));
                Assert.Equal((uint)(OverlayIconsBase.ISIOI_ICONFILE | OverlayIconsBase.ISIOI_ICONINDEX), flags);
                return (Marshal.PtrToStringUni(buffer), iconIndex);
            }
            finally
            {
                Marshal.FreeHGlobal(buffer);
            }
        }
    }
}
