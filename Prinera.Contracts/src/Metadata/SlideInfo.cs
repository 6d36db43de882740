/*
 * Data for one slide: title, description and theme; CreateCopy is a member-wise clone, which fully
 * copies it because all three members are strings.
 */
using System;

namespace Prinera.Contracts.Metadata
{
    /// <summary>
    /// Represents a PowerPoint Slide Record information
    /// </summary>
    [Serializable]
    public class SlideInfo
    {
        public string Title { get; set; }

        public string Description { get; set; }

        public string Theme { get; set; }

        public SlideInfo CreateCopy()
        {
            return MemberwiseClone() as SlideInfo;
        }
    }
}
