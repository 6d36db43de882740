/*
 * Checks that Injector.Instance.Resolve passes a ParameterOverrides value to the constructor
 * parameter called name, for a class this test never registers.
 */
using Prinera.DI;
using Xunit;

namespace Prinera.Tests
{
    public class DiTests
    {
        public class Target
        {
            public Target(string name) { Name = name; }
            public string Name { get; }
        }

        [Fact]
        public void ResolveWithParameterOverridesPassesTheNamedArgument()
        {
            var target = (Target)Injector.Instance.Resolve(typeof(Target),
                new Microsoft.Practices.Unity.ParameterOverrides { { "name", "given" } });
            Assert.Equal("given", target.Name);
        }
    }
}
