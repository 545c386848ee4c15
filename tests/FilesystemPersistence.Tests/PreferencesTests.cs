/*
 * Round-trips a fully filled ProjectPreferences through SavePreferences, a temporary file and
 * LoadPreferences, then checks every field: page setup, margins, fonts, the watermark, export
 * paths and the opened-element list. Header, footer and HTML path hold XML special characters such
 * as ampersands, angle brackets and quotes, so they must be escaped on save and come back
 * unchanged. A missing file must give the defaults. After the version attribute of the saved
 * document's VersionFile node is raised to 2, LoadPreferences must throw OldVersionFileException.
 */
using System.Drawing;
using System.IO;
using System.Xml;
using PrireNor.PM.BusinessEntities;
using PrireNor.PM.BusinessEntities.Exceptions;
using Xunit;

namespace PrireNor.PM.Persistence.XPDL.Tests
{
    public class PreferencesTests
    {
        [Fact]
        public void SavedPreferencesLoadBackAndNewerFormatIsRefused()
        {
            FileSystemPersistenceManager manager = new FileSystemPersistenceManager();
            ProjectPreferences preferences = new ProjectPreferences
            {
                Version = "1.5.0.2",
                Orientation = "Landscape",
                Size = "A4",
                PageColor = "White",
                Header = "R&D <draft> \"q\" 'a'",
                Footer = "a & b > c",
                FontHeader = new Font("DejaVu Sans", 12f, FontStyle.Bold),
                FontFooter = new Font("DejaVu Sans", 8f, FontStyle.Italic | FontStyle.Underline),
                AutoFitToPagesWidth = 2,
                ScaleFactor = 0.5f,
                HtmlPath = "/out/site & more",
                WordPath = "/out/doc.docx",
                PdfPath = "/out/doc.pdf"
            };
            // Each side gets a different value, so swapped sides fail the check on the loaded
            // margins.
            preferences.Margins = new Margins { Bottom = 1, Top = 2, Left = 3, Right = 4 };
            preferences.OpenedElements.Add(new OpenedElement { IdDiagram = "d1", IdSubprocess = "s1", Type = OpenedElementType.Subprocess });
            // An empty subprocess id with the Diagram type covers an opened element that is a
            // diagram alone.
            preferences.OpenedElements.Add(new OpenedElement { IdDiagram = "d2", IdSubprocess = "", Type = OpenedElementType.Diagram });
            // The watermark is filled in place through the instance the preferences already hold.
            Watermark watermark = preferences.Watermark;
            watermark.Font = new Font("DejaVu Sans", 20f, FontStyle.Strikeout);
            watermark.ForeColor = "Red";
            watermark.ImageAlign = "Center";
            watermark.ImageViewMode = "Zoom";
            watermark.PageRange = "1-3";
            watermark.Text = "DRAFT";
            watermark.TextDirection = "Diagonal";
            watermark.ImageTiling = true;
            watermark.ShowBehind = true;
            watermark.ImageTransparency = 30;
            watermark.TextTransparency = 40;

            // A fresh folder from TestFolder.create keeps runs from sharing a file.
            string file = Path.Combine(TestFolder.create(), FileSystemPersistenceManager.DOCUMENT_PREFERENCES);
            // The document is kept because it is edited and saved again below to fake a newer
            // format.
            XmlDocument doc = manager.SavePreferences(preferences);
            doc.Save(file);
            ProjectPreferences loaded = manager.LoadPreferences(file);

            // LoadPreferencesVersion must read the version from the file alone, without a full
            // load.
            Assert.Equal("1.5.0.2", manager.LoadPreferencesVersion(file));
            Assert.Equal("1.5.0.2", loaded.Version);
            Assert.Equal("1.5.0.1", loaded.CreationVersion);
            Assert.Equal(new[] { 1, 2, 3, 4 }, new[] { loaded.Margins.Bottom, loaded.Margins.Top, loaded.Margins.Left, loaded.Margins.Right });
            Assert.Equal(new[] { "Landscape", "A4", "White", preferences.Header, preferences.Footer, preferences.HtmlPath, "/out/doc.docx", "/out/doc.pdf" },
                new[] { loaded.Orientation, loaded.Size, loaded.PageColor, loaded.Header, loaded.Footer, loaded.HtmlPath, loaded.WordPath, loaded.PdfPath });
            // Loaded fonts are new objects, so they are compared by name, size and style.
            assertFont(preferences.FontHeader, loaded.FontHeader);
            assertFont(preferences.FontFooter, loaded.FontFooter);
            assertFont(watermark.Font, loaded.Watermark.Font);
            Assert.Equal(2, loaded.AutoFitToPagesWidth);
            Assert.Equal(0.5f, loaded.ScaleFactor);
            Assert.Equal(new[] { "Red", "Center", "Zoom", "1-3", "DRAFT", "Diagonal" },
                new[] { loaded.Watermark.ForeColor, loaded.Watermark.ImageAlign, loaded.Watermark.ImageViewMode, loaded.Watermark.PageRange, loaded.Watermark.Text, loaded.Watermark.TextDirection });
            Assert.True(loaded.Watermark.ImageTiling && loaded.Watermark.ShowBehind);
            Assert.Equal(30, loaded.Watermark.ImageTransparency);
            Assert.Equal(40, loaded.Watermark.TextTransparency);
            Assert.Equal(2, loaded.OpenedElements.Count);
            // Type is compared through ToString, so the enum must load as Subprocess.
            Assert.Equal(new[] { "d1", "s1", "Subprocess" }, new[] { loaded.OpenedElements[0].IdDiagram, loaded.OpenedElements[0].IdSubprocess, loaded.OpenedElements[0].Type.ToString() });
            Assert.Equal(OpenedElementType.Diagram, loaded.OpenedElements[1].Type);

            //a missing file gives the defaults
            ProjectPreferences defaults = manager.LoadPreferences(file + ".missing");
            Assert.Equal("1.5.0.1", defaults.Version);
            Assert.Null(defaults.Header);
            Assert.Empty(defaults.OpenedElements);

            //a file written in a newer format is refused
            doc.SelectSingleNode("/ProjectPreferences/VersionFile").Attributes["version"].Value = "2";
            doc.Save(file);
            Assert.Throws<OldVersionFileException>(() => manager.LoadPreferences(file));
        }

        /// <summary>
        /// Only name, size and style are compared, so other font properties may differ.
        /// </summary>
        private static void assertFont(Font expected, Font actual)
        {
            Assert.Equal(expected.Name, actual.Name);
            Assert.Equal(expected.Size, actual.Size);
            Assert.Equal(expected.Style, actual.Style);
        }
    }
}
