/*
 * Four fields parsed from the Shortcut command-line parameter, in the order ActivatorId,
 * AppUserModelId, ShortcutPath, ExePath.
 */
using System;

namespace DorviVio.Windows.Service
{
    public class ShortcutInfo
    {
        public string ExePath { get; set; }
        public string ShortcutPath { get; set; }
        public string AppUserModelId { get; set; }
        public Guid ActivatorId { get; set; }
    }
}
