// Stand-in for Affirma.ThreeSharp (an S3 client library, not served): only the members 007 calls.
namespace Affirma.ThreeSharp
{
    public interface IThreeSharp
    {
    }

    public class ThreeSharpConfig
    {
        public string AwsAccessKeyID { get; set; }
        public string AwsSecretAccessKey { get; set; }
        public bool IsSecure { get; set; }
    }
}

namespace Affirma.ThreeSharp.Query
{
    public class ThreeSharpQuery : IThreeSharp
    {
        public ThreeSharpQuery(ThreeSharpConfig config)
        {
        }
    }
}
