/*
 * Registers DefaultPartnerVideoTemplates and points PARTNER_TEMPLATES_URL at a LocalServer holding
 * a template list with an empty MAC group and one WINDOWS template, then runs
 * SlidesDownloadManager. The download fetches the list and the template image, writes the template
 * in the client's VideoTemplate form to Slides/list.xml, and stores the image beside it.
 */
using System.Collections.Generic;
using System.IO;
using Prinera.Client.ViewModel.Edit;
using Prinera.ClientServerShared.MediaService.DataContracts;
using Prinera.ClientServerShared.Utilities;
using Prinera.Contracts.Interfaces;
using Prinera.Contracts.Utilities;
using Prinera.Tests.Client;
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
        public void ThemesAreFetchedFromTheSettingAndSavedWithTheirImagesInTheSlidesFolder()
        {
            ClientHost.Start();
            DependencyInjector.RegisterType<IVideoTemplates, DefaultPartnerVideoTemplates>();
            // The partner data's Align value r must come out as FontAlign.Right; the image Url is
            // filled in once the server's port is known.
            var blue = new T { ID = "blue", Image = new T.TemplateImage { FileSize = 5 }, Font = new T.TemplateFont { Align = "r" }, TextArea = new T.TemplateTextArea { Top = 0.5f } };
            var list = new VideoTemplates { Environments = new List<VideoTemplates.EnvTemplates>
            {
                new VideoTemplates.EnvTemplates { Name = "MAC", Templates = new List<T>() },
                new VideoTemplates.EnvTemplates { Name = "WINDOWS", Templates = new List<T> { blue } }
            } };
            // /blue.png answers with the text image, and every other path answers with the
            // serialized list.
            using (var server = new LocalServer(path => path == "/blue.png" ? "image" : Serialization.SerializeXML<VideoTemplates>(list)))
            {
                blue.Image.Url = server.Url + "/blue.png";
                AppHost.Settings["PARTNER_TEMPLATES_URL"] = server.Url + "/partnertemplates/list2.xml";
                SlidesDownloadManager.Instance.PerformSlidesDownload();
                // Cleared straight after the download, so no later test reaches this server
                // through the setting.
                AppHost.Settings["PARTNER_TEMPLATES_URL"] = null;

                Assert.True(SlidesDownloadManager.Instance.SlidesDownloaded);
                // Exactly two requests, list first, then the single image.
                Assert.Equal(new[] { "/partnertemplates/list2.xml", "/blue.png" }, server.Requests.ConvertAll(x => x.Path));
                var folder = Path.Combine(AppHost.Dir, "Slides");
                var template = Assert.Single(Serialization.DeSerializeXML<VideoTemplateCollection>(File.ReadAllText(Path.Combine(folder, "list.xml"))).VideoTemplates);
                Assert.Equal("blue", template.ID);
                Assert.Equal(VideoTemplate.FontData.FontAlign.Right, template.Font.Align);
                Assert.Equal("image", File.ReadAllText(Path.Combine(folder, "blue.png")));
            }
        }
    }
}
