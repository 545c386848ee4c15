using System.Collections.Generic;
using System.Drawing;

namespace PrireNor.PM.BusinessEntities
{
    /// <summary>
    /// The project's print, export and view preferences
    /// </summary>
    public class ProjectPreferences
    {
        /// <summary>
        /// File format version the project was created with
        /// </summary>
        public string CreationVersion { get; set; } = "1.5.0.1";

        /// <summary>
        /// File format version; a file with a lower one is an old-version file
        /// </summary>
        public string Version { get; set; } = "1.5.0.1";

        public string Orientation { get; set; }

        public string Size { get; set; }

        public string PageColor { get; set; }

        public string Header { get; set; }

        public string Footer { get; set; }

        public string HtmlPath { get; set; }

        public string WordPath { get; set; }

        public string PdfPath { get; set; }

        public Font FontHeader { get; set; }

        public Font FontFooter { get; set; }

        public int AutoFitToPagesWidth { get; set; }

        public float ScaleFactor { get; set; }

        public List<OpenedElement> OpenedElements { get; set; } = new List<OpenedElement>();

        public Margins Margins { get; set; } = new Margins();

        public Watermark Watermark { get; set; } = new Watermark();
    }
}
