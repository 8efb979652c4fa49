/*
 * Checks that AttributesParser reads the first entry as enviroType, types later key:value pairs as
 * int, float or string, and returns an empty map for null.
 */
using Xunit;

namespace Game.Tests
{
    public class AttributesParserTests
    {
        [Fact]
        public void ParsesTypeThenTypedKeyValues()
        {
            var parsed = AttributesParser.Parse("Bridge,floor:2,speed:1.5,name:north");

            Assert.Equal(EnviroObject.Bridge, parsed["enviroType"]);
            Assert.Equal(2, parsed["floor"]);
            Assert.Equal(1.5f, parsed["speed"]);
            Assert.Equal("north", parsed["name"]);
            Assert.Empty(AttributesParser.Parse(null));
        }
    }
}
