/*
 * Plain data holder for the start (title) and end (credits) slides: image sources, titles,
 * descriptions, attached slide values and maximum heights for the push panels and the header and
 * description boxes. It has no logic and raises no change notifications, unlike the ModelObject
 * types.
 */
namespace Prinera.Client.Model
{
    public class ClientSlidesMetaData
    {
        public ClientSlidesMetaData() { }

        public string StartSlideImageSource { get; set; }
        public string EndSlideImageSource { get; set; }
        public string StartSlideTitle { get; set; }
        public string StartSlideDesc { get; set; }
        public string EndSlideTitle { get; set; }
        public string EndSlideDesc { get; set; }
        /// <summary>
        /// These two are stored as strings, like the image sources above.
        /// </summary>
        public string AttachedEndSlide { get; set; }
        public string AttachedTitleSlide { get; set; }
        public double TitleSlidePushPanelHeight { get; set; }
        public double CreditsSlidePushPanelHeight { get; set; }
        public double TitlesHeaderboxMaxHeight { get; set; }
        public double TitlesDescboxMaxHeight { get; set; }
        public double CreditsHeaderboxMaxHeight { get; set; }
        public double CreditsDescboxMaxHeight { get; set; }
    }
}
