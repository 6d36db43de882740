/*
 * Tests the REST header codec and the XML serializer round trip.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using Prinera.ClientServerShared.ClientDiagnosticService.MessageContract;
using Prinera.ClientServerShared.MediaService.DataContracts;
using Prinera.ClientServerShared.Utilities;
using Xunit;

namespace Prinera.Tests.Shared
{
    public class CodecTests
    {
        [Fact]
        public void RestHeaderHoldsOneObjectAndReadsItBack()
        {
            var headers = new NameValueCollection();
            var issue = Guid.NewGuid();
            REST.StoreObjectInRestCallHeaders(headers, REST.RESTRequestHeaderId.IssueIdRequest, new ServiceIssueMessage { IssueId = Guid.NewGuid() });
            // Storing under the same header ID a second time replaces the first value, so only the
            // second issue ID remains.
            REST.StoreObjectInRestCallHeaders(headers, REST.RESTRequestHeaderId.IssueIdRequest, new ServiceIssueMessage { IssueId = issue });

            // The header name is the enum member's name, with a single value.
            Assert.Single(headers.GetValues("IssueIdRequest"));
            Assert.Equal(issue, REST.GetObjectFromRestCallHeaders<ServiceIssueMessage>(headers, REST.RESTRequestHeaderId.IssueIdRequest).IssueId);
            // Reading a header that was never stored gives null, not an exception.
            Assert.Null(REST.GetObjectFromRestCallHeaders<ServiceIssueMessage>(headers, REST.RESTRequestHeaderId.SigninRequest));
        }

        [Fact]
        public void TemplatesXmlRoundTripsAndBadXmlGivesNull()
        {
            var templates = new VideoTemplates
            {
                Environments = new List<VideoTemplates.EnvTemplates>
                {
                    new VideoTemplates.EnvTemplates { Name = "WINDOWS", Templates = new List<VideoTemplates.Template> { new VideoTemplates.Template { ID = "blue" } } }
                }
            };

            var xml = Serialization.SerializeXML<VideoTemplates>(templates);
            // The environment is written as an Environment element with its name in a Name
            // attribute.
            Assert.Contains("<Environment Name=\"WINDOWS\">", xml);
            Assert.Equal("blue", Serialization.DeSerializeXML<VideoTemplates>(xml).Environments[0].Templates[0].ID);
            // Truncated XML gives null rather than throwing.
            Assert.Null(Serialization.DeSerializeXML<VideoTemplates>("<VideoTemplates><Environments>"));
        }
    }
}
