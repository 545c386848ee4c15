/*
 * Builds a project whose one diagram has a pool holding a task and an embedded sub-process, which
 * nests a second sub-process, then saves its documentation settings to an XML file and loads them
 * back. The assertions demand the very same element objects, not copies, so loading must resolve
 * each stored reference against the project's diagrams, down to the nested level. It also checks
 * that the diagram selection, cleared before loading, is set again from the file.
 */
using System.Collections.Generic;
using System.IO;
using PrireNor.PM.BPMN;
using PrireNor.PM.BusinessEntities;
using Xunit;

namespace PrireNor.PM.Persistence.XPDL.Tests
{
    public class DocumentationSettingsTests
    {
        [Fact]
        public void SavedSettingsLoadBackForDiagramPoolAndEmbeddedSubProcess()
        {
            GraphicalElement task = new GraphicalElement { Name = "Task" };
            GraphicalElement inner = new GraphicalElement { Name = "Inner" };
            GraphicalElement nested = new GraphicalElement { Name = "Nested" };
            EmbeddedSubProcess nestedSub = new EmbeddedSubProcess { GraphicalElements = { nested } };
            // Two levels of sub-process, so references to elements inside a nested sub-process
            // must be written and found too.
            EmbeddedSubProcess sub = new EmbeddedSubProcess { GraphicalElements = { inner, nestedSub } };
            Pool pool = new Pool { ProcessRef = new Process { GraphicalElements = { task, sub } } };
            BusinessProcessDiagram diagram = new BusinessProcessDiagram { Pools = { pool } };
            Project project = new Project();
            project.Diagrams.Add(diagram);
            project.SelectedDiagramsInDocumentation = new List<string> { diagram.Id.ToString() };
            // One entry each for a diagram, a pool and a sub-process; the diagram entry names
            // nested, which lies two levels below the pool, and uses nestedSub as its process.
            project.DocumentationSettings = new List<DocumentationSettings>
            {
                settings(diagram, new ProcessDocSettings { Process = pool, Elements = { task, nested } },
                    new ProcessDocSettings { Process = nestedSub, Elements = { nested } }),
                settings(pool, new ProcessDocSettings { Process = pool, Elements = { sub, inner } }),
                settings(sub, new ProcessDocSettings { Process = sub, Elements = { inner, nestedSub } })
            };

            FileSystemPersistenceManager manager = new FileSystemPersistenceManager();
            string file = Path.Combine(TestFolder.create(), FileSystemPersistenceManager.DOCUMENTATION_SETTINGS_FILENAME);
            manager.SaveSettings(project).Save(file);
            // Clearing the selection makes the assertion below prove that LoadSettings reads it
            // from the file instead of it staying in memory.
            project.SelectedDiagramsInDocumentation = null;
            List<DocumentationSettings> loaded = manager.LoadSettings(project, file);

            Assert.Equal(new[] { diagram.Id.ToString() }, project.SelectedDiagramsInDocumentation);
            Assert.Equal(3, loaded.Count);
            // Entries are matched by index, so the order of the entries and of their process
            // settings must survive the round trip.
            for (int i = 0; i < loaded.Count; i++)
            {
                DocumentationSettings expected = project.DocumentationSettings[i];
                Assert.Same(expected.Element, loaded[i].Element);
                Assert.Equal(expected.Settings.Count, loaded[i].Settings.Count);
                for (int j = 0; j < expected.Settings.Count; j++)
                {
                    Assert.Same(expected.Settings[j].Process, loaded[i].Settings[j].Process);
                    Assert.Equal(expected.Settings[j].Elements, loaded[i].Settings[j].Elements);
                }
            }
        }

        /// <summary>
        /// Copies the given process settings into a new list, so each entry owns its own list.
        /// </summary>
        private static DocumentationSettings settings(object element, params ProcessDocSettings[] processes)
        {
            return new DocumentationSettings { Element = element, Settings = new List<ProcessDocSettings>(processes) };
        }
    }
}
