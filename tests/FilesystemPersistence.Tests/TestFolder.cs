using System;
using System.IO;
using PrireNor.PM.BusinessEntities;

namespace PrireNor.PM.Persistence.XPDL.Tests
{
    /// <summary>
    /// Folders the tests write in
    /// </summary>
    static class TestFolder
    {
        /// <summary>
        /// A new empty folder
        /// </summary>
        public static string create()
        {
            // A new Guid per call, so each call gets a folder of its own.
            string folder = Path.Combine(Path.GetTempPath(), "PrireNorTests", Guid.NewGuid().ToString());
            Directory.CreateDirectory(folder);
            return folder;
        }

        /// <summary>
        /// The project's working folder, as the project and the persistence manager name it
        /// </summary>
        public static string of(Project project)
        {
            // Named from the project's hash code under Project.TEMP_PATH. This must match the
            // persistence manager's naming, or the tests look in the wrong folder.
            return Path.Combine(Project.TEMP_PATH, project.GetHashCode().ToString());
        }
    }
}
