using System;
using System.Collections.Generic;
using System.Xml;
using PrireNor.PM.BusinessEntities.Interfaces;
using Object = PrireNor.PM.BPMN.Object;

namespace PrireNor.PM.BusinessEntities.Actions
{
    /// <summary>
    /// The actions of the project's elements, saved as XML
    /// </summary>
    public class ActionManager : IActionManager
    {
        /// <summary>
        /// Actions by the identifier of their element
        /// </summary>
        public Dictionary<Object, Action> Actions { get; } = new Dictionary<Object, Action>();

        /// <summary>
        /// Writes the actions to an XML file
        /// </summary>
        /// <param name="fileName">File to write</param>
        public void export(string fileName)
        {
            XmlDocument doc = new XmlDocument();
            XmlElement root = doc.CreateElement("Actions");
            doc.AppendChild(root);
            foreach (KeyValuePair<Object, Action> item in Actions)
            {
                XmlElement node = doc.CreateElement("Action");
                node.SetAttribute("idElement", item.Key.ToString());
                node.SetAttribute("type", item.Value.Type.ToString());
                if (item.Value.CustomProperty != null)
                {
                    node.SetAttribute("idCustomProperty", item.Value.CustomProperty.Id.ToString());
                }
                if (item.Value.Content != null)
                {
                    node.InnerText = item.Value.Content;
                }
                root.AppendChild(node);
            }
            doc.Save(fileName);
        }

        /// <summary>
        /// Reads the actions from an XML file
        /// </summary>
        /// <param name="fileName">File to read</param>
        /// <param name="project">Project whose custom properties the actions belong to</param>
        public void import(string fileName, Project project)
        {
            XmlDocument doc = new XmlDocument();
            doc.XmlResolver = null;
            doc.Load(fileName);
            foreach (XmlElement node in doc.DocumentElement.ChildNodes)
            {
                Action action = new Action();
                action.Type = (ActionType)Enum.Parse(typeof(ActionType), node.GetAttribute("type"));
                action.Content = node.HasChildNodes ? node.InnerText : null;
                if (node.HasAttribute("idCustomProperty"))
                {
                    action.CustomProperty = project.CustomProperties.getCustomProperty(new Guid(node.GetAttribute("idCustomProperty")));
                }
                Actions[new Object(new Guid(node.GetAttribute("idElement")))] = action;
            }
        }
    }
}
