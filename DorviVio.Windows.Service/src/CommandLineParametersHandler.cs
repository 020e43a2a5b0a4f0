/*
 * Turns the Shortcut command-line parameter into a ShortcutInfo. The constructor registers one
 * descriptor with the base helper. When the base Parse meets that parameter, it hands the value to
 * ApplyShortcut, which fills the Shortcut property that Program reads afterwards.
 */
using GalsaRio.Common.Helpers;
using System;
using System.Collections.Generic;

namespace DorviVio.Windows.Service
{
    internal class CommandLineParametersHandler : CommandLineParametersHelper
    {
        public const string CMD_LINE_SHORTCUT = nameof(Shortcut);

        public ShortcutInfo Shortcut { get; private set; }

        public CommandLineParametersHandler() : base(new List<CommandLineParameterDescriptor>())
        {
            CommandLineParameterDescriptor[] descriptors =
            {
                new DirectoryCommandLineParameterDescriptor
                {
                    Name = CMD_LINE_SHORTCUT,
                    HasValue = true,
                    ProcessCommandLineParameter = p => ApplyShortcut(p.Value),
                },
            };

            ApplyDescriptors(descriptors);
        }

        private void ApplyShortcut(string value)
        {
            // Commas and pipes both separate fields and empty pieces are dropped, so "a,,b|c,d"
            // gives four fields.
            var splittedValue = value.Split(new char[] { ',', '|' }, StringSplitOptions.RemoveEmptyEntries);

            // Any other field count, such as one from a path that itself contains a comma, leaves
            // Shortcut null. A malformed first field makes Guid.Parse throw.
            if (splittedValue.Length == 4)
            {
                Shortcut = new ShortcutInfo
                {
                    ActivatorId = Guid.Parse(splittedValue[0]),
                    AppUserModelId = splittedValue[1],
                    ShortcutPath = splittedValue[2],
                    ExePath = splittedValue[3],
                };
            }
        }
    }
}
