using PrireNor.PM.CustomProperties;

namespace PrireNor.PM.BusinessEntities.Actions
{
    /// <summary>
    /// An action of an element
    /// </summary>
    public class Action
    {
        public ActionType Type { get; set; }

        /// <summary>
        /// The file of a form or spreadsheet, the text of an entity or rule
        /// </summary>
        public string Content { get; set; }

        /// <summary>
        /// The custom property the action belongs to, or null
        /// </summary>
        public CustomProperty CustomProperty { get; set; }
    }
}
