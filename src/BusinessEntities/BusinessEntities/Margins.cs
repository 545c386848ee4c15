/*
 * Holds four integer page margins, each a plain settable property with no range check.
 */
namespace PrireNor.PM.BusinessEntities
{
    /// <summary>
    /// Page margins
    /// </summary>
    public class Margins
    {
        public int Bottom { get; set; }

        public int Top { get; set; }

        public int Left { get; set; }

        public int Right { get; set; }
    }
}
