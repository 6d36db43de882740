/*
 * Holds the video templates listed in list.xml inside the slides folder, or one built-in default,
 * and tracks which one is selected. Next and Previous cycle the selection with wrap-around, and
 * SetTheme jumps to a template by ID. ActiveSlideSettings and BackgroundImage expose the selected
 * template and the path of its image file in that folder. Until LoadSlides runs, Loaded is false
 * and those members return null.
 */
using System;
using System.IO;
using Prinera.ClientServerShared.Utilities;
using Prinera.Contracts;
using Prinera.Contracts.Interfaces;
using Prinera.Utilities.Localization;
using System.Windows.Shell;
using Microsoft.Practices.Unity;


namespace Prinera.Client.ViewModel.Edit
{
    public class SlideCollection
    {
        private int _selectedIndex;
        private string[] _backgrounds;
        private VideoTemplateCollection _templates;
        private string _slidesDir;

        public SlideCollection()
        {
            Loaded = false;
            _selectedIndex = 0;
            
            // The folder is the user working directory plus a localized folder name, fixed at
            // construction.
            _slidesDir = Path.Combine(AppSettings.Instance.UserWorkingDirectory, LocalizationManager.GetValue("S_SlidesFolderName"));
        }

        public void LoadSlides()
        {
            var settingsfile = Path.Combine(_slidesDir, "list.xml");
            if (File.Exists(settingsfile))
            {
                _templates = Serialization.DeSerializeXML<VideoTemplateCollection>(File.ReadAllText(settingsfile));
            }
            
            // Covers both a missing list.xml and one that deserializes to null.
            if (_templates == null) // load the default background
            {
                _templates = new VideoTemplateCollection
                {
                    // the default template
                    VideoTemplates = new[] { 
                                            new VideoTemplate
                                            { 
                                                // The default's DownloadUrl is used only for its
                                                // extension, so its background path becomes "<new
                                                // GUID>.png" in the slides folder; the GUID is new
                                                // on every fallback load.
                                                Font = new VideoTemplate.FontData() { Family = "Arial", HexColor = "#000" }, 
                                                ID = Guid.NewGuid().ToString(), 
                                                Image = new VideoTemplate.ImageData() { DownloadUrl = "nofile.png" }, 
                                                TextArea = new VideoTemplate.TextData() { Left = 5, Top = 5, Bottom = 20, Right = 5 }
                                            } 
                                        }
                };

                Loaded = true;
            }
            else
            {
                Loaded = true;
            }
        }

        public VideoTemplate Next()
        {
            if ( !Loaded )
            {
                return null;
            }

            // Example: with 3 templates and index 2, the index becomes 3 % 3 = 0. An empty
            // template array makes the modulo throw DivideByZeroException.
            _selectedIndex = ++_selectedIndex % _templates.VideoTemplates.Length;
            return ActiveSlideSettings;
        }

        public VideoTemplate Previous()
        {
            if (!Loaded)
            {
                return null;
            }

            // Stepping back from 0 wraps to the last template.
            if (--_selectedIndex < 0)
            {
                _selectedIndex = _templates.VideoTemplates.Length - 1;
            }

            return ActiveSlideSettings;
        }

        public VideoTemplate SetTheme(string theme)
        {
            if (Loaded)
            {
                // Only the text before the first dot is compared with IDs, so "abc.png" selects ID
                // "abc"; without a match the selection is left unchanged and null is returned.
                var key = theme.Split('.')[0];
                for (int i = 0; i < _templates.VideoTemplates.Length; i++)
                {
                    if (_templates.VideoTemplates[i].ID == key)
                    {
                        _selectedIndex = i;
                        return ActiveSlideSettings;
                    }
                }
            }
            return null;
        }

        public VideoTemplate ActiveSlideSettings
        {
            get
            {
                // The bounds check matters because LoadSlides keeps the old index, which may
                // exceed a shorter reloaded list.
                if( Loaded && _templates.VideoTemplates.Length > _selectedIndex)
                {
                    return _templates.VideoTemplates[_selectedIndex];
                }
                return null;
            }
        }

        public string BackgroundImage
        {
            get
            {
                if (Loaded && _templates.VideoTemplates.Length > _selectedIndex)
                {
                    var imageinfo = _templates.VideoTemplates[_selectedIndex];
                    var url = imageinfo.Image.DownloadUrl;
                    // The extension is everything from the URL's last dot, e.g. ID "t1" with
                    // ".../bg.jpg" gives "t1.jpg" in the slides folder; a URL with no dot makes
                    // Substring(-1) throw ArgumentOutOfRangeException.
                    var dot = url.LastIndexOf('.');
                    var ext = url.Substring(dot);
                    var image = Path.Combine(_slidesDir, imageinfo.ID + ext);
                    if (!IsInsideFolder(_slidesDir, image))
                    {
                        return null;
                    }
                    return image;
                }
                return null;
            }
        }

        private static bool IsInsideFolder(string folder, string path)
        {
            // Example: folder "C:\s" gives root "C:\s\"; "C:\s\..\x.png" resolves to "C:\x.png"
            // and fails, and the trailing separator stops "C:\s2\x.png" from passing. The
            // comparison ignores case.
            var root = Path.GetFullPath(folder).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            return Path.GetFullPath(path).StartsWith(root, StringComparison.OrdinalIgnoreCase);
        }

        public bool Loaded { get; private set; }
    }
}
