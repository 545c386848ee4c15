/*
 * Checks that a project's custom property values, attachment files and actions survive saving to a
 * .bpm file and loading it back, and that binary data holding other types is refused. The first
 * test builds a project, persists it and loads it into a new Project that shares only its path. It
 * then saves the loaded copy under a second path and checks that copy again, so loaded content
 * paths must themselves be persistable. The second test covers both Load and
 * CustomPropertyManager.import, the method that installs CustomPropertyBinder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using PrireNor.PM.BusinessEntities;
using PrireNor.PM.BusinessEntities.Actions;
using PrireNor.PM.CustomProperties;
using Xunit;
using Action = PrireNor.PM.BusinessEntities.Actions.Action;
using Object = PrireNor.PM.BPMN.Object;

namespace PrireNor.PM.Persistence.XPDL.Tests
{
    public class CustomPropertiesAndActionsTests
    {
        [Fact]
        public void AttachmentsAndActionsTravelWithTheProjectAndUnnamedAttachmentsAreLeftOut()
        {
            Object element = new Object();
            CustomProperty definition = new CustomProperty { CustomPropertyType = CustomPropertyType.Attachment };
            // Definitions is reached through a cast because ICustomPropertyManager does not expose
            // it; the cast holds only while the default CustomPropertyManager is in place.
            Project project = new Project { Name = "Attachments", Path = Path.Combine(TestFolder.create(), "first.bpm") };
            ((CustomPropertyManager)project.CustomProperties).Definitions.Add(definition);
            // The folder is named by Object.ToString, which is the element's Guid string.
            string attachmentFolder = Path.Combine(TestFolder.of(project), "Documentation", "Attachments", element.ToString());
            Directory.CreateDirectory(attachmentFolder);
            byte[] attachmentBytes = { 1, 2, 3, 250 };
            File.WriteAllBytes(Path.Combine(attachmentFolder, "spec.bin"), attachmentBytes);
            File.WriteAllBytes(Path.Combine(attachmentFolder, "unnamed.bin"), new byte[] { 9 });
            // The Hashtable key is the Guid element.Id, not the Object, and assertLoaded reads it
            // back with that same Guid.
            project.CustomProperties.ElementCustomProperties[element.Id] = new List<CustomPropertyValue>
            {
                new AttachmentPropertyValue { CustomPropertyId = definition.Id, Content = Path.Combine(attachmentFolder, "spec.bin") }
            };
            string formFile = Path.Combine(TestFolder.create(), "order.frm");
            byte[] formBytes = { 7, 7, 0, 42 };
            File.WriteAllBytes(formFile, formBytes);
            Object formElement = new Object();
            Object entityElement = new Object();
            // Later lookups on loaded projects pass these original Object instances as keys;
            // Object's Equals and GetHashCode compare only the Guid, so keys read back from the
            // file can match them.
            project.ActionManager.Actions[formElement] = new Action { Type = ActionType.Form, Content = formFile };
            project.ActionManager.Actions[entityElement] = new Action { Type = ActionType.Entity, Content = "Customer <id, name>" };

            FileSystemPersistenceManager manager = new FileSystemPersistenceManager();
            manager.Persist(project);
            Project loaded = manager.Load(new Project { Name = "Attachments", Path = project.Path });
            assertLoaded(loaded, element, definition, attachmentBytes, formElement, formBytes);
            Assert.Equal("Customer <id, name>", loaded.ActionManager.Actions[entityElement].Content);
            Assert.False(File.Exists(Path.Combine(TestFolder.of(loaded), "Documentation", "Attachments", element.ToString(), "unnamed.bin")));

            // The loaded project's content paths now point into its own folders, and saving it
            // again must still carry the files.
            loaded.Path = Path.Combine(TestFolder.create(), "second.bpm");
            manager.Persist(loaded);
            assertLoaded(manager.Load(new Project { Name = "Attachments", Path = loaded.Path }), element, definition, attachmentBytes, formElement, formBytes);
        }

        [Fact]
        public void FilesHoldingOtherTypesAreRefused()
        {
            Project project = new Project { Path = Path.Combine(TestFolder.create(), "other.bpm") };
            // Version is not among the types CustomPropertyBinder allows, so Persist writes it but
            // Load is expected to throw SerializationException.
            project.CustomProperties.ElementCustomProperties[Guid.NewGuid()] = new Version(1, 2);
            FileSystemPersistenceManager manager = new FileSystemPersistenceManager();
            manager.Persist(project);
            Assert.Throws<SerializationException>(() => manager.Load(new Project { Path = project.Path }));

            string definitions = Path.Combine(TestFolder.create(), "definitions.bin");
            using (Stream stream = File.Create(definitions))
            {
                // A formatter with no binder writes the list, so the refusal comes only from
                // import's binder, whose allowed types do not include List<Version>.
                new BinaryFormatter().Serialize(stream, new List<Version> { new Version(1, 2) });
            }
            Assert.Throws<SerializationException>(() => new CustomPropertyManager().import(definitions));
        }

        private static void assertLoaded(Project loaded, Object element, CustomProperty definition, byte[] attachmentBytes, Object formElement, byte[] formBytes)
        {
            Assert.NotNull(loaded.CustomProperties.getCustomProperty(definition.Id));
            CustomPropertyValue value = Assert.Single((List<CustomPropertyValue>)loaded.CustomProperties.ElementCustomProperties[element.Id]);
            Assert.IsType<AttachmentPropertyValue>(value);
            Assert.Equal(Path.Combine(TestFolder.of(loaded), "Documentation", "Attachments", element.ToString(), "spec.bin"), value.Content);
            Assert.Equal(attachmentBytes, File.ReadAllBytes(value.Content));
            string form = loaded.ActionManager.Actions[formElement].Content;
            // formElement + ".frm" goes through Object.ToString, so the expected name is the
            // element's Guid string followed by .frm.
            Assert.Equal(Path.Combine(TestFolder.of(loaded), "Actions", formElement + ".frm"), form);
            Assert.Equal(formBytes, File.ReadAllBytes(form));
        }
    }
}
