using System.IO;
using DorviVio.Windows.Explorer.Handlers;
using Xunit;

namespace DorviVio.Windows.Explorer.Tests
{
    /// <summary>
    /// The switches the app reads at start (ApplicationInitHandler.InitCommandLine).
    /// </summary>
    // In the program's collection: the profile switch sets the process-wide config path.
    [Collection("Program")]
    public class CommandLineTests
    {
        private const string Link = "as://host/0f8fad5b-d9cb-469f-a165-70867728950e";

        [Fact]
        public void Start_switches_set_the_instance_link_and_flags()
        {
            var handler = new CommandLineParametersHandler(null);

            handler.Parse(new[] { "-instance", "Team", "-Hide", "-Url", Link });

            Assert.Equal("Team", handler.InstanceName);
            Assert.Equal("Sample Files (Team)", handler.InstanceTitle);
            Assert.True(handler.IsHide);
            Assert.Equal(Link, handler.UrlToOpen);
            Assert.Null(handler.Errors);
        }

        [Fact]
        public void A_profile_folder_moves_config_and_logs_and_names_the_instance()
        {
            var configPath = GalsaRio.Common.Constants.ConfigPath;
            var profilePath = GalsaRio.Common.Constants.ProfilePath;
            var profile = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName(), "My Team");
            try
            {
                var handler = new CommandLineParametersHandler(null);

                handler.Parse(new[] { "-Profile", profile });

                Assert.True(Directory.Exists(profile));
                Assert.Equal("My_Team", handler.InstanceName);
                Assert.Equal(profile, GalsaRio.Common.Constants.ProfilePath);
                Assert.Equal(Path.Combine(profile, "Config") + "\\", GalsaRio.Common.Constants.ConfigPath);
                Assert.Equal(Path.Combine(profile, "Logs"), handler.LogPath);
            }
            finally
            {
                GalsaRio.Common.Constants.ConfigPath = configPath;
                GalsaRio.Common.Constants.ProfilePath = profilePath;
                GalsaRio.Log.Logger.SetCustomLogPath(null);
            }
        }
    }
}
