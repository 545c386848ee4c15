/*
 * Saves a project as one flat zip archive and rebuilds a project from such an archive, staging
 * files in a folder under Project.TEMP_PATH named by the project's hash code. Persist writes each
 * diagram as an XPDL package XML file, adds nested zips for header/footer images, documentation
 * and action files, plus action, preferences and documentation-settings files, then packs every
 * collected path into the project file. Load unzips into the same folder, renames files from older
 * versions, turns each XML package into a diagram, unpacks the nested zips, then restores
 * participants, custom properties, actions, subprocess links and documentation settings.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Xml;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.IO;
using PrireNor.PM.BusinessEntities;
using PrireNor.PM.BusinessEntities.Actions;
using PrireNor.PM.BPMN;
using PrireNor.PM.BusinessEntities.Interfaces;
using PrireNor.PM.Interop.XPDL;
using PrireNor.PM.XPDL;
using System.Xml.Serialization;
using PrireNor.PM.BusinessEntities.Exceptions;


using ICSharpCode.SharpZipLib.Zip;
using PrireNor.PM.CustomProperties;
using ICSharpCode.SharpZipLib.Zip.Compression.Streams;
using System.Drawing;
using System.Drawing.Imaging;
using System.Collections;
using Action = PrireNor.PM.BusinessEntities.Actions.Action;

namespace PrireNor.PM.Persistence.XPDL
{
    /// <summary>
    /// Keeps no instance fields, so the only state shared between calls is on disk. Helpers rebuild
    /// the staging folder path from project.GetHashCode(), so Persist and Load rely on the same
    /// project object giving the same folder throughout one call.
    /// </summary>
    public class FileSystemPersistenceManager : IPersistenceManager
    {

        #region Constants

        public const string XPDL_VERSION = "2.0";

        public const string COUNTRY_KEY = "CO";

        public const string PRIRENOR_TOOLID = "PrireNor_Process_Modeler";

        public const string PRIRENOR_VENDOR = "PrireNor Process Modeler.";

        public const string FILE_EXTENSION = ".bpm";

        public const string DOCUMENTATION_ZIP = "Documentation.zip";

        public const string EXTENSION_DESCRIPTION = "PrireNor Process Model";

        public const string DOCUMENT_ITEMS_FILENAME = "AttachmentsIndex.bin";

        /// <summary>
        /// Preferences file name. Load also uses the presence of this file among the extracted
        /// files to decide, through IsOldVersion, whether the archive comes from an older version.
        /// </summary>
        public const string DOCUMENT_PREFERENCES = "Preferences.bpp";

        public const string TEMPLATE_LIST_FILENAME = "templatelist.bdt";

        /// <summary>
        /// Legacy file name. When an older archive is loaded, RenameDocumentationFiles maps files
        /// whose names contain it onto the definition and value file names below.
        /// </summary>
        public const string CUSTOM_PROPERTIES = "CustomProperties.bin";

        /// <summary>
        /// Custom-property definitions, written by CustomPropertyManager.export and read back by
        /// import, kept inside the Documentation folder.
        /// </summary>
        public const string CUSTOM_PROPERTIES_FILENAME = "CustomPropertiesDefinition.bin";

        /// <summary>
        /// Custom-property values: a BinaryFormatter stream of the element-to-values Hashtable,
        /// stored beside the definitions in the Documentation folder.
        /// </summary>
        public const string CUSTOM_PROPERTIES_FILENAME_ITEM = "CustomPropertiesValues.bin";

        /// <summary>
        /// Despite the .bin extension, this file holds the XML built by SaveSettings, and
        /// LoadSettings reads it back.
        /// </summary>
        public const string DOCUMENTATION_SETTINGS_FILENAME = "DocumentationSettings.bin";

        public const string DOCUMENT_DIRECTORYNAME = "Documentation";

        /// <summary>
        /// Zip of the Attachments subfolder. It is built inside the Documentation folder so that
        /// the non-recursive Documentation.zip picks it up, and on load it is unpacked back into
        /// Attachments.
        /// </summary>
        public const string ATTACHED_FILES_ZIP = "AttachedFiles.zip";

        public const string ATTACHMENTS_FOLDER = "Attachments";

        public const string IMAGESHEADERFOOTER = "ImagesHeaderFooter";

        /// <summary>
        /// Nested zip of the header/footer images folder; Load extracts it back into the
        /// ImagesHeaderFooter folder of the staging directory.
        /// </summary>
        public const string IMAGESHEADERFOOTER_ZIP = "ImagesHeaderFooter.zip";

        public const string ACTION_FOLDER = "Actions";

        /// <summary>
        /// Nested zip of the Actions folder, which holds copies of action files named by action
        /// key. The action list itself goes to a separate Actions.act file.
        /// </summary>
        public const string ACTION_ZIP = "Actions.zip";
        #endregion

        #region Public Methods

        /// <summary>
        /// Persists the project to a .bpm file
        /// </summary>
        /// <param name="project">Project to persist</param>
        public void Persist(Project project)
        {
            // Runs the save steps in a fixed order. Each helper adds the paths it produced to
            // filesToZip, createZipFile packs exactly those paths, and deleteTempFiles removes
            // them afterwards. Any exception propagates unchanged, and the staged files then stay
            // on disk.
            try
            {
                //Creates a temporary directory to save the 
                //project folder structure within it
                ArrayList filesToZip = new ArrayList();
                // One adapter serves all diagrams, so the participant list set below is shared by
                // every package it builds.
                BPMNXPDLAdapter adapter = new BPMNXPDLAdapter();

                // This is the same folder Load uses. saveImagesHeaderFooter and
                // loadDocumentationSettings rebuild this path on their own, so changing the naming
                // here means changing it there too.
                string tempDirectory = Path.Combine(Project.TEMP_PATH, project.GetHashCode().ToString());
                if (!Directory.Exists(tempDirectory))
                {
                    Directory.CreateDirectory(tempDirectory);
                }

                adapter.ParticipantList = project.Participants;
                // Each diagram becomes a separate XML file named after its identifier, so a later
                // diagram with the same identifier would overwrite an earlier file.
                foreach (BusinessProcessDiagram diagram in project.Diagrams)
                {
                    //Creates a XPDL package
                    PrireNor.PM.XPDL.PackageType packageType = adapter.createXPDLPackageFromBPMNDiagram(diagram, null);

                    //Serializes diagram onto a XML file
                    string xmlFile = SerializeInXml(project, packageType, tempDirectory, diagram.Id.ToString());

                    //Adds the xml generated to a list of files to compress
                    filesToZip.Add(xmlFile);
                }

                // Zips the header/footer images only if their folder exists in the staging
                // directory; Load creates that folder when an archive carried the images.
                saveImagesHeaderFooter(filesToZip, project);

                //Saves the custom properties data if there are any
                //defined in the project
                saveCustomProperties(project, filesToZip, tempDirectory);

                //Saves the action list
                saveActions(project, filesToZip, tempDirectory);

                // Writes Preferences.bpp as XML. It is skipped when the project has no
                // preferences; a later Load then falls back to default preferences and treats the
                // archive as current.
                saveProjectPreferences(project, filesToZip, tempDirectory);

                // Writes documentation settings only when the list is not null. Every save step
                // must run before createZipFile, which packs only the paths already in filesToZip.
                saveDocumentationSettings(project, filesToZip, tempDirectory);

                //Creates a zip file with the temp directory content
                createZipFile(project, filesToZip);

                //delete temp files
                deleteTempFiles(filesToZip);
            }
            catch (Exception)
            {

                throw;
            }

        }


        /// <summary>
        /// Loads a project from a .bpm file
        /// </summary>
        /// <param name="project">Project whose file is loaded</param>
        /// <returns></returns>
        public Project Load(Project project)
        {
            // Expects project.Path to name an existing archive, and the order of steps matters.
            // Preferences and the version check come before diagrams so that old files can be
            // renamed first. All diagrams must be loaded before the old-version split. Custom
            // properties, actions, subprocess links and documentation settings then look up
            // diagrams or elements already in the project.
            try
            {
                // Same staging folder as Persist. Files from earlier use of this project object
                // may still be here, and extraction overwrites any file of the same name.
                string tempDirectory = Path.Combine(Project.TEMP_PATH, project.GetHashCode().ToString());
                if (!Directory.Exists(tempDirectory))
                {
                    Directory.CreateDirectory(tempDirectory);
                }

                //uncompress the project file to the temp folder
                ArrayList filesInCompressedFile = unZipProjectFile(project, tempDirectory);

                //Load the default preferences for the project.
                loadProjectPreferences(project, tempDirectory);

                //Looks for xml files to deserialize
                project.Diagrams = new BusinessProcessDiagramCollection();
                // A fresh adapter converts the packages; its participant list is copied onto the
                // project after all diagrams are read.
                BPMNXPDLAdapter adapter = new BPMNXPDLAdapter();
                // Set from the preferences file version. When true, file names and the single old
                // default diagram are converted to the current layout.
                bool isOldVersion = false;
                // Takes the MainPackage flag of the last package deserialized. When that flag is
                // true, the split below applies to the first diagram in the loop whatever its
                // name.
                bool mainPackage = false;

                // Lists the staging folder on disk, so the version check sees every file present
                // there, not only the ones just extracted.
                string[] files = Directory.GetFiles(tempDirectory);

                // Check version and rename preferences file
                foreach (string file in files)
                {
                    // Uses Contains rather than equality because the entries are full paths. The
                    // first match decides the version and ends the scan.
                    if (file.Contains(DOCUMENT_PREFERENCES))
                    {
                        if (!File.Exists(file))
                        {
                            break;
                        }
                        isOldVersion = IsOldVersion(file);
                        // Old archives store names with an underscore-separated prefix.
                        // RenameFiles strips it and returns the new paths, which replace the list
                        // the loop below walks.
                        if (isOldVersion)
                        {
                            //Rename files to xpdl intergrated format
                            filesInCompressedFile = RenameFiles(filesInCompressedFile);
                        }
                        break;
                    }
                }

                // Dispatches each extracted file by extension. XML files become diagrams, the two
                // known nested zips are unpacked, and a preferences file re-evaluates the version
                // flag. Other files are left for later helpers that open them by name.
                foreach (string file in filesInCompressedFile)
                {
                    string fileName = file;
                    FileInfo fi = new FileInfo(fileName);

                    //Detects a XML file to be deserialized
                    if (fi.Exists && fi.Extension == ".xml")
                    {
                        PackageType packageType = null;
                        BusinessProcessDiagram diagram = null;
                        try
                        {
                            //Deserialize the file
                            packageType = DeserializeFromXml(fileName);
                            // Conversion errors other than the two caught below abort the whole
                            // load.
                            diagram = adapter.createBPMNDiagramFromXPDLPackage(packageType, null);

                            mainPackage = packageType.MainPackage;

                            //Adds the diagram to the project
                            project.Diagrams.Add(diagram);
                        }
                        catch (CannotLoadPackageException)
                        {
                            // A package that cannot be converted is skipped, so the project loads
                            // with the remaining diagrams instead of failing.
                            continue;
                        }
                        catch (EmptyDocumentException)
                        {
                            // An empty document is skipped in the same way.
                            continue;
                        }
                    }
                    else if (fi.Exists && fi.Extension == ".zip")
                    {
                        // Documentation.zip unpacks into Documentation, where loadCustomProperties
                        // later finds definitions, values and AttachedFiles.zip. The nested zip is
                        // then deleted so it is not handled again.
                        if (fi.Name == DOCUMENTATION_ZIP)
                        {
                            string tempPath = Path.Combine(tempDirectory, DOCUMENT_DIRECTORYNAME);
                            if (!Directory.Exists(tempPath))
                            {
                                Directory.CreateDirectory(tempPath);
                            }
                            FastZip documentFiles = new FastZip();
                            documentFiles.ExtractZip(fi.FullName, Path.Combine(tempDirectory, DOCUMENT_DIRECTORYNAME), "");
                            File.Delete(fi.FullName);

                            //Rename files to xpdl intergrated format
                            if (isOldVersion)
                            {
                                // Older archives used a different name for the custom-property
                                // files. This maps them to the definition and value names the
                                // loaders expect.
                                RenameDocumentationFiles(Path.Combine(tempDirectory, DOCUMENT_DIRECTORYNAME));
                            }
                        }
                        else if (fi.Name == IMAGESHEADERFOOTER_ZIP)
                        {
                            string tempPath = Path.Combine(tempDirectory, IMAGESHEADERFOOTER);
                            if (!Directory.Exists(tempPath))
                            {
                                Directory.CreateDirectory(tempPath);
                            }
                            else
                            {
                                // An existing images folder is removed so that images from a
                                // previous load do not mix with the ones in this archive.
                                Directory.Delete(tempPath, true);
                            }

                            FastZip filesHeaderFooter = new FastZip();
                            filesHeaderFooter.ExtractZip(fi.FullName, Path.Combine(tempDirectory, IMAGESHEADERFOOTER), "");
                            File.Delete(fi.FullName);
                        }
                    }
                    else if (fi.Name.Contains(DOCUMENT_PREFERENCES))
                    {
                        // Recomputes the flag from the listed preferences file; after any renaming
                        // this file has the same name as the one checked above.
                        isOldVersion = IsOldVersion(fi.FullName);
                    }
                }

                //insert diagram split
                //only split the main diagram, because subprocess is reacheable from there
                //old versions had only one diagram to all pools
                if (isOldVersion)
                {
                    // Only the first matching diagram is split; the loop stops right after the
                    // collection is changed.
                    BusinessProcessDiagramCollection loadedDiagrams = project.Diagrams;
                    //only split the default diagram
                    foreach (BusinessProcessDiagram diagram in loadedDiagrams)
                    {
                        // Matches the English or Spanish default diagram name, or any diagram when
                        // the last package was marked as main. Example: pools A with three
                        // elements, B with none and C with two produce two new diagrams named A
                        // and C, and the source diagram is removed.
                        if (diagram.Name.CompareTo("Default diagram") == 0 || diagram.Name.CompareTo("Diagrama por defecto") == 0 || mainPackage)
                        {
                            int count = 0;
                            foreach (Pool p in diagram.Pools)
                            {
                                if (p.ProcessRef.GraphicalElements != null && p.ProcessRef.GraphicalElements.Count > 0)
                                {
                                    // Each new diagram copies the source, then gets a fresh
                                    // identifier and the pool's name, so the split diagrams do not
                                    // share an identity with the source.
                                    BusinessProcessDiagram newDiagram = (BusinessProcessDiagram)diagram.Clone();
                                    newDiagram.CopyFrom(diagram);

                                    newDiagram.Id = new PrireNor.PM.BPMN.Object();
                                    newDiagram.Name = p.Name;

                                    // A hidden main pool with an empty process is added first,
                                    // then the original pool. Each split diagram therefore has a
                                    // main pool as well as that pool's content.
                                    Pool pNew = new Pool();
                                    pNew.Id = new PrireNor.PM.BPMN.Object();
                                    pNew.MainPool = true;
                                    pNew.BoundaryVisible = false;
                                    pNew.ProcessRef = new Process();

                                    newDiagram.Pools.Add(pNew);
                                    newDiagram.Pools.Add(p);
                                    newDiagram.OnlyOneProcess = false;
                                    project.Diagrams.Add(newDiagram);
                                    count++;
                                }
                            }

                            // Removing the source leaves only the per-pool diagrams. Pools with no
                            // graphical elements are dropped along with it.
                            project.Diagrams.Remove(diagram);

                            break;
                        }
                    }
                }

                //Loads participants into the project
                project.Participants = adapter.ParticipantList;

                //loads the custom properties from the file
                loadCustomProperties(project, tempDirectory);

                //loads the action list from the file
                loadActions(project, tempDirectory);

                //relate sub processes with diagrams
                relateSubProcess(project);

                //loads documentations settings
                loadDocumentationSettings(project);

                // Deletes the extracted top-level files. The Documentation, Actions and images
                // folders are not in this list.
                deleteTempFiles(filesInCompressedFile);

                return project;

            }
            catch (Exception)
            {

                throw;
            }
        }

        /// <summary>
        /// Serializes the documentationSettings in xml. 
        /// </summary>
        /// <param name="project">Project to serialize</param>
        public XmlDocument SaveSettings(Project project)
        {
            // Builds the XML as text and parses it at the end, so a malformed fragment fails in
            // LoadXml. Layout: SelectedDiagrams holds one Diagram per identifier; Settings holds
            // one Element per entry, each with Process nodes listing GraphicalElement identifiers.
            // LoadSettings reads this same shape.
            StringBuilder strXml = new StringBuilder();
            strXml.Append("<?xml version=\"1.0\" encoding=\"utf-8\"?>");
            strXml.Append("<DocumentationSettings>");
            strXml.Append("<SelectedDiagrams>");
            // A null selection still writes an empty SelectedDiagrams node, which LoadSettings
            // reads as an empty list.
            if (project.SelectedDiagramsInDocumentation != null)
            {
                foreach (string d in project.SelectedDiagramsInDocumentation)
                {
                    strXml.AppendFormat("<Diagram idDiagram=\"{0}\" />", d);
                }
            }
            strXml.Append("</SelectedDiagrams>");
            strXml.Append("<Settings>");
            // DocumentationSettings must not be null here; saveDocumentationSettings checks that
            // before calling.
            foreach (DocumentationSettings doc in project.DocumentationSettings)
            {
                string id = "";
                string type = "";
                // Diagrams are written by their Guid, and pools and embedded subprocesses by their
                // Id's string form. An element of any other type writes an empty id and type,
                // which LoadSettings cannot resolve and so drops.
                if (doc.Element is BusinessProcessDiagram)
                {
                    System.Guid guid = ((doc.Element as BusinessProcessDiagram).Id.Id);
                    id = guid.ToString();
                    type = "BusinessProcessDiagram";
                }
                else if (doc.Element is Pool)
                {
                    id = ((doc.Element as Pool).Id).ToString();
                    type = "Pool";
                }
                else if (doc.Element is EmbeddedSubProcess)
                {
                    id = ((doc.Element as EmbeddedSubProcess).Id).ToString();
                    type = "EmbeddedSubProcess";
                }
                strXml.AppendFormat("<Element idElement=\"{0}\" type=\"{1}\">", id, type);
                foreach (ProcessDocSettings proc in doc.Settings)
                {
                    // Processes with no selected elements are left out. This matches LoadSettings,
                    // which keeps only processes that resolve at least one element.
                    if (proc.Elements.Count != 0)
                    {
                        strXml.AppendFormat("<Process idProcess=\"{0}\">", proc.Process.Id.Id.ToString());
                        foreach (BPMN.GraphicalElement element in proc.Elements)
                        {
                            strXml.AppendFormat("<GraphicalElement idGraphicalElement=\"{0}\">", element.Id.Id.ToString());
                            strXml.Append("</GraphicalElement>");
                        }
                        strXml.Append("</Process>");
                    }
                }
                strXml.Append("</Element>");
            }
            strXml.Append("</Settings>");
            strXml.Append("</DocumentationSettings>");
            XmlDocument xmlDoc = new XmlDocument();
            xmlDoc.LoadXml(strXml.ToString());
            return xmlDoc;
        }

        /// <summary>
        /// Serializes the project preferences in xml. 
        /// </summary>			
        /// <param name="preferences">preferences to serializes</param>
        public XmlDocument SavePreferences(ProjectPreferences preferences)
        {
            // Writes the preferences as XML text in the layout LoadPreferences parses. Free-text
            // attributes (header, footer and export paths) are escaped with replaceCharToXml.
            // Other values are placed in attributes as formatted or inside CDATA sections.
            StringBuilder strXml = new StringBuilder();
            strXml.Append("<?xml version=\"1.0\" encoding=\"utf-8\"?>");
            strXml.AppendFormat("<ProjectPreferences CreationVersion=\"{0}\" Version=\"{1}\">", preferences.CreationVersion, preferences.Version);
            strXml.Append("<OpenedElements>");
            foreach (OpenedElement element in preferences.OpenedElements)
            {
                strXml.AppendFormat("<OpenedElement idDiagram=\"{0}\" idSubprocess=\"{1}\" type=\"{2}\" >"
                    , element.IdDiagram, element.IdSubprocess, element.Type.ToString());
                strXml.Append("</OpenedElement>");
            }
            strXml.Append("</OpenedElements>");
            // The file format version is always written as 1; LoadPreferences rejects any file
            // whose version is greater than 1.
            strXml.AppendFormat("<VersionFile version=\"{0}\">", "1");
            strXml.Append("</VersionFile>");
            strXml.Append("<PrintPreferences>");
            // Margins must not be null. All four values are written, and they are read back as
            // integers.
            strXml.AppendFormat("<Margins bottom=\"{0}\" top=\"{1}\" left=\"{2}\" right=\"{3}\">"
                , preferences.Margins.Bottom, preferences.Margins.Top, preferences.Margins.Left, preferences.Margins.Right);
            strXml.Append("</Margins>");
            strXml.AppendFormat("<Orientation value=\"{0}\">", preferences.Orientation);
            strXml.Append("</Orientation>");
            strXml.AppendFormat("<Size value=\"{0}\">", preferences.Size);
            strXml.Append("</Size>");
            strXml.AppendFormat("<PageColor value=\"{0}\">", preferences.PageColor);
            strXml.Append("</PageColor>");
            strXml.AppendFormat("<Header value=\"{0}\">", replaceCharToXml(preferences.Header));
            strXml.Append("</Header>");
            strXml.AppendFormat("<Footer value=\"{0}\">", replaceCharToXml(preferences.Footer));
            strXml.Append("</Footer>");
            // Fonts are optional: a null font writes no node, and the loader then leaves the
            // default. Booleans are written as lowercase true or false because the loader compares
            // against exactly "true".
            if (preferences.FontFooter != null)
            {
                strXml.AppendFormat("<FontFooter name=\"{0}\" size =\"{1}\" underline=\"{2}\" strikeout=\"{3}\" bold=\"{4}\" italic=\"{5}\">"
                    , preferences.FontFooter.Name, preferences.FontFooter.Size, preferences.FontFooter.Underline ? "true" : "false", preferences.FontFooter.Strikeout ? "true" : "false", preferences.FontFooter.Bold ? "true" : "false", preferences.FontFooter.Italic ? "true" : "false");
                strXml.Append("</FontFooter>");
            }
            if (preferences.FontHeader != null)
            {
                strXml.AppendFormat("<FontHeader name=\"{0}\" size =\"{1}\" underline=\"{2}\" strikeout=\"{3}\" bold=\"{4}\" italic=\"{5}\">"
                    , preferences.FontHeader.Name, preferences.FontHeader.Size, preferences.FontHeader.Underline ? "true" : "false", preferences.FontHeader.Strikeout ? "true" : "false", preferences.FontHeader.Bold ? "true" : "false", preferences.FontHeader.Italic ? "true" : "false");
                strXml.Append("</FontHeader>");
            }
            // CDATA lets these values contain characters that would otherwise need escaping. The
            // loader reads each one from the node's first child.
            strXml.AppendFormat("<AutoFitToPagesWidth><![CDATA[{0}]]></AutoFitToPagesWidth>", preferences.AutoFitToPagesWidth);
            strXml.AppendFormat("<ScaleFactor><![CDATA[{0}]]></ScaleFactor>", preferences.ScaleFactor);
            strXml.Append("<Watermark>");
            // Watermark must not be null, but each of its reference members is optional and is
            // left out when null.
            if (preferences.Watermark.Font != null)
            {
                strXml.AppendFormat("<Font name=\"{0}\" size =\"{1}\" underline=\"{2}\" strikeout=\"{3}\" bold=\"{4}\" italic=\"{5}\">"
                    , preferences.Watermark.Font.Name, preferences.Watermark.Font.Size, preferences.Watermark.Font.Underline ? "true" : "false", preferences.Watermark.Font.Strikeout ? "true" : "false", preferences.Watermark.Font.Bold ? "true" : "false", preferences.Watermark.Font.Italic ? "true" : "false");
                strXml.Append("</Font>");
            }
            if (preferences.Watermark.ForeColor != null)
            {
                strXml.AppendFormat("<ForeColor><![CDATA[{0}]]></ForeColor>", preferences.Watermark.ForeColor);
            }
            if (preferences.Watermark.ImageAlign != null)
            {
                strXml.AppendFormat("<ImageAlign><![CDATA[{0}]]></ImageAlign>", preferences.Watermark.ImageAlign);
            }
            strXml.AppendFormat("<ImageTiling><![CDATA[{0}]]></ImageTiling>", preferences.Watermark.ImageTiling ? "true" : "false");
            strXml.AppendFormat("<ImageTransparency><![CDATA[{0}]]></ImageTransparency>", preferences.Watermark.ImageTransparency);
            if (preferences.Watermark.ImageViewMode != null)
            {
                strXml.AppendFormat("<ImageViewMode><![CDATA[{0}]]></ImageViewMode>", preferences.Watermark.ImageViewMode);
            }
            if (preferences.Watermark.PageRange != null)
            {
                strXml.AppendFormat("<PageRange><![CDATA[{0}]]></PageRange>", preferences.Watermark.PageRange);
            }
            strXml.AppendFormat("<ShowBehind><![CDATA[{0}]]></ShowBehind>", preferences.Watermark.ShowBehind ? "true" : "false");
            if (preferences.Watermark.Text != null)
            {
                strXml.AppendFormat("<Text><![CDATA[{0}]]></Text>", preferences.Watermark.Text);
            }
            if (preferences.Watermark.TextDirection != null)
            {
                strXml.AppendFormat("<TextDirection><![CDATA[{0}]]></TextDirection>", preferences.Watermark.TextDirection);
            }
            strXml.AppendFormat("<TextTransparency><![CDATA[{0}]]></TextTransparency>", preferences.Watermark.TextTransparency);
            strXml.Append("</Watermark>");
            strXml.Append("</PrintPreferences>");
            strXml.AppendFormat("<HtmlPath name=\"{0}\">", replaceCharToXml(preferences.HtmlPath));
            strXml.Append("</HtmlPath>");
            strXml.AppendFormat("<WordPath name=\"{0}\">", replaceCharToXml(preferences.WordPath));
            strXml.Append("</WordPath>");
            strXml.AppendFormat("<PdfPath name=\"{0}\">", replaceCharToXml(preferences.PdfPath));
            strXml.Append("</PdfPath>");

            strXml.Append("</ProjectPreferences>");

            XmlDocument xmlDoc = new XmlDocument();
            xmlDoc.LoadXml(strXml.ToString());
            return xmlDoc;
        }

        /// <summary>
        /// Serializes the XPDL packageType in xml. The file name is the diagram identifier
        /// </summary>
        /// <param name="packageType">PackageType to serialize</param>
        /// <param name="folder">Folder where the file will be generated</param>
        /// <param name="idDiagram">Daigram identifier</param>
        /// <returns>The name of the generated file</returns>
        public string SerializeInXml(Project project, PackageType packageType, string folder, string idDiagram)
        {

            try
            {
                // The name comes only from the diagram identifier; for example, identifier X gives
                // X.xml inside folder. An existing file of that name is overwritten because the
                // writer does not append.
                string fileName = Path.Combine(folder, generateUniqueFileName(packageType.Name, idDiagram));
                using (StreamWriter writer = new StreamWriter(fileName, false))
                {
                    // DeserializeFromXml reads these files back with a serializer for the same
                    // type.
                    XmlSerializer serializer = new XmlSerializer(typeof(PackageType));
                    serializer.Serialize(writer, packageType);
                }
                return fileName;
            }
            catch (Exception)
            {
                throw;
            }
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Scape special characters
        /// </summary>
        /// <param name="input"></param>
        private string replaceCharToXml(string input)
        {
            // Null or empty input is returned as is. The ampersand is replaced first so that the
            // entities added by later replacements are not escaped again. Example: a<b & c becomes
            // a&lt;b &amp; c.
            if (!string.IsNullOrEmpty(input))
            {
                const char ampersand = '&';
                input = input.Replace(ampersand.ToString(), "&amp;");
                const char quote = '\"';
                input = input.Replace(quote.ToString(), "&quot;");
                const char apostrophe = '\'';
                input = input.Replace(apostrophe.ToString(), "&apos;");
                const char lessThan = '<';
                input = input.Replace(lessThan.ToString(), "&lt;");
                const char greaterThan = '>';
                input = input.Replace(greaterThan.ToString(), "&gt;");
            }
            return input;
        }

        /// <summary>
        /// Reverses the five entities written by replaceCharToXml; LoadPreferences uses it for the
        /// header and footer. Null or empty input is returned as is.
        /// </summary>
        private string replaceXmlToString(string input)
        {
            if (!string.IsNullOrEmpty(input))
            {
                const char ampersand = '&';
                input = input.Replace("&amp;", ampersand.ToString());
                const char quote = '\"';
                input = input.Replace("&quot;", quote.ToString());
                const char apostrophe = '\'';
                input = input.Replace("&apos;", apostrophe.ToString());
                const char lessThan = '<';
                input = input.Replace("&lt;", lessThan.ToString());
                const char greaterThan = '>';
                input = input.Replace("&gt;", greaterThan.ToString());
            }
            return input;
        }

        /// <summary>
        /// Creates a zip file with the attched files
        /// </summary>
        /// <param name="project">Project</param>
        /// <param name="folder">Folder where the attached files will be organized</param>
        private string createZipAttachedFiles(Project project, string folder)
        {
            FileStream fs = null;
            // The zip is written inside Documentation, beside the Attachments folder it packs, so
            // it is not part of its own content.
            string filezip = Path.Combine(Path.Combine(folder, DOCUMENT_DIRECTORYNAME), ATTACHED_FILES_ZIP);
            try
            {

                fs = new FileStream(filezip, FileMode.Create);
                FastZip documentFiles = new FastZip();
                // Packs the Attachments folder recursively, keeping the per-element subfolders.
                // The filter matches every file name.
                documentFiles.CreateZip(fs, Path.Combine(Path.Combine(folder, DOCUMENT_DIRECTORYNAME), ATTACHMENTS_FOLDER + Path.DirectorySeparatorChar), true, ".*$", "");
                return filezip;
            }
            catch (ZipException)
            {
                // Zip failures are reported as OpenedAttachFileException; other exceptions pass
                // through unchanged.
                throw new OpenedAttachFileException();
            }
            catch (Exception)
            {
                throw;
            }
            finally
            {
                // The stream is closed in every case, so the zip file is complete and released
                // before Documentation.zip is built from the folder.
                if (fs != null)
                {
                    fs.Close();
                    fs.Dispose();
                }
            }
        }

        /// <summary>
        /// Creates a zip file with the ongoing project
        /// </summary>
        /// <param name="project">Project</param>
        private void createZipFile(Project project, ArrayList filesToZip)
        {
            // Builds the archive under TEMP_PATH as the project name plus _tmp.zip, for example
            // P_tmp.zip for project P, and only then replaces project.Path. A failure while
            // zipping therefore leaves the existing project file as it was.
            try
            {
                //Zip the files with the same name as the project
                string tempFile = Path.Combine(Project.TEMP_PATH, project.Name + "_tmp.zip");

                //Deletes any file whith the temp file name
                if (File.Exists(tempFile))
                {
                    File.Delete(tempFile);
                }

                //Creates the zip file onto the memory
                using (ZipOutputStream s = new ZipOutputStream(File.Create(tempFile)))
                {

                    // Level 5 is the middle of the deflate range 0 to 9.
                    s.SetLevel(5); // we use a medium-fast compression level

                    // Entries are copied in 4096-byte chunks. The loop ends after a read returns
                    // 0, and that final zero-length write adds nothing.
                    byte[] buffer = new byte[4096];

                    // Paths that no longer exist are skipped, so helpers may add optional files
                    // without checking them.
                    foreach (string file in filesToZip)
                    {
                        if (File.Exists(file))
                        {
                            // Only the file name is kept, which makes the archive flat;
                            // unZipProjectFile likewise extracts by file name alone.
                            ZipEntry entry = new ZipEntry(Path.GetFileName(file));
                            entry.DateTime = DateTime.Now;

                            // adds the entry to the zip file
                            s.PutNextEntry(entry);

                            using (FileStream fs = File.OpenRead(file))
                            {
                                int sourceBytes;
                                do
                                {
                                    // reads from the original file the bytes and write them to the zip stream
                                    sourceBytes = fs.Read(buffer, 0, buffer.Length);
                                    s.Write(buffer, 0, sourceBytes);

                                } while (sourceBytes > 0);
                            }
                        }
                    }

                    // Finish writes the zip's central directory, which a reader needs to list the
                    // entries.
                    s.Finish();
                    s.Close();
                }

                //Save the zip file
                string projectFile = project.Path;
                // The existing project file is deleted first because File.Move does not overwrite
                // an existing target.
                if (File.Exists(projectFile))
                {
                    File.Delete(projectFile);
                }

                File.Move(tempFile, projectFile);


            }
            catch (Exception)
            {

                throw;
            }
        }

        /// <summary>
        /// Deletes each listed path that still exists, then removes any Documentation folder
        /// directly under TEMP_PATH. Files not in the list stay on disk.
        /// </summary>
        void deleteTempFiles(ArrayList filesToZip)
        {
            try
            {
                foreach (string file in filesToZip)
                {
                    if (File.Exists(file))
                    {
                        File.Delete(file);
                    }
                }

                if (Directory.Exists(Path.Combine(Project.TEMP_PATH, DOCUMENT_DIRECTORYNAME)))
                {
                    Directory.Delete(Path.Combine(Project.TEMP_PATH, DOCUMENT_DIRECTORYNAME), true);
                }


            }
            catch (Exception)
            {

                throw;
            }
        }

        /// <summary>
        /// Generates a XML file name
        /// </summary>
        /// <param name="packageName">XPDL package name</param>
        /// <returns>XML file name</returns>
        private string generateUniqueFileName(string packageName, string idDiagram)
        {
            // The result depends only on idDiagram; for identifier X it returns X.xml.
            string newFileName = String.Format(
                "{0}.xml", idDiagram);

            return newFileName;
        }

        /// <summary>
        /// Creates a zip file with the header and footer images folder
        /// </summary>
        /// <param name="filesToZip">Files to add to the project file</param>
        /// <param name="project">Project</param>
        private void saveImagesHeaderFooter(ArrayList filesToZip, Project project)
        {
            try
            {
                // Rebuilds the staging path from the project's hash code, matching the folder
                // Persist created.
                string tempDirectory = Path.Combine(Project.TEMP_PATH, project.GetHashCode().ToString());
                string actionTempDir = Path.Combine(tempDirectory, IMAGESHEADERFOOTER);
                DirectoryInfo dir = new DirectoryInfo(actionTempDir);
                // No images folder means no nested zip and no entry in the project archive.
                // Otherwise the folder's top-level files, without subfolders, are packed into
                // ImagesHeaderFooter.zip.
                if (dir.Exists)
                {
                    FastZip filesHeaderFooterZip = new FastZip();
                    filesHeaderFooterZip.CreateZip(Path.Combine(tempDirectory, IMAGESHEADERFOOTER_ZIP), actionTempDir, false, ".*$");
                    filesToZip.Add(Path.Combine(tempDirectory, IMAGESHEADERFOOTER_ZIP));
                }

            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Creates a zip file with ongoing custom properties
        /// </summary>
        /// <param name="project">Project</param>
        /// <param name="folder">Folder where the CustomProperties file will be organized</param>
        private void saveCustomProperties(Project project, ArrayList filesToZip, string folder)
        {
            try
            {
                // Documentation is staged inside the project's temp folder. Its top-level files
                // are cleared so that the values are rewritten from memory, while subfolders such
                // as Attachments are kept.
                string documentationFolder = Path.Combine(folder, DOCUMENT_DIRECTORYNAME);
                //verify if exists
                if (!Directory.Exists(documentationFolder))
                {
                    Directory.CreateDirectory(documentationFolder);
                }
                else
                {
                    //CustomPropertiesValues are loaded from file again, delete all files in Documentation Folder
                    string[] deleteFiles = Directory.GetFiles(documentationFolder);
                    foreach (string file in deleteFiles)
                    {
                        File.Delete(file);
                    }
                }

                // Collects only the intermediate Documentation files, which are deleted once
                // Documentation.zip holds them.
                ArrayList filesDocumentationToZip = new ArrayList();

                //Custom properties definitions
                string fileName = Path.Combine(documentationFolder, CUSTOM_PROPERTIES_FILENAME);

                ((CustomPropertyManager)project.CustomProperties).export(fileName);
                // The definitions are exported before the values step, so both files are in the
                // folder when saveCustomPropertyItems zips it.
                filesDocumentationToZip.Add(fileName);

                //Custom properties values
                saveCustomPropertyItems(project, filesDocumentationToZip, filesToZip, folder);

                // Removes the intermediate files; Documentation.zip, already added to filesToZip,
                // is the copy that goes into the archive.
                deleteTempFiles(filesDocumentationToZip);
            }
            catch (Exception)
            {

                throw;
            }
        }

        /// <summary>
        /// Creates a file with ongoing action manager
        /// </summary>
        /// <param name="project">Project</param>
        /// <param name="folder">Folder where the actions files will be organized</param>
        private void saveActions(Project project, ArrayList filesToZip, string folder)
        {
            try
            {
                //Creates zip with actions files
                string actionsFolder = Path.Combine(folder, ACTION_FOLDER);
                // Copies each action whose Content names an existing file, except entity and rule
                // actions, into Actions as the action key plus the file's extension, overwriting
                // older copies. Files already in Actions are not copied, which covers actions
                // whose paths loadActions rewrote to that folder.
                foreach (KeyValuePair<PrireNor.PM.BPMN.Object, Action> item in project.ActionManager.Actions)
                {
                    Action tmp = item.Value;
                    if (tmp.Type != ActionType.Entity && tmp.Type != ActionType.Rule
                        && !string.IsNullOrEmpty(tmp.Content))
                    {
                        FileInfo fi = new FileInfo(tmp.Content);
                        //only copy files we know about
                        if (fi.Exists && actionsFolder != fi.Directory.FullName)
                        {
                            fi.CopyTo(actionsFolder + Path.DirectorySeparatorChar + item.Key + fi.Extension, true);
                        }
                    }
                }

                //Zip the CSF files
                FastZip csfFiles = new FastZip();
                // Zips the Actions folder, top level only, so every file there goes into
                // Actions.zip.
                csfFiles.CreateZip(Path.Combine(folder, ACTION_ZIP), actionsFolder, false, ".*$");
                filesToZip.Add(Path.Combine(folder, ACTION_ZIP));

                //add action xml
                string fileName = Path.Combine(folder, "Actions") + ".act";
                ((ActionManager)project.ActionManager).export(fileName);
                // The action list is exported to Actions.act beside Actions.zip; loadActions
                // imports it before extracting the zip.
                filesToZip.Add(fileName);
            }
            catch (Exception)
            {

                throw;
            }
        }

        void saveCustomPropertyItems(Project project, ArrayList filesDocumentationToZip, ArrayList filesToZip, string folder)
        {
            try
            {
                // With no custom-property manager nothing is written, so neither the values file
                // nor Documentation.zip is produced.
                if (project.CustomProperties != null)
                {
                    IFormatter formatter = new BinaryFormatter();
                    string documentDirectory = Path.Combine(folder, DOCUMENT_DIRECTORYNAME);
                    
                    //verify if files were deleted
                    verifyAttachments((CustomPropertyManager)project.CustomProperties, Path.Combine(documentDirectory, ATTACHMENTS_FOLDER));

                    // Attachments are pruned by verifyAttachments first, so the zip below carries
                    // only files still referenced. The values are then saved with BinaryFormatter
                    // as the whole element-to-values Hashtable.
                    Stream stream = new FileStream(Path.Combine(documentDirectory, CUSTOM_PROPERTIES_FILENAME_ITEM),
                              FileMode.Create, FileAccess.Write, FileShare.None);
                    formatter.Serialize(stream, project.CustomProperties.ElementCustomProperties);
                    stream.Close();
                    //Custom proties item
                    filesDocumentationToZip.Add(Path.Combine(documentDirectory, CUSTOM_PROPERTIES_FILENAME_ITEM));

                    //Attchments                                       
                    string attachedFilesZip = createZipAttachedFiles(project, folder);
                    // AttachedFiles.zip must exist before Documentation.zip is made, because that
                    // zip takes only the folder's top-level files.
                    if (File.Exists(attachedFilesZip))
                    {
                        filesDocumentationToZip.Add(attachedFilesZip);
                    }

                    //Zip Files
                    FastZip documentFilesZip = new FastZip();
                    // Packs every top-level file in Documentation into Documentation.zip in the
                    // staging folder; the Attachments subfolder is covered by AttachedFiles.zip
                    // instead.
                    documentFilesZip.CreateZip(Path.Combine(folder, DOCUMENTATION_ZIP), documentDirectory, false, ".*$");

                    filesToZip.Add(Path.Combine(folder, DOCUMENTATION_ZIP));
                }
            }
            catch (Exception)
            {

                throw;
            }
        }

        void saveDocumentationSettings(Project project, ArrayList filesToZip, string folder)
        {
            try
            {
                // Null settings write no file, and on load LoadSettings then returns an empty
                // list.
                if (project.DocumentationSettings != null)
                {
                    string fileName = Path.Combine(folder, DOCUMENTATION_SETTINGS_FILENAME);
                    if (File.Exists(fileName))
                    {
                        File.Delete(fileName);
                    }

                    XmlDocument doc = SaveSettings(project);

                    doc.Save(fileName);
                    filesToZip.Add(fileName);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        void saveProjectPreferences(Project project, ArrayList filesToZip, string folder)
        {
            // Writes the XML from SavePreferences to Preferences.bpp. With null preferences
            // nothing is added, and Load later gets defaults and treats the archive as current.
            ProjectPreferences preferences = project.ProjectPreferences;
            // add preferences files to zip file project
            if (preferences != null)
            {
                string fileName = Path.Combine(folder, DOCUMENT_PREFERENCES);
                if (File.Exists(fileName))
                {
                    File.Delete(fileName);
                }
                XmlDocument doc = SavePreferences(project.ProjectPreferences);
                doc.Save(fileName);
                filesToZip.Add(fileName);
            }
        }

        /// <summary>
        /// verify if exist some file to delete
        /// </summary>
        /// <param name="man">object</param>
        /// <param name="path">path</param>
        void verifyAttachments(CustomPropertyManager man, string path)
        {
            // Attachments holds one subfolder per element, named by the element's Guid. A folder
            // whose Guid has no entry in ElementCustomProperties is deleted with its contents.
            // Otherwise each file is kept only if some value's Content equals its full path
            // exactly. A folder name that is not a Guid makes the Guid constructor throw, which
            // ends the save.
            if (Directory.Exists(path))
            {
                string[] documentDirectories = Directory.GetDirectories(path);
                for (int index = 0; index < documentDirectories.Length; index++)
                {
                    string id = documentDirectories[index].Substring(documentDirectories[index].LastIndexOf(Path.DirectorySeparatorChar) + 1);

                    //element
                    if (man.ElementCustomProperties.ContainsKey(new System.Guid(id)))
                    {
                        //file exists
                        List<CustomPropertyValue> values = (List<CustomPropertyValue>)(man.ElementCustomProperties[new System.Guid(id)]);
                        // Each element's values are expected to be a List<CustomPropertyValue>;
                        // any other type in the table causes an InvalidCastException at the cast
                        // above.
                        string[] files = Directory.GetFiles(documentDirectories[index]);
                        for (int i = 0; i < files.Length; i++)
                        {
                            bool existFile = false;
                            foreach (CustomPropertyValue custom in values)
                            {
                                // This is an exact string comparison: Content must hold the same
                                // full path that Directory.GetFiles returns, as
                                // loadCustomPropertyItems sets it on load.
                                if (custom.Content == files[i])
                                {
                                    existFile = true;
                                    break;
                                }
                            }

                            if (!existFile)
                            {
                                if (File.Exists(files[i]))
                                {
                                    File.Delete(files[i]);
                                }
                            }
                        }
                    }
                    else
                    {
                        //not exits
                        if (Directory.Exists(documentDirectories[index]))
                        {
                            Directory.Delete(documentDirectories[index], true);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Deserializes XML file into a XPDL PackageType object
        /// </summary>
        /// <param name="fileInZip">File name</param>
        /// <returns>XPDL PackageType</returns>
        public PackageType DeserializeFromXml(string fileInZip)
        {
            try
            {
                PackageType packageType = null;
                using (StreamReader reader = new StreamReader(fileInZip))
                {

                    // Reads the whole file as text so that namespaces and prefixes can be
                    // rewritten before parsing.
                    StringBuilder xmlstring = new StringBuilder(reader.ReadToEnd());
                    
                    //Quit xmlns version
                    xmlstring.Replace("xmlns=\"http://www.wfmc.org/2004/XPDL2.0alpha\"", "");
                    // Removes the default, xpdl and xpdl2 declarations of both XPDL namespaces, so
                    // packages written with either namespace, prefixed or not, are read by one
                    // serializer.
                    xmlstring.Replace("xmlns:xpdl2=\"http://www.wfmc.org/2004/XPDL2.0alpha\"", "");
                    xmlstring.Replace("xmlns:xpdl=\"http://www.wfmc.org/2004/XPDL2.0alpha\"", "");
                    xmlstring.Replace("xmlns=\"http://www.wfmc.org/2008/XPDL2.1\"", "");
                    xmlstring.Replace("xmlns:xpdl2=\"http://www.wfmc.org/2008/XPDL2.1\"", "");
                    xmlstring.Replace("xmlns:xpdl=\"http://www.wfmc.org/2008/XPDL2.1\"", "");
                    
                    //Quit xmlns prefixk
                    xmlstring.Replace("<xpdl2:", "<");
                    // Prefixes are stripped from opening and closing tags alike, so a tag such as
                    // xpdl2:Activity reads as Activity.
                    xmlstring.Replace("</xpdl2:", "</");
                    xmlstring.Replace("<xpdl:", "<");
                    xmlstring.Replace("</xpdl:", "</");    
               
                    //Schema xsd:boolean is not accepted in Biztalk
                    xmlstring.Replace("IsArray=\"FALSE\"", "IsArray=\"0\"");
                    
                    // The rewritten text is re-encoded as UTF-8 and parsed from memory. A null
                    // XmlResolver stops the reader from fetching external resources such as DTDs.
                    byte[] data = Encoding.UTF8.GetBytes(xmlstring.ToString());
                    MemoryStream mem = new MemoryStream(data);
                    XmlTextReader xmlReader = new XmlTextReader(mem);
                    xmlReader.XmlResolver = null;
                    XmlSerializer serializer = new XmlSerializer(typeof(PackageType));
                    packageType = (PackageType)serializer.Deserialize(xmlReader);
                    reader.Close();
                }
                return packageType;
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Load the last preference from the xml. 
        /// </summary>
        /// <param name="fileName">Path of the file to load</param>
        /// <returns></returns>
        public ProjectPreferences LoadPreferences(string fileName)
        {
            int version, currentVersion;
            // Starts from default preferences, which are returned unchanged when the file is
            // missing. Values found in the file overwrite them one section at a time.
            ProjectPreferences preferences = new ProjectPreferences();

            if (File.Exists(fileName))
            {
                XmlDocument xmlDoc = new XmlDocument();
                xmlDoc.XmlResolver = null;
                xmlDoc.Load(fileName);
                XmlNode node = xmlDoc.SelectSingleNode("/ProjectPreferences");
                if (node.Attributes["CreationVersion"] != null)
                {
                    preferences.CreationVersion = node.Attributes["CreationVersion"].Value;
                }
                if (node.Attributes["Version"] != null)
                {
                    preferences.Version = node.Attributes["Version"].Value;
                }

                // Children are matched by element name, so their order does not matter and unknown
                // elements are ignored.
                XmlNodeList nodeList = node.ChildNodes;
                foreach (XmlNode innerNode in nodeList)
                {
                    if (innerNode.Name == "OpenedElements")
                    {
                        foreach (XmlNode child in innerNode.ChildNodes)
                        {
                            OpenedElement openElement = new OpenedElement();
                            openElement.IdDiagram = child.Attributes["idDiagram"].Value;
                            openElement.IdSubprocess = child.Attributes["idSubprocess"].Value;
                            // Any type text other than Diagram is read as Subprocess.
                            if (OpenedElementType.Diagram.ToString() == child.Attributes["type"].Value)
                            {
                                openElement.Type = OpenedElementType.Diagram;
                            }
                            else
                            {
                                openElement.Type = OpenedElementType.Subprocess;
                            }
                            preferences.OpenedElements.Add(openElement);
                        }
                    }
                    else if (innerNode.Name == "VersionFile")
                    {
                        // Version 1 is the format SavePreferences writes. A larger number, for
                        // example 2, throws OldVersionFileException and aborts Load.
                        string tempVersion = innerNode.Attributes["version"].Value;
                        if (!string.IsNullOrEmpty(tempVersion))
                        {
                            version = Convert.ToInt32(tempVersion);
                            currentVersion = 1;
                            if (version > currentVersion)
                            {
                                throw new OldVersionFileException();
                            }
                        }
                    }
                    else if (innerNode.Name == "PrintPreferences")
                    {
                        foreach (XmlNode child in innerNode.ChildNodes)
                        {
                            // Each print setting is parsed in its own try block with an empty
                            // catch. A missing attribute or a bad number skips only that setting,
                            // and the rest still load.
                            try
                            {
                                if (child.Name == "Margins")
                                {
                                    // Margins are assigned only after all four values parse, so a
                                    // bad value keeps the previous margins.
                                    PrireNor.PM.BusinessEntities.Margins m = new PrireNor.PM.BusinessEntities.Margins();
                                    m.Bottom = Convert.ToInt32(child.Attributes["bottom"].Value);
                                    m.Left = Convert.ToInt32(child.Attributes["left"].Value);
                                    m.Right = Convert.ToInt32(child.Attributes["right"].Value);
                                    m.Top = Convert.ToInt32(child.Attributes["top"].Value);
                                    preferences.Margins = m;
                                }
                                else if (child.Name == "Orientation")
                                {
                                    preferences.Orientation = child.Attributes["value"].Value;
                                }
                                else if (child.Name == "Size")
                                {
                                    preferences.Size = child.Attributes["value"].Value;
                                }
                                else if (child.Name == "PageColor")
                                {
                                    preferences.PageColor = child.Attributes["value"].Value;
                                }
                                else if (child.Name == "Header")
                                {
                                    preferences.Header = replaceXmlToString(child.Attributes["value"].Value);
                                }
                                else if (child.Name == "Footer")
                                {
                                    preferences.Footer = replaceXmlToString(child.Attributes["value"].Value);
                                }
                                else if (child.Name == "FontFooter")
                                {
                                    string fontFooterName = child.Attributes["name"].Value;
                                    // Font attributes are rebuilt through GetFont, which returns
                                    // null if the font cannot be created; that null is then stored
                                    // as the font.
                                    float fontFooterSize = float.Parse(child.Attributes["size"].Value);
                                    bool fontFooterItalic = child.Attributes["italic"].Value == "true" ? true : false;
                                    bool fontFooterBold = child.Attributes["bold"].Value == "true" ? true : false;
                                    bool fontFooterStrikeout = child.Attributes["strikeout"].Value == "true" ? true : false;
                                    bool fontFooterUnderline = child.Attributes["underline"].Value == "true" ? true : false;

                                    preferences.FontFooter = GetFont(fontFooterName, fontFooterSize, fontFooterItalic, fontFooterBold, fontFooterStrikeout, fontFooterUnderline);
                                }
                                else if (child.Name == "FontHeader")
                                {
                                    string fontHeaderName = child.Attributes["name"].Value;
                                    float fontHeaderSize = float.Parse(child.Attributes["size"].Value);
                                    bool fontHeaderItalic = child.Attributes["italic"].Value == "true" ? true : false;
                                    bool fontHeaderBold = child.Attributes["bold"].Value == "true" ? true : false;
                                    bool fontHeaderStrikeout = child.Attributes["strikeout"].Value == "true" ? true : false;
                                    bool fontHeaderUnderline = child.Attributes["underline"].Value == "true" ? true : false;

                                    preferences.FontHeader = GetFont(fontHeaderName, fontHeaderSize, fontHeaderItalic, fontHeaderBold, fontHeaderStrikeout, fontHeaderUnderline);
                                }
                                else if (child.Name == "AutoFitToPagesWidth")
                                {
                                    // A CDATA value is the node's first child. An empty element
                                    // has no child, so the lookup throws and the surrounding catch
                                    // absorbs it.
                                    preferences.AutoFitToPagesWidth = Convert.ToInt32(child.ChildNodes[0].Value);
                                }
                                else if (child.Name == "ScaleFactor")
                                {
                                    preferences.ScaleFactor = float.Parse(child.ChildNodes[0].Value);
                                }
                                else if (child.Name == "Watermark")
                                {
                                    // The whole watermark shares one try block, so a bad child
                                    // stops the reading of any watermark children that follow it.
                                    foreach (XmlNode wNode in child.ChildNodes)
                                    {
                                        if (wNode.Name == "Font")
                                        {
                                            string watermarkFontName = wNode.Attributes["name"].Value;
                                            float watermarkFontSize = float.Parse(wNode.Attributes["size"].Value);
                                            bool watermarkFontItalic = wNode.Attributes["italic"].Value == "true" ? true : false;
                                            bool watermarkFontBold = wNode.Attributes["bold"].Value == "true" ? true : false;
                                            bool watermarkFontStrikeout = wNode.Attributes["strikeout"].Value == "true" ? true : false;
                                            bool watermarkFontUnderline = wNode.Attributes["underline"].Value == "true" ? true : false;

                                            preferences.Watermark.Font = GetFont(watermarkFontName, watermarkFontSize, watermarkFontItalic, watermarkFontBold, watermarkFontStrikeout, watermarkFontUnderline);
                                        }
                                        else if (wNode.Name == "ForeColor")
                                        {
                                            preferences.Watermark.ForeColor = wNode.ChildNodes[0].Value;
                                        }
                                        else if (wNode.Name == "Image")
                                        {
                                            // Images are not stored in the file, so an Image node
                                            // only clears the property.
                                            preferences.Watermark.Image = null;
                                        }
                                        else if (wNode.Name == "ImageAlign")
                                        {
                                            preferences.Watermark.ImageAlign = wNode.ChildNodes[0].Value;
                                        }
                                        else if (wNode.Name == "ImageTiling")
                                        {
                                            preferences.Watermark.ImageTiling = wNode.ChildNodes[0].Value == "true" ? true : false;
                                        }
                                        else if (wNode.Name == "ImageTransparency")
                                        {
                                            preferences.Watermark.ImageTransparency = Convert.ToInt32(wNode.ChildNodes[0].Value);
                                        }
                                        else if (wNode.Name == "ImageViewMode")
                                        {
                                            preferences.Watermark.ImageViewMode = wNode.ChildNodes[0].Value;
                                        }
                                        else if (wNode.Name == "PageRange")
                                        {
                                            preferences.Watermark.PageRange = wNode.ChildNodes[0].Value;
                                        }
                                        else if (wNode.Name == "Text")
                                        {
                                            preferences.Watermark.Text = wNode.ChildNodes[0].Value;
                                        }
                                        else if (wNode.Name == "ShowBehind")
                                        {
                                            preferences.Watermark.ShowBehind = wNode.ChildNodes[0].Value == "true" ? true : false;
                                        }
                                        else if (wNode.Name == "TextDirection")
                                        {
                                            preferences.Watermark.TextDirection = wNode.ChildNodes[0].Value;
                                        }
                                        else if (wNode.Name == "TextTransparency")
                                        {
                                            preferences.Watermark.TextTransparency = Convert.ToInt32(wNode.ChildNodes[0].Value);
                                        }
                                    }
                                }
                            }
                            catch { }
                        }
                    }
                    else if (innerNode.Name == "HtmlPath")
                    {
                        // Export paths are read from the name attribute. XmlDocument already turns
                        // the entities written by replaceCharToXml back into plain characters.
                        preferences.HtmlPath = innerNode.Attributes["name"].Value;
                    }
                    else if (innerNode.Name == "WordPath")
                    {
                        preferences.WordPath = innerNode.Attributes["name"].Value;
                    }
                    else if (innerNode.Name == "PdfPath")
                    {
                        preferences.PdfPath = innerNode.Attributes["name"].Value;
                    }
                }
            }
            return preferences;
        }

        private Font GetFont(string name, float size, bool Italic, bool Bold, bool Strikeout, bool Underline)
        {
            try
            {
                // Starts from Regular and ORs in each requested style when the family has a
                // regular face. Example: Bold and Underline requested give Bold | Underline.
                FontStyle fStyle = FontStyle.Regular;
                FontStyle thisFStyle;
                bool italicAvailable = false;
                bool boldAvailable = false;
                bool strikeoutAvailable = false;
                bool underlineAvailable = false;
                FontFamily fontreg = new FontFamily(name);
                if (fontreg.IsStyleAvailable(FontStyle.Regular))
                {
                    if (Bold)
                    {
                        thisFStyle = FontStyle.Bold;
                        fStyle = fStyle | thisFStyle;
                    }
                    if (Italic)
                    {
                        thisFStyle = FontStyle.Italic;
                        fStyle = fStyle | thisFStyle;
                    }
                    if (Strikeout)
                    {
                        thisFStyle = FontStyle.Strikeout;
                        fStyle = fStyle | thisFStyle;
                    }
                    if (Underline)
                    {
                        thisFStyle = FontStyle.Underline;
                        fStyle = fStyle | thisFStyle;
                    }
                }
                else
                {
                    // For a family without a regular face, each style is added when the family
                    // offers it or when it was requested.
                    boldAvailable = fontreg.IsStyleAvailable(FontStyle.Bold);
                    italicAvailable = fontreg.IsStyleAvailable(FontStyle.Italic);
                    strikeoutAvailable = fontreg.IsStyleAvailable(FontStyle.Strikeout);
                    underlineAvailable = fontreg.IsStyleAvailable(FontStyle.Underline);
                    if (boldAvailable)
                    {
                        fStyle = FontStyle.Bold;
                    }
                    else if (Bold)
                    {
                        fStyle = FontStyle.Bold;
                    }
                    if (italicAvailable)
                    {
                        fStyle = fStyle | FontStyle.Italic;
                    }
                    else if (Italic)
                    {
                        fStyle = fStyle | FontStyle.Italic;
                    }
                    if (strikeoutAvailable)
                    {
                        fStyle = fStyle | FontStyle.Strikeout;
                    }
                    else if (Strikeout)
                    {
                        fStyle = fStyle | FontStyle.Strikeout;
                    }
                    if (underlineAvailable)
                    {
                        fStyle = fStyle | FontStyle.Underline;
                    }
                    else if (Underline)
                    {
                        fStyle = fStyle | FontStyle.Underline;
                    }
                }
                // Any failure, for example a family name that is not installed, makes the method
                // return null.
                return new Font(name, size, fStyle);
            }
            catch (Exception) { }
            return null;
        }

        /// <summary>
        /// Load the documentation settings from the xml. 
        /// </summary>
        /// <param name="fileName">Path of the file to load</param>
        /// <returns></returns>
        public List<DocumentationSettings> LoadSettings(Project project, string fileName)
        {
            // Returns an empty list when the file is missing. Otherwise it resolves each saved
            // element and its processes against the diagrams already loaded, so it must run after
            // diagrams are loaded. Entries whose element cannot be found are dropped.
            List<DocumentationSettings> settings = new List<DocumentationSettings>();

            if (File.Exists(fileName))
            {
                XmlDocument xmlDoc = new XmlDocument();
                xmlDoc.XmlResolver = null;
                xmlDoc.Load(fileName);
                XmlNode node = xmlDoc.SelectSingleNode("/DocumentationSettings/SelectedDiagrams");

                // SelectedDiagrams is optional; when it is absent, the project's selection is left
                // unchanged.
                if (node != null)
                {
                    List<string> selectedDiagrams = new List<string>();
                    foreach (XmlNode n in node.ChildNodes)
                    {
                        string id = n.Attributes["idDiagram"].Value;
                        selectedDiagrams.Add(id);
                    }
                    project.SelectedDiagramsInDocumentation = selectedDiagrams;
                }


                // The Settings node must be present. Each Element child is resolved by its type
                // attribute.
                node = xmlDoc.SelectSingleNode("/DocumentationSettings/Settings");
                foreach (XmlNode n in node.ChildNodes)
                {
                    DocumentationSettings sett = new DocumentationSettings();
                    object element = null;
                    string id = n.Attributes["idElement"].Value;
                    string typeString = n.Attributes["type"].Value;
                    //looks for the element
                    if (typeString == "BusinessProcessDiagram")
                    {
                        element = getDiagram(project, id);
                    }
                    else if (typeString == "Pool")
                    {
                        foreach (BusinessProcessDiagram diagram in project.Diagrams)
                        {
                            Pool p = diagram.GetPool(id);
                            if (p != null)
                            {
                                element = p;
                                break;
                            }
                        }
                    }
                    else if (typeString == "EmbeddedSubProcess")
                    {
                        foreach (BusinessProcessDiagram diagram in project.Diagrams)
                        {
                            foreach (SubProcess proc in diagram.GetSubProcesses(true))
                            {
                                Guid guid = proc.Id.Id;
                                if (guid.ToString() == id)
                                {
                                    element = proc;
                                    break;
                                }
                            }
                        }
                    }
                    if (element != null)
                    {
                        sett.Element = element;
                        //load process documentation settings
                        List<ProcessDocSettings> processes = new List<ProcessDocSettings>();
                        foreach (XmlNode n2 in n.ChildNodes)
                        {
                            ProcessDocSettings proc = new ProcessDocSettings();
                            string procId = n2.Attributes["idProcess"].Value;
                            //load process
                            if (id == procId && element is GraphicalElement)
                            {
                                proc.Process = (GraphicalElement)element;
                            }
                            // For a diagram element, the process is looked up among its pools,
                            // then among its embedded subprocesses. For other elements, the
                            // process falls back to a search of every diagram by identifier.
                            if (element is BusinessProcessDiagram)
                            {
                                BusinessProcessDiagram diagram = (BusinessProcessDiagram)element;
                                proc.Process = diagram.GetPool(procId);
                                if (proc.Process == null)
                                {
                                    foreach (SubProcess subProc in diagram.GetSubProcesses(true))
                                    {
                                        if (subProc is EmbeddedSubProcess)
                                        {
                                            if (subProc.Id.Id.ToString() == procId)
                                            {
                                                proc.Process = subProc;
                                            }
                                        }
                                    }
                                }
                            }
                            else if (proc.Process == null)
                            {
                                GraphicalElement graphElement = null;
                                foreach (BusinessProcessDiagram diagram in project.Diagrams)
                                {
                                    graphElement = diagram.GetElement(procId);
                                    if (graphElement != null)
                                    {
                                        break;
                                    }
                                }
                                proc.Process = graphElement;
                            }
                            //gets graphic elements
                            if (proc.Process != null)
                            {
                                foreach (XmlNode n3 in n2.ChildNodes)
                                {
                                    string idGraphic = n3.Attributes["idGraphicalElement"].Value;
                                    // Pools resolve each element in their process first, then in
                                    // the pool itself. Embedded subprocesses search only their own
                                    // elements. Unresolved identifiers are skipped.
                                    if (proc.Process is Pool)
                                    {
                                        Pool tempPool = (Pool)proc.Process;
                                        GraphicalElement graphicalElement = tempPool.ProcessRef.GetGraphicalElement(idGraphic);
                                        if (graphicalElement != null)
                                        {
                                            proc.Elements.Add(graphicalElement);
                                        }
                                        else
                                        {
                                            graphicalElement = tempPool.GetElement(idGraphic);
                                            if (graphicalElement != null)
                                            {
                                                proc.Elements.Add(graphicalElement);
                                            }
                                        }
                                    }
                                    else if (proc.Process is EmbeddedSubProcess)
                                    {
                                        EmbeddedSubProcess subp = (EmbeddedSubProcess)proc.Process;
                                        GraphicalElement graphicalElement = subp.GetGraphicalElement(idGraphic);
                                        if (graphicalElement != null)
                                        {
                                            proc.Elements.Add(graphicalElement);
                                        }
                                    }
                                }
                                // A process is kept only if at least one element resolved and no
                                // process with the same Id is already listed, so repeated Process
                                // nodes add a single entry.
                                if (proc.Elements.Count > 0)
                                {
                                    bool exist = false;
                                    foreach (ProcessDocSettings prodSett in processes)
                                    {
                                        if (prodSett.Process.Id == proc.Process.Id)
                                        {
                                            exist = true;
                                        }
                                    }
                                    if (!exist)
                                    {
                                        processes.Add(proc);
                                    }
                                }
                            }
                        }
                        sett.Settings = processes;
                        settings.Add(sett);
                    }
                }
            }
            return settings;
        }

        /// <summary>
        /// Load the version from preferences file. 
        /// </summary>
        /// <param name="fileName">Path of the file to load</param>
        /// <returns></returns>
        public string LoadPreferencesVersion(string fileName)
        {
            // Returns an empty string when the file or its Version attribute is missing;
            // IsOldVersion treats that as an old archive.
            string ver = "";

            if (File.Exists(fileName))
            {
                XmlDocument xmlDoc = new XmlDocument();
                xmlDoc.XmlResolver = null;
                xmlDoc.Load(fileName);
                XmlNode node = xmlDoc.SelectSingleNode("/ProjectPreferences");
                if (node.Attributes["Version"] != null)
                {
                    ver = node.Attributes["Version"].Value;
                }
            }
            return ver;
        }

        /// <summary>
        /// Linear search comparing each diagram's Guid string with id; returns null when none
        /// matches.
        /// </summary>
        private BusinessProcessDiagram getDiagram(Project project, string id)
        {
            foreach (BusinessProcessDiagram diagram in project.Diagrams)
            {
                if (diagram.Id.Id.ToString() == id)
                {
                    return diagram;
                }
            }
            return null;
        }

        /// <summary>
        /// Returns the process of the first pool whose process Guid string equals id, or null if
        /// there is none.
        /// </summary>
        private Process getProcess(BusinessProcessDiagram diagram, string id)
        {
            foreach (Pool p in diagram.Pools)
            {
                if (p.ProcessRef.Id.Id.ToString() == id)
                {
                    return p.ProcessRef;
                }
            }
            return null;
        }

        /// <summary>
        /// Load the custom properties from a zip file
        /// </summary>
        /// <param name="project">project</param>
        /// <param name="folder">Folder</param>
        private void loadCustomProperties(Project project, string folder)
        {
            // Definitions are read from the extracted Documentation folder. The finally block
            // deletes the file whether or not the import succeeds.
            string fileNameCustPropertiesDefinition = CUSTOM_PROPERTIES_FILENAME;
            string fileCustPropertiesDefinition = Path.Combine(Path.Combine(folder, DOCUMENT_DIRECTORYNAME), fileNameCustPropertiesDefinition);

            try
            {
                // A missing manager is created, so project.CustomProperties is never null after
                // Load.
                if (project.CustomProperties == null)
                {
                    project.CustomProperties = new CustomPropertyManager();
                }

                if (File.Exists(fileCustPropertiesDefinition))
                {
                    project.CustomProperties.import(fileCustPropertiesDefinition);
                }

                // Values are loaded after definitions because the attachment rebasing looks up
                // each value's property through getCustomProperty.
                loadCustomPropertyItems(project, folder);

            }
            catch (Exception)
            {
                throw;
            }
            finally
            {
                if (File.Exists(fileCustPropertiesDefinition))
                {
                    File.Delete(fileCustPropertiesDefinition);
                }
                if (File.Exists(Path.Combine(Path.Combine(folder, DOCUMENT_DIRECTORYNAME), CUSTOM_PROPERTIES_FILENAME)))
                {
                    File.Delete(Path.Combine(Path.Combine(folder, DOCUMENT_DIRECTORYNAME), CUSTOM_PROPERTIES_FILENAME));
                }
            }
        }

        /// <summary>
        /// Load the action list from a zip file
        /// </summary>
        /// <param name="project">project</param>
        /// <param name="folder">Folder</param>
        private void loadActions(Project project, string folder)
        {
            // Imports Actions.act first so the action list exists. It then recreates an empty
            // Actions folder, extracts Actions.zip into it and deletes the zip.
            try
            {
                //Loads action collection 
                string fileName = Path.Combine(folder, "Actions") + ".act";
                if (File.Exists(fileName))
                {
                    // Actions.act is optional; without it the manager keeps whatever actions it
                    // already held.
                    project.ActionManager.import(fileName, project);
                }
                
                //Clear the actions folder before extracting
                string tempPath = Path.Combine(folder, ACTION_FOLDER);
                if (Directory.Exists(tempPath))
                {
                    Directory.Delete(tempPath, true);
                }
                Directory.CreateDirectory(tempPath);
                if (Directory.Exists(tempPath))
                {
                    string actionFilesZip = Path.Combine(folder, ACTION_ZIP);
                    FileInfo fi = new FileInfo(actionFilesZip);
                    if (fi.Exists && fi.Extension == ".zip")
                    {
                        FastZip actionsFilesZip = new FastZip();
                        if (!Directory.Exists(tempPath))
                        {
                            Directory.CreateDirectory(tempPath);
                        }
                        actionsFilesZip.ExtractZip(fi.FullName, tempPath, "");
                        File.Delete(fi.FullName);
                    }
                    foreach (KeyValuePair<PrireNor.PM.BPMN.Object, Action> item in project.ActionManager.Actions)
                    {
                        Action tmp = item.Value;
                        // For form and spreadsheet actions without a custom property, Content is
                        // pointed at the extracted copy, named the way saveActions wrote it.
                        // Example: key K whose Content ends in a.xls becomes K.xls inside the
                        // staging Actions folder.
                        if (tmp.CustomProperty == null)
                        {
                            //Rewrite the folder path. 
                            if (tmp.Type == ActionType.Form || tmp.Type == ActionType.Spreadsheet)
                            {
                                if (tmp.Content != null)
                                {
                                    FileInfo finame = new FileInfo(tmp.Content);
                                    tmp.Content = Path.Combine(tempPath, item.Key + finame.Extension);
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Loads the custom properties values from the documentation folder
        /// </summary>
        /// <param name="project"></param>
        /// <param name="folder"></param>
        void loadCustomPropertyItems(Project project, string folder)
        {
            try
            {
                if (project.CustomProperties == null)
                {
                    project.CustomProperties = new CustomPropertyManager();
                }

                //Loads Custom properties values
                string documentDirectory = Path.Combine(folder, DOCUMENT_DIRECTORYNAME);
                // CustomPropertyBinder maps the type names stored in the stream to types during
                // deserialization.
                IFormatter formatter = new BinaryFormatter { Binder = new CustomPropertyBinder() };
                // Values are replaced only when both the Documentation folder and the values file
                // exist; otherwise the existing table is kept.
                if (Directory.Exists(documentDirectory) && File.Exists(Path.Combine(documentDirectory, CUSTOM_PROPERTIES_FILENAME_ITEM)))
                {
                    Stream stream = new FileStream(Path.Combine(documentDirectory, CUSTOM_PROPERTIES_FILENAME_ITEM),
                                    FileMode.Open, FileAccess.Read, FileShare.Read);
                    // The deserialized Hashtable replaces the whole values table, keyed by element
                    // Guid as verifyAttachments looks it up.
                    project.CustomProperties.ElementCustomProperties = (Hashtable)formatter.Deserialize(stream);
                    stream.Close();

                    // Ends with a separator because the rebased paths below are built by plain
                    // concatenation onto this prefix.
                    string dirAttachment = Path.Combine(Path.Combine(folder, DOCUMENT_DIRECTORYNAME), ATTACHMENTS_FOLDER + Path.DirectorySeparatorChar);

                    // Every zip left in Documentation, normally AttachedFiles.zip, is unpacked
                    // into Attachments and then deleted. Extraction errors are ignored, so one bad
                    // zip does not stop the load.
                    string[] customPropertiesItemsFiles = Directory.GetFiles(documentDirectory);
                    foreach (string file in customPropertiesItemsFiles)
                    {
                        FileInfo fi = new FileInfo(file);
                        if (fi.Exists && fi.Extension == ".zip")
                        {
                            FastZip customPropItemsFiles = new FastZip();
                            if (!Directory.Exists(dirAttachment))
                            {
                                Directory.CreateDirectory(dirAttachment);
                            }
                            try
                            {
                                customPropItemsFiles.ExtractZip(fi.FullName, dirAttachment, "");
                            }
                            catch { }
                            File.Delete(fi.FullName);
                        }
                    }

                    foreach (DictionaryEntry de in project.CustomProperties.ElementCustomProperties)
                    {
                        // Only List<CustomPropertyValue> entries are examined, and within them
                        // only attachment values that have a Content path.
                        if (de.Value is List<CustomPropertyValue>)
                        {
                            List<CustomPropertyValue> list = (List<CustomPropertyValue>)de.Value;
                            foreach (CustomPropertyValue proValue in list)
                            {
                                if (proValue is AttachmentPropertyValue)
                                {
                                    AttachmentPropertyValue proVal = (AttachmentPropertyValue)proValue;
                                    if (proVal.Content != null)
                                    {
                                        CustomProperty pro = project.CustomProperties.getCustomProperty(proVal.CustomPropertyId);
                                        if (pro != null)
                                        {
                                            if (pro.CustomPropertyType != CustomPropertyType.DatabaseSource) //Database source Content is Empty
                                            {
                                                string[] data;
                                                // Attachment paths are rebased onto the local
                                                // staging folder. Splitting on backslash and on the
                                                // platform separator keeps the last two parts, the
                                                // element folder and the file name. Example: a
                                                // Content ending in g1 and doc.pdf becomes the local
                                                // Attachments folder plus g1 and doc.pdf.
                                                data = proVal.Content.Split(new char[] { '\\', Path.DirectorySeparatorChar });
                                                if (data != null && data.Length >= 2)
                                                {
                                                    //the last data attribute is the real file name
                                                    // the second last is directory name
                                                    proVal.Content = dirAttachment + data[data.Length - 2] + Path.DirectorySeparatorChar + data[data.Length - 1];
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        void loadDocumentationSettings(Project project)
        {
            try
            {
                //reads the documentation settings file to add them to the project
                string tempDirectory = Path.Combine(Project.TEMP_PATH, project.GetHashCode().ToString());
                // Rebuilds the staging path from the hash code, so this must be the same project
                // object that Load extracted into.
                string docSetFile = Path.Combine(tempDirectory, DOCUMENTATION_SETTINGS_FILENAME);
                project.DocumentationSettings = LoadSettings(project, docSetFile);
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Load the last user preferences
        /// </summary>
        /// <param name="project">Project</param>
        /// <param name="folder">folder</param>
        private void loadProjectPreferences(Project project, string folder)
        {
            try
            {
                if (project.ProjectPreferences == null)
                {
                    project.ProjectPreferences = new ProjectPreferences();
                }

                    //Loads the data file with the last preference made for the current project if exits.
                    string preferencesFile = Path.Combine(folder, DOCUMENT_PREFERENCES);
                    // The loaded preferences replace the project's object entirely. A missing file
                    // yields defaults, and a file with a newer format version throws
                    // OldVersionFileException out of Load.
                    project.ProjectPreferences = LoadPreferences(preferencesFile);
                }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Associate the process references from a sub process with the correct diagram
        /// </summary>
        /// <param name="project"></param>
        void relateSubProcess(Project project)
        {
            // Walks the elements of every pool so that each reusable subprocess points at diagram
            // and process objects of this project.
            foreach (BusinessProcessDiagram diagram in project.Diagrams)
            {
                foreach (Pool pool in diagram.Pools)
                {
                    //search for the reusable subprocess
                    relateSubProcess(project, pool.ProcessRef.GraphicalElements);
                }
            }
        }

        void relateSubProcess(Project project, List<GraphicalElement> graphicalElements)
        {
            foreach (GraphicalElement element in graphicalElements)
            {
                if (element is ReusableSubProcess)
                {
                    ReusableSubProcess reusableSubProcess = (ReusableSubProcess)element;
                    //remember the Ids of the old processes
                    string idDiagram = reusableSubProcess.DiagramRef != null ? (reusableSubProcess.DiagramRef.Id).ToString() : String.Empty;
                    string idProcess = reusableSubProcess.ProcessRef != null ? (reusableSubProcess.ProcessRef.Id).ToString() : String.Empty;
                    //clean the references
                    reusableSubProcess.DiagramRef = null;
                    reusableSubProcess.ProcessRef = null;
                    // References are cleared first, so a subprocess whose diagram or process
                    // identifier is not found ends with null references. The process is searched
                    // only within the resolved diagram.
                    if (!String.IsNullOrEmpty(idDiagram))
                    {
                        reusableSubProcess.DiagramRef = getDiagram(project, idDiagram);
                        if (reusableSubProcess.DiagramRef != null && !String.IsNullOrEmpty(idProcess))
                        {
                            reusableSubProcess.ProcessRef = getProcess(reusableSubProcess.DiagramRef, idProcess);
                        }
                    }
                }
                else if (element is EmbeddedSubProcess)
                {
                    // Embedded subprocesses are searched recursively, so reusable subprocesses
                    // nested at any depth are relinked.
                    relateSubProcess(project, ((EmbeddedSubProcess)element).GraphicalElements);
                }
            }
        }

        /// <summary>
        /// UnZips a file placed in a project path
        /// </summary>
        /// <param name="project">Project</param>
        /// <param name="folder">Folder where the file will be unzipped</param>
        /// <returns>List of file names unzipped</returns>
        private ArrayList unZipProjectFile(Project project, string folder)
        {
            // Extracts every entry of project.Path into folder by file name only, ignoring any
            // directories in the entry names. Returns the full paths in archive order.
            ArrayList filesInZip = new ArrayList();

            if (!Directory.Exists(folder))
            {
                Directory.CreateDirectory(folder);
            }

            const int BUFFER_SIZE = 2048;
            try
            {

                // The archive is opened for reading from project.Path, and the using block closes
                // it even when extraction fails.
                using (ZipInputStream s = new ZipInputStream(File.OpenRead(project.Path)))
                {
                    ZipEntry theEntry = null;
                    try
                    {
                        theEntry = s.GetNextEntry();
                    }
                    catch (Exception)
                    {
                        throw;
                    }

                    while (theEntry != null)
                    {

                        try
                        {
                            string fileName = Path.GetFileName(theEntry.Name);
                            string path = Path.Combine(folder, fileName);
                            // The path is listed before the write, so an entry whose extraction
                            // fails is still listed. The empty catch below skips that entry, and
                            // callers check File.Exists.
                            filesInZip.Add(path);


                            using (FileStream streamWriter = File.Create(path))
                            {
                                int size = BUFFER_SIZE;
                                byte[] data = new byte[Convert.ToInt32(s.Length)];
                                while (true)
                                {
                                    size = s.Read(data, 0, data.Length);
                                    if (size > 0)
                                    {
                                        streamWriter.Write(data, 0, size);
                                    }
                                    else
                                    {
                                        break;
                                    }
                                }
                            }
                        }
                        catch (Exception)
                        {
                        }

                        try
                        {
                            // Errors while reading the next entry, such as a corrupt archive,
                            // propagate and abort the load.
                            theEntry = s.GetNextEntry();
                        }
                        catch (Exception)
                        {
                            throw;
                        }
                    }
                }

                return filesInZip;
            }
            catch (Exception)
            {
                throw;
            }
        }

        private void RenameDocumentationFiles(string path)
        {
            if (Directory.Exists(path))
            {
                string[] files = Directory.GetFiles(path);
                foreach (string file in files)
                {
                    if (File.Exists(file))
                    {
                        string newFileName = string.Empty;
                        FileInfo fi = new FileInfo(file);
                        string pathInFile = fi.DirectoryName;

                        // Files whose names contain the legacy CustomProperties.bin name are
                        // mapped by length: a longer name becomes the definitions file, and the
                        // exact name becomes the values file. Example: CustomProperties.bin is
                        // renamed CustomPropertiesValues.bin.
                        if (fi.Name.Contains(CUSTOM_PROPERTIES))
                        {
                            if (fi.Name.Length > CUSTOM_PROPERTIES.Length)
                            {
                                //CustomPropertiesDefinition
                                newFileName = CUSTOM_PROPERTIES_FILENAME;
                            }
                            else if (fi.Name.Length == CUSTOM_PROPERTIES.Length)
                            {
                                //CustomPropertiesValue
                                newFileName = CUSTOM_PROPERTIES_FILENAME_ITEM;
                            }

                            if (!string.IsNullOrEmpty(newFileName))
                            {
                                path = Path.Combine(pathInFile, newFileName);
                                // Renaming copies and then deletes, and it is skipped when the
                                // target already exists, leaving both files in place.
                                if (!File.Exists(path))
                                {
                                    fi.CopyTo(path);
                                    fi.Delete();
                                }
                            }
                        }
                    }
                }
            }
        }

        private ArrayList RenameFiles(ArrayList filesInZip)
        {
            // Builds the new list of paths for Load; files missing on disk are dropped from it.
            ArrayList newFilesInZip = new ArrayList();
            foreach (string file in filesInZip)
            {
                if (File.Exists(file))
                {
                    string fileName = Path.GetFileName(file);
                    string newFileNamePart = string.Empty;
                    // The new name is the text after the last underscore. Example:
                    // x_Preferences.bpp becomes Preferences.bpp, and a name without underscores
                    // stays the same.
                    string[] tempFileName = fileName.Split('_');
                    newFileNamePart = tempFileName[tempFileName.Length - 1];
                    if (newFileNamePart.EndsWith("_"))
                    {
                        newFileNamePart = newFileNamePart.Remove(newFileNamePart.Length - 1);
                    }
                    FileInfo fi = new FileInfo(file);
                    string pathInFile = fi.DirectoryName;

                    // XML files are instead named after the Id attribute of their first Package
                    // element, giving that Id plus .xml.
                    if (fi.Extension.CompareTo(".xml") == 0)
                    {
                        XmlDocument doc = new XmlDocument();
                        doc.XmlResolver = null;
                        doc.Load(fi.FullName);
                        XmlNodeList packageNodeList = doc.GetElementsByTagName("Package");
                        if (packageNodeList.Count > 0)
                        {
                            XmlNode packageNode = packageNodeList[0];
                            string externalName = packageNode.Attributes["Id"].Value;
                            newFileNamePart = externalName + fi.Extension;
                        }
                    }
                    string path = string.Empty;
                    if (!string.IsNullOrEmpty(newFileNamePart))
                    {
                        path = Path.Combine(pathInFile, newFileNamePart);
                        // If the target already exists, the file is not moved, but the target path
                        // is still listed, so Load reads the existing file.
                        if (!File.Exists(path))
                        {
                            fi.CopyTo(path);
                            fi.Delete();
                        }
                    }
                    else
                    {
                        path = file;
                    }
                    newFilesInZip.Add(path);
                }
            }
            return newFilesInZip;
        }

        private bool IsOldVersion(string filePath)
        {
            FileInfo fi = new FileInfo(filePath);
            if (fi.Exists && fi.Name.Contains(DOCUMENT_PREFERENCES))
            {
                string ver = LoadPreferencesVersion(fi.FullName);
                if (ver != "")
                {
                    string fileVersion = "";
                    foreach (string part in ver.Split('.'))
                    {
                        fileVersion += part;
                    }
                    int fileVersionNumber = int.Parse(fileVersion);
                    string currentVersion = "";
                    foreach (string part in "1.5.0.1".Split('.'))
                    {
                        currentVersion += part;
                    }
                    int currentVersionNumber = int.Parse(currentVersion);
                    return (fileVersionNumber < currentVersionNumber);
                }
                return true;
            }
            return false;
        }

        #endregion
    }
}
