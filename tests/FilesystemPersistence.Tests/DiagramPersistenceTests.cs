/*
 * Tests the file-system persistence of diagrams. It covers writing and reading XPDL package files,
 * loading zipped .bpm projects that hold hand-written, empty or broken packages, a full persist
 * and load round trip, and the conversion of an old-version file. Diagrams travel through
 * BPMNXPDLAdapter to a PackageType, through SerializeInXml and DeserializeFromXml to and from XML,
 * and through zip into an archive that Load reads. Identities are compared with Object.Equals,
 * which compares Guids, so loaded elements must keep the identifiers of the saved ones.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using ICSharpCode.SharpZipLib.Zip;
using PrireNor.PM.BPMN;
using PrireNor.PM.BusinessEntities;
using PrireNor.PM.Interop.XPDL;
using PrireNor.PM.XPDL;
using Xunit;

namespace PrireNor.PM.Persistence.XPDL.Tests
{
    public class DiagramPersistenceTests
    {
        /// <summary>
        /// xUnit builds a new instance of the class for each fact, so this manager is not shared
        /// between tests.
        /// </summary>
        private readonly FileSystemPersistenceManager manager = new FileSystemPersistenceManager();

        [Fact]
        public void XpdlFilesRoundTripAndBrokenPackagesAreSkippedOnLoad()
        {
            string folder = TestFolder.create();
            BusinessProcessDiagram diagram = diagramWithPool("Orders", new GraphicalElement { Name = "Take order" });
            PackageType package = new BPMNXPDLAdapter().createXPDLPackageFromBPMNDiagram(diagram, null);
            string file = manager.SerializeInXml(null, package, folder, diagram.Id.ToString());

            Assert.Equal(Path.Combine(folder, diagram.Id + ".xml"), file);
            XmlDocument doc = new XmlDocument();
            doc.Load(file);
            Assert.Equal("Package", doc.DocumentElement.Name);
            Assert.Equal(diagram.Id.ToString(), doc.DocumentElement.GetAttribute("Id"));
            PackageType read = manager.DeserializeFromXml(file);
            Assert.Equal(new[] { "Take order" }, read.WorkflowProcesses[0].Activities.Select(a => a.Name));

            // Fixed Guids let the test check that each identifier written in the XML becomes the
            // Id of the matching diagram, pool and activity.
            Guid id = Guid.NewGuid(), pool = Guid.NewGuid(), process = Guid.NewGuid(), task = Guid.NewGuid();
            string handWritten = Path.Combine(folder, "handwritten.xml");
            // The pool links to its process through a Process attribute equal to the
            // WorkflowProcess Id; the asserts expect package to diagram, pool to Pool and activity
            // to an element of that pool's process.
            File.WriteAllText(handWritten, "<?xml version=\"1.0\" encoding=\"UTF-8\"?>"
                + "<xpdl2:Package xmlns:xpdl2=\"http://www.wfmc.org/2008/XPDL2.1\" xmlns=\"http://www.wfmc.org/2008/XPDL2.1\" Id=\"" + id + "\" Name=\"Billing\">"
                + "<xpdl2:PackageHeader><xpdl2:XPDLVersion>2.1</xpdl2:XPDLVersion></xpdl2:PackageHeader>"
                + "<xpdl2:Pools><xpdl2:Pool Id=\"" + pool + "\" Name=\"Finance\" Process=\"" + process + "\" BoundaryVisible=\"true\"/></xpdl2:Pools>"
                + "<xpdl2:WorkflowProcesses><xpdl2:WorkflowProcess Id=\"" + process + "\" Name=\"Billing\"><xpdl2:Activities>"
                + "<xpdl2:Activity Id=\"" + task + "\" Name=\"Send invoice\"/></xpdl2:Activities></xpdl2:WorkflowProcess></xpdl2:WorkflowProcesses>"
                + "</xpdl2:Package>");
            BusinessProcessDiagram billing = new BPMNXPDLAdapter().createBPMNDiagramFromXPDLPackage(manager.DeserializeFromXml(handWritten), null);
            Assert.Equal(new Guid[] { id, pool, task }, new[] { billing.Id.Id, billing.Pools[0].Id.Id, billing.Pools[0].ProcessRef.GraphicalElements[0].Id.Id });
            Assert.Equal(new[] { "Billing", "Finance", "Send invoice" }, new[] { billing.Name, billing.Pools[0].Name, billing.Pools[0].ProcessRef.GraphicalElements[0].Name });
            Assert.True(billing.Pools[0].BoundaryVisible);

            // A diagram with no pools still yields a package file in the same folder; the final
            // assertion expects Load to leave it out without failing.
            BusinessProcessDiagram empty = new BusinessProcessDiagram { Name = "Empty" };
            manager.SerializeInXml(null, new BPMNXPDLAdapter().createXPDLPackageFromBPMNDiagram(empty, null), folder, empty.Id.ToString());
            BusinessProcessDiagram missing = diagramWithPool("Missing process");
            PackageType missingPackage = new BPMNXPDLAdapter().createXPDLPackageFromBPMNDiagram(missing, null);
            // The pool now names a process that is not in the package, another file the load is
            // expected to skip.
            missingPackage.Pools[0].Process = Guid.NewGuid().ToString();
            manager.SerializeInXml(null, missingPackage, folder, missing.Id.ToString());
            // The folder now holds four XML files (Orders, the hand-written Billing, Empty and
            // Missing process), and only two diagrams are expected; OrderBy removes any reliance
            // on load order.
            Project loaded = manager.Load(new Project { Path = zip(folder) });
            Assert.Equal(new[] { "Billing", "Orders" }, loaded.Diagrams.Select(d => d.Name).OrderBy(n => n));
        }

        [Fact]
        public void PersistedProjectLoadsBack()
        {
            BusinessProcessDiagram called = diagramWithPool("Called", new GraphicalElement { Name = "Check" });
            called.OnlyOneProcess = true;
            // Nesting one embedded sub-process inside another gives two levels, so the recursion
            // in assertElements is exercised.
            EmbeddedSubProcess nested = new EmbeddedSubProcess { Name = "Nested", GraphicalElements = { new GraphicalElement { Name = "Deep" } } };
            EmbeddedSubProcess embedded = new EmbeddedSubProcess { Name = "Embedded", GraphicalElements = { new GraphicalElement { Name = "Inner" }, nested } };
            ReusableSubProcess reusable = new ReusableSubProcess { Name = "Call", DiagramRef = called, ProcessRef = called.Pools[0].ProcessRef };
            BusinessProcessDiagram main = diagramWithPool("Main", new GraphicalElement { Name = "Start" }, embedded, reusable);
            main.Pools[0].MainPool = true;
            main.Pools[0].BoundaryVisible = true;
            // A second pool with an empty process checks that pools without elements survive the
            // round trip.
            main.Pools.Add(new Pool { Name = "Other", ProcessRef = new Process() });
            Project project = new Project { Name = "Whole", Path = Path.Combine(TestFolder.create(), "whole.bpm") };
            project.Diagrams.AddRange(new[] { main, called });
            project.Participants.Add(new Participant { Name = "Clerk" });
            project.Participants.Add(new Participant { Name = "Manager" });
            // The ampersand in the header checks that markup characters come back as plain text.
            project.ProjectPreferences = new ProjectPreferences { Header = "Orders & billing" };
            project.DocumentationSettings = new List<DocumentationSettings>
            {
                new DocumentationSettings { Element = main, Settings = { new ProcessDocSettings { Process = main.Pools[0], Elements = { embedded } } } }
            };
            // A file placed in the IMAGESHEADERFOOTER folder is expected to be restored, with the
            // same bytes, into the loaded project's folder of that name.
            string images = Path.Combine(TestFolder.of(project), FileSystemPersistenceManager.IMAGESHEADERFOOTER);
            Directory.CreateDirectory(images);
            File.WriteAllBytes(Path.Combine(images, "logo.png"), new byte[] { 137, 80, 78, 71 });

            manager.Persist(project);
            Project loaded = manager.Load(new Project { Path = project.Path });

            Assert.Equal(2, loaded.Diagrams.Count);
            foreach (BusinessProcessDiagram expected in project.Diagrams)
            {
                // Diagrams are matched by Id rather than by position, so load order does not
                // matter here.
                BusinessProcessDiagram actual = loaded.Diagrams.Single(d => d.Id.Equals(expected.Id));
                Assert.Equal(expected.Name, actual.Name);
                Assert.Equal(expected.OnlyOneProcess, actual.OnlyOneProcess);
                Assert.Equal(expected.Pools.Count, actual.Pools.Count);
                for (int i = 0; i < expected.Pools.Count; i++)
                {
                    Pool pool = actual.Pools[i];
                    Assert.Equal(new object[] { expected.Pools[i].Id, expected.Pools[i].Name, expected.Pools[i].MainPool, expected.Pools[i].BoundaryVisible, expected.Pools[i].ProcessRef.Id },
                        new object[] { pool.Id, pool.Name, pool.MainPool, pool.BoundaryVisible, pool.ProcessRef.Id });
                    assertElements(expected.Pools[i].ProcessRef.GraphicalElements, pool.ProcessRef.GraphicalElements);
                }
            }
            BusinessProcessDiagram loadedCalled = loaded.Diagrams.Single(d => d.Name == "Called");
            // Index 2 is the reusable sub-process, after Start and Embedded.
            ReusableSubProcess loadedCall = (ReusableSubProcess)loaded.Diagrams.Single(d => d.Name == "Main").Pools[0].ProcessRef.GraphicalElements[2];
            Assert.Same(loadedCalled, loadedCall.DiagramRef);
            Assert.Same(loadedCalled.Pools[0].ProcessRef, loadedCall.ProcessRef);
            Assert.Equal(project.Participants.Select(p => p.Id), loaded.Participants.Select(p => p.Id));
            Assert.Equal(new[] { "Clerk", "Manager" }, loaded.Participants.Select(p => p.Name));
            Assert.Equal("Orders & billing", loaded.ProjectPreferences.Header);
            ProcessDocSettings settings = Assert.Single(Assert.Single(loaded.DocumentationSettings).Settings);
            // Documentation settings must point to an element that carries the embedded
            // sub-process's Id.
            Assert.Equal(embedded.Id, Assert.Single(settings.Elements).Id);
            Assert.Equal(new byte[] { 137, 80, 78, 71 }, File.ReadAllBytes(Path.Combine(TestFolder.of(loaded), FileSystemPersistenceManager.IMAGESHEADERFOOTER, "logo.png")));

            byte[] whole = File.ReadAllBytes(project.Path);
            File.WriteAllBytes(project.Path, whole.Take(whole.Length / 2).ToArray());
            Assert.Throws<ZipException>(() => manager.Load(new Project { Path = project.Path }));
            File.WriteAllText(project.Path, "not an archive");
            Assert.Throws<ZipException>(() => manager.Load(new Project { Path = project.Path }));
        }

        [Fact]
        public void OldVersionFileSplitsTheDefaultDiagramByPool()
        {
            string folder = TestFolder.create();
            BusinessProcessDiagram old = diagramWithPool("Default diagram", new GraphicalElement { Name = "A1" });
            old.Pools[0].Name = "First";
            // The old diagram has three pools: First with A1, Empty with nothing, and Second with
            // B1.
            old.Pools.Add(new Pool { Name = "Empty", ProcessRef = new Process() });
            old.Pools.Add(new Pool { Name = "Second", ProcessRef = new Process { GraphicalElements = { new GraphicalElement { Name = "B1" } } } });
            string file = manager.SerializeInXml(null, new BPMNXPDLAdapter().createXPDLPackageFromBPMNDiagram(old, null), folder, old.Id.ToString());
            File.Move(file, Path.Combine(folder, "Diagram_" + old.Id + ".xml"));
            manager.SavePreferences(new ProjectPreferences { Version = "1.4.0.0" }).Save(Path.Combine(folder, FileSystemPersistenceManager.DOCUMENT_PREFERENCES));

            Project loaded = manager.Load(new Project { Path = zip(folder) });

            // One diagram is expected per non-empty pool, named after that pool; the pool named
            // Empty yields none, and the old diagram's Id is gone.
            Assert.Equal(new[] { "First", "Second" }, loaded.Diagrams.Select(d => d.Name));
            Assert.DoesNotContain(loaded.Diagrams, d => d.Id.Equals(old.Id));
            for (int i = 0; i < 2; i++)
            {
                Pool[] pools = loaded.Diagrams[i].Pools.ToArray();
                Assert.Equal(2, pools.Length);
                Assert.True(pools[0].MainPool);
                Assert.False(pools[0].BoundaryVisible);
                // Each new diagram's second pool keeps the identifiers of an old pool and its
                // first element: for i 0 that is old pool 0 (First), for i 1 old pool 2 (Second),
                // skipping Empty at index 1.
                Assert.Equal(old.Pools[i == 0 ? 0 : 2].Id, pools[1].Id);
                Assert.Equal(old.Pools[i == 0 ? 0 : 2].ProcessRef.GraphicalElements[0].Id, pools[1].ProcessRef.GraphicalElements[0].Id);
            }
        }

        /// <summary>
        /// Builds a diagram and a single pool, both with the given name, whose process holds the
        /// given elements; with no elements the process is empty.
        /// </summary>
        private static BusinessProcessDiagram diagramWithPool(string name, params GraphicalElement[] elements)
        {
            Process process = new Process { GraphicalElements = new List<GraphicalElement>(elements) };
            return new BusinessProcessDiagram { Name = name, Pools = { new Pool { Name = name, ProcessRef = process } } };
        }

        private static void assertElements(List<GraphicalElement> expected, List<GraphicalElement> actual)
        {
            Assert.Equal(expected.Select(e => e.GetType()), actual.Select(e => e.GetType()));
            Assert.Equal(expected.Select(e => e.Id), actual.Select(e => e.Id));
            Assert.Equal(expected.Select(e => e.Name), actual.Select(e => e.Name));
            for (int i = 0; i < expected.Count; i++)
            {
                if (expected[i] is EmbeddedSubProcess)
                {
                    assertElements(((EmbeddedSubProcess)expected[i]).GraphicalElements, ((EmbeddedSubProcess)actual[i]).GraphicalElements);
                }
            }
        }

        /// <summary>
        /// Zips a folder's files into a .bpm file beside it
        /// </summary>
        private static string zip(string folder)
        {
            string file = folder + FileSystemPersistenceManager.FILE_EXTENSION;
            // With recurse false, only the files directly in the folder go into the archive.
            new FastZip().CreateZip(file, folder, false, "");
            return file;
        }
    }
}
