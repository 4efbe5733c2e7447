using BrireRex.Logger;
using Xunit;

namespace Tests.BrireRex
{
    public class LoggerTests
    {
        [Fact]
        public void UnknownLoggerNameGivesNull()
        {
            Assert.Null(Log.To("NOWHERE"));
        }
    }
}
