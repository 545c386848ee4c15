using System.Collections.Generic;
using System.IO;
using PrireNor.PM.BPMN;
using PrireNor.PM.BusinessEntities.Actions;
using PrireNor.PM.BusinessEntities.Interfaces;
using PrireNor.PM.CustomProperties;

namespace PrireNor.PM.BusinessEntities
{
    /// <summary>
    /// A process modeler project, saved to one .bpm file
    /// </summary>
    public class Project
    {
        /// <summary>
        /// Folder under which each project has its working folder
        /// </summary>
        public static readonly string TEMP_PATH = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "PrireNorProcessModeler");

        /// <summary>
        /// Creates the project and its working folder, with the folders of its actions and attachments
        /// </summary>
        public Project()
        {
            string folder = System.IO.Path.Combine(TEMP_PATH, GetHashCode().ToString());
            Directory.CreateDirectory(System.IO.Path.Combine(folder, "Actions"));
            Directory.CreateDirectory(System.IO.Path.Combine(System.IO.Path.Combine(folder, "Documentation"), "Attachments"));
        }

        public string Name { get; set; }

        /// <summary>
        /// The project's .bpm file
        /// </summary>
        public string Path { get; set; }

        public BusinessProcessDiagramCollection Diagrams { get; set; } = new BusinessProcessDiagramCollection();

        public List<Participant> Participants { get; set; } = new List<Participant>();

        public ICustomPropertyManager CustomProperties { get; set; } = new CustomPropertyManager();

        public IActionManager ActionManager { get; set; } = new ActionManager();

        public ProjectPreferences ProjectPreferences { get; set; }

        public List<DocumentationSettings> DocumentationSettings { get; set; }

        public List<string> SelectedDiagramsInDocumentation { get; set; }
    }
}
