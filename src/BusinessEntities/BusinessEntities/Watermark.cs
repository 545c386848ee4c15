/*
 * Holds the settings of a page watermark, a text and an image each with its own transparency, as
 * plain settable properties.
 */
using System.Drawing;

namespace PrireNor.PM.BusinessEntities
{
    /// <summary>
    /// The watermark printed on the pages
    /// </summary>
    public class Watermark
    {
        public Font Font { get; set; }

        public Image Image { get; set; }

        public string ForeColor { get; set; }

        public string ImageAlign { get; set; }

        public string ImageViewMode { get; set; }

        public string PageRange { get; set; }

        public string Text { get; set; }

        public string TextDirection { get; set; }

        public bool ImageTiling { get; set; }

        public bool ShowBehind { get; set; }

        /// <summary>
        /// Stored as given: nothing here limits it to a range.
        /// </summary>
        public int ImageTransparency { get; set; }

        public int TextTransparency { get; set; }
    }
}
