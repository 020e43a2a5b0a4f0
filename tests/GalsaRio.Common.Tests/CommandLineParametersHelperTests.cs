using System.Collections.Generic;
using System.IO;
using GalsaRio.Common.Helpers;
using Xunit;

namespace GalsaRio.Common.Tests
{
    public class CommandLineParametersHelperTests
    {
        [Fact]
        public void Parse_MatchesIgnoringCase_TakesTheNextArgumentAsValue_AndRecordsBadValues()
        {
            var seen = new List<string>();
            var profile = new CommandLineParameterDescriptor { Name = "Profile", HasValue = true, ProcessCommandLineParameter = d => seen.Add(d.Value) };
            var hide = new CommandLineParameterDescriptor { Name = "hide" };
            var url = new UrlCommandLineParameterDescriptor { Name = "url", HasValue = true };
            var helper = new CommandLineParametersHelper(new CommandLineParameterDescriptor[] { profile, hide, url });

            helper.Parse(new[] { "stray", "-PROFILE", "-hide", "-url", "not a link", "-HIDE" });

            Assert.Equal(new[] { "-hide" }, seen);
            Assert.True(hide.IsFound);
            Assert.Equal("", hide.Value);
            Assert.True(url.IsFound);
            Assert.IsType<CommandLineParameterValueValidationException>(Assert.Single(helper.Errors));
        }

        [Fact]
        public void Validate_AcceptsBothLinkForms_AndCreatesAMissingDirectory()
        {
            string dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            var descriptors = new CommandLineParameterDescriptor[]
            {
                new UrlCommandLineParameterDescriptor { Name = "link", HasValue = true },
                new UrlCommandLineParameterDescriptor { Name = "web", HasValue = true },
                new DirectoryCommandLineParameterDescriptor { Name = "dir", HasValue = true, IsCreateWhenNotExist = true },
            };
            var helper = new CommandLineParametersHelper(descriptors);

            helper.Parse(new[] { "-link", "as://host/0f8fad5b-d9cb-469f-a165-70867728950e",
                                 "-web", "as://host/Storage/ShowSenderFiles/id1,id2", "-dir", dir });

            Assert.Null(helper.Errors);
            Assert.True(Directory.Exists(dir));
            Directory.Delete(dir);
        }
    }
}
