using System.Collections.Generic;
using GalsaRio.Common.Wpf.Commands;
using Xunit;

namespace GalsaRio.Common.Wpf.Tests
{
    public class DelegateCommandTests
    {
        [Fact]
        public void Execute_PassesParameter_AndCanExecuteAsksPredicateIfAny()
        {
            var seen = new List<object>();
            var command = new DelegateCommand(p => seen.Add(p), p => "yes".Equals(p));

            command.Execute("yes");

            Assert.Equal(new object[] { "yes" }, seen);
            Assert.True(command.CanExecute("yes"));
            Assert.False(command.CanExecute("no"));
            Assert.True(new DelegateCommand(p => { }).CanExecute(null));
        }

        [Fact]
        public void Typed_WrongType_BecomesDefault()
        {
            var seen = new List<int>();
            var command = new DelegateCommand<int>(seen.Add, i => i > 0);

            command.Execute(5);
            command.Execute("5");

            Assert.Equal(new[] { 5, 0 }, seen);
            Assert.True(command.CanExecute(1));
            Assert.False(command.CanExecute("1"));
        }
    }
}
