// Stand-in for Unity 2 (Microsoft.Practices.Unity, Microsoft.Practices.ObjectBuilder2): only the names
// the code uses, handing on to the real Unity 5.11.10.
namespace Microsoft.Practices.Unity
{
    /// <summary>Unity 2's name for Unity 5's parameter overrides.</summary>
    public class ParameterOverrides : global::Unity.Resolution.ParameterOverrides
    {
    }
}

namespace Microsoft.Practices.ObjectBuilder2
{
    using System;
    using System.Collections.Generic;

    public static class EnumerableExtensions
    {
        public static void ForEach<T>(this IEnumerable<T> sequence, Action<T> action)
        {
            foreach (var item in sequence)
            {
                action(item);
            }
        }
    }
}
