using System.Collections.Generic;
using Prinera.ClientServerShared.MediaService.DataContracts;
using Prinera.ClientServerShared.Utilities;
using Prinera.Contracts.Interfaces;
using Prinera.Tests.Contracts;
using Prinera.Tests.Shared;
using Xunit;
using T = Prinera.ClientServerShared.MediaService.DataContracts.VideoTemplates.Template;

namespace Prinera.Tests.Edit
{
    [Collection("App")]
    public class PartnerTemplatesTests
    {
        [Fact]
        public void ThemeListIsFetchedFromTheSettingAndGivesTheWindowsTemplates()
        {
            var blue = new T { ID = "blue", Image = new T.TemplateImage { Url = "http://127.0.0.1/blue.png", FileSize = 5 }, Font = new T.TemplateFont { Align = "r" }, TextArea = new T.TemplateTextArea { Top = 0.5f } };
            var list = new VideoTemplates { Environments = new List<VideoTemplates.EnvTemplates>
            {
                new VideoTemplates.EnvTemplates { Name = "MAC", Templates = new List<T>() },
                new VideoTemplates.EnvTemplates { Name = "WINDOWS", Templates = new List<T> { blue } }
            } };
            using (var server = new LocalServer(path => Serialization.SerializeXML<VideoTemplates>(list)))
            {
                AppHost.Settings["PARTNER_TEMPLATES_URL"] = server.Url + "/partnertemplates/list2.xml";
                var templates = new DefaultPartnerVideoTemplates().GetVideoTemplates().VideoTemplates;
                AppHost.Settings["PARTNER_TEMPLATES_URL"] = null;

                Assert.Equal("/partnertemplates/list2.xml", Assert.Single(server.Requests).Path);
                var template = Assert.Single(templates);
                Assert.Equal("blue", template.ID);
                Assert.Equal("http://127.0.0.1/blue.png", template.Image.DownloadUrl);
                Assert.Equal(VideoTemplate.FontData.FontAlign.Right, template.Font.Align);
            }
        }
    }
}
