/*
 * Holds a project's assays in one ordered collection. It tracks which assay is active, a counter
 * used for default assay names, and a project-level edited flag. It saves the project as XML that
 * lists each assay's file path. The constructor wires AssayAdded and AssayRemoved to the project's
 * own handlers, so every add or remove marks the project edited, raises Edited, and then raises
 * ActiveAssayChanged. Loading a project reads each listed path back through the same add path and
 * then clears the edited flag.
 */
namespace FrameworkAssayDesign
{
    using Telvonix.SequenceFramework.Analysis;
    using System;
    using System.Collections.Generic;
    using System.Xml;

    public class CProject
    {
        private const string DEFAULTASSAYNAME = "Assay";
        private const string DEFAULTPROJECTNAME = "Untitled";
        private int activeAssayIdx;
        private CAssayCollection assays;
        private int assayCounter;
        private bool isEdited;
        private string name;
        private string path;

        public event AssayHandler ActiveAssayChanged;

        public event AssayHandler AssayRemoved;

        public event AssayHandler AssayAdded;

        public event ProjectHandler ProjectEmpty;

        public event ProjectHandler Edited;

        public CProject()
        {
            this.InitializeComponent();
        }

        public CProject(string projectXmlPath)
        {
            this.InitializeComponent();
            this.LoadProject(projectXmlPath);
        }

        public CAssay AddExistingAssay(string assayPath)
        {
            CAssay assay = null;
            if (this.UniqueAssayPath(assayPath))
            {
                assay = this.LoadAssay(assayPath);
            }
            return assay;
        }

        public CAssay AddNewAssay()
        {
            return this.AddNewAssay(AssayType.CPG);
        }

        /// <summary>
        /// The default name is based on the number of assays created here, not on the current
        /// count; for example, after two new or cloned assays the counter is 2 and the next one is
        /// named "Assay3", even if one of them was removed. Assays loaded from disk do not advance
        /// the counter.
        /// </summary>
        public CAssay AddNewAssay(AssayType type)
        {
            CAssay newAssay = new CAssay(this, "Assay" + (this.assayCounter + 1).ToString());
            newAssay.ApplicationType = type;
            this.SetupNewlyCreatedAssay(newAssay);
            return newAssay;
        }

        public CAssay CloneAssay(CAssay oldAssay)
        {
            CAssay newAssay = new CAssay(oldAssay, this);
            newAssay.AssayName = "Assay" + (this.assayCounter + 1).ToString();
            this.SetupNewlyCreatedAssay(newAssay);
            return newAssay;
        }

        /// <summary>
        /// Returns null when the index is at or past the end; a negative index is not filtered and
        /// is passed straight to the collection indexer.
        /// </summary>
        private CAssay GetAssay(int assayIdx)
        {
            CAssay assay;
            if (assayIdx < this.assays.Count)
            {
                assay = this.assays[assayIdx];
            }
            else
            {
                assay = null;
            }
            return assay;
        }

        /// <summary>
        /// The handlers are subscribed in this order, so on every add or remove the Edited event
        /// fires before ActiveAssayChanged. With the path still null, PathToName returns "Untitled"
        /// here.
        /// </summary>
        private void InitializeComponent()
        {
            this.name = "Untitled";
            this.path = null;
            this.isEdited = false;
            this.activeAssayIdx = -1;
            this.name = this.PathToName();
            this.assays = new CAssayCollection();
            this.AssayAdded += new AssayHandler(this.OnProjectEdit);
            this.AssayRemoved += new AssayHandler(this.OnProjectEdit);
            this.AssayAdded += new AssayHandler(this.OnActiveAssayChanged);
            this.AssayRemoved += new AssayHandler(this.OnActiveAssayChanged);
        }

        /// <summary>
        /// A loaded assay is appended and becomes the active one. Raising AssayAdded goes through
        /// OnProjectEdit, which sets the project's edited flag.
        /// </summary>
        private CAssay LoadAssay(string assayPath)
        {
            CAssay assay = new CAssay(assayPath, this);
            assay.AssayPathChanged += new AssayHandler(this.OnAssayPathChanged);
            this.assays.Add(assay);
            this.activeAssayIdx = this.assays.Count - 1;
            if (this.AssayAdded != null)
            {
                this.AssayAdded(assay, new EventArgs());
            }
            return assay;
        }

        private void LoadProject(string path)
        {
            this.path = path;
            XmlDocument xmlDoc = new XmlDocument();
            xmlDoc.Load(path);
            this.assays.Clear();
            // Each Project/Assay element's text is taken as one assay file path and loaded in
            // document order, so the last one listed ends up active.
            XmlNodeList assayNodes = xmlDoc.SelectNodes("Project/Assay");
            for (int i = 0; i < assayNodes.Count; i++)
            {
                this.LoadAssay(assayNodes.Item(i).InnerText);
            }
            // This is cleared after the loop because each LoadAssay call raised AssayAdded, which
            // set the flag through OnProjectEdit.
            this.isEdited = false;
        }

        /// <summary>
        /// The assay argument is ignored; listeners get the current ActiveAssay, which after a
        /// removal is the last remaining assay, or null if none remain.
        /// </summary>
        private void OnActiveAssayChanged(CAssay assay, EventArgs e)
        {
            if (this.ActiveAssayChanged != null)
            {
                this.ActiveAssayChanged(this.ActiveAssay, new EventArgs());
            }
        }

        private void OnAssayPathChanged(CAssay assay, EventArgs e)
        {
        }

        private void OnProjectEdit(CAssay assay, EventArgs e)
        {
            this.isEdited = true;
            if (this.Edited != null)
            {
                this.Edited(this, new EventArgs());
            }
        }

        /// <summary>
        /// Takes the last backslash- or slash-separated segment up to its first dot, so "C:\data\run.v2.xml"
        /// gives "run".
        /// </summary>
        private string PathToName()
        {
            string name;
            if (this.path != null)
            {
                string[] pathParts = this.path.Split(new char[] { '\\', '/' });
                // A path that ends in a separator leaves an empty last segment, which gives an
                // empty name.
                string[] nameParts = pathParts[pathParts.Length - 1].Split(new char[] { '.' });
                name = nameParts[0];
            }
            else
            {
                name = "Untitled";
            }
            return name;
        }

        /// <summary>
        /// After a removal, the last remaining assay becomes active, or the index becomes -1 when
        /// none remain. AssayRemoved is raised before the assay's results are cleared, so handlers
        /// still see those results. ProjectEmpty fires only when the list becomes empty. An assay
        /// that is not in the list causes an exception.
        /// </summary>
        public void RemoveAssay(CAssay assay)
        {
            int idx = this.assays.IndexOf(assay);
            if (idx >= 0)
            {
                this.assays.Remove(assay);
                this.activeAssayIdx = this.assays.Count - 1;
                if (this.AssayRemoved != null)
                {
                    this.AssayRemoved(assay, new EventArgs());
                }
                assay.Results.ClearResults();
                assay = null;
                if ((this.assays.Count == 0) && (this.ProjectEmpty != null))
                {
                    this.ProjectEmpty(this, new EventArgs());
                }
                GC.Collect();
            }
            else
            {
                throw new Exception("Assay does not exist in collection");
            }
        }

        /// <summary>
        /// The counter is increased before the assay is added, so the name the caller built from
        /// counter+1 matches the new counter value. AssayPathChanged is subscribed only after
        /// AssayAdded has been raised.
        /// </summary>
        private void SetupNewlyCreatedAssay(CAssay newAssay)
        {
            this.assayCounter++;
            this.assays.Add(newAssay);
            this.activeAssayIdx = this.assays.Count - 1;
            if (this.AssayAdded != null)
            {
                this.AssayAdded(newAssay, new EventArgs());
            }
            newAssay.AssayPathChanged += new AssayHandler(this.OnAssayPathChanged);
        }

        /// <summary>
        /// Writes only the project file and not the assays themselves, which SaveAssays handles. It
        /// returns false and writes nothing when no path has been set yet.
        /// </summary>
        public bool SaveProject()
        {
            bool isSaved;
            if (this.path != null)
            {
                if (this.name == "Untitled")
                {
                    this.name = this.PathToName();
                }
                XmlDocument xmlDoc = this.ToXml();
                xmlDoc.Save(this.path);
                this.isEdited = false;
                isSaved = true;
            }
            else
            {
                isSaved = false;
            }
            return isSaved;
        }

        /// <summary>
        /// Stores the path so that later SaveProject calls write to this file. If the name is still
        /// the default, it is then taken from the new file name.
        /// </summary>
        public void SaveProjectAs(string filePath)
        {
            this.path = filePath;
            XmlDocument xmlDoc = this.ToXml();
            xmlDoc.Save(filePath);
            if (this.name == "Untitled")
            {
                this.name = this.PathToName();
            }
            this.isEdited = false;
        }

        public void SaveAssayAs(string filePath, CAssay assay)
        {
            assay.SaveAssayAs(filePath);
        }

        public void SaveAssays()
        {
            for (int i = 0; i < this.assays.Count; i++)
            {
                this.assays[i].SaveAssay();
            }
        }

        /// <summary>
        /// Builds a Project root that holds one ProjectName element, followed by one Assay element
        /// per assay in list order. LoadProject reads back only the Assay elements.
        /// </summary>
        public XmlDocument ToXml()
        {
            XmlDocument document = new XmlDocument();
            document.AppendChild(document.CreateElement("Project"));
            XmlElement nameNode = document.CreateElement("ProjectName");
            nameNode.InnerText = this.name;
            document.DocumentElement.AppendChild(nameNode);
            for (int i = 0; i < this.assays.Count; i++)
            {
                XmlElement pathNode = document.CreateElement("Assay");
                pathNode.InnerText = this.assays[i].Path;
                document.DocumentElement.AppendChild(pathNode);
            }
            return document;
        }

        /// <summary>
        /// The comparison is exact and case-sensitive, and the loop stops at the first match. An
        /// empty path never matches, so it always counts as unique.
        /// </summary>
        public bool UniqueAssayPath(string filePath)
        {
            bool isUnique = true;
            for (int i = 0; isUnique && (i < this.assays.Count); i++)
            {
                if ((filePath.Length > 0) && (this.assays[i].Path == filePath))
                {
                    isUnique = false;
                }
            }
            return isUnique;
        }

        public CAssay ActiveAssay
        {
            get
            {
                // Returns null when there are no assays or when the active index is -1.
                if ((this.assays.Count > 0) && (this.activeAssayIdx >= 0))
                {
                    return this.assays[this.activeAssayIdx];
                }
                return null;
            }
        }

        public int Count
        {
            get
            {
                return this.assays.Count;
            }
        }

        /// <summary>
        /// This returns the live collection, so any change made through it raises no project events
        /// and does not move the active index.
        /// </summary>
        public CAssayCollection AssayList
        {
            get
            {
                return this.assays;
            }
        }

        public int NrOfAssays
        {
            get
            {
                return this.assays.Count;
            }
        }

        public string Path
        {
            get
            {
                return this.path;
            }
        }

        /// <summary>
        /// Returns true if the project flag is set or any assay reports AssayEdited, checking
        /// assays in order until the first edited one.
        /// </summary>
        public bool ProjectEdited
        {
            get
            {
                bool isEdited = false;
                for (int i = 0; !isEdited && (i < this.assays.Count); i++)
                {
                    if (this.assays[i].AssayEdited)
                    {
                        isEdited = true;
                    }
                }
                return (isEdited || this.isEdited);
            }
        }

        public string ProjectName
        {
            get
            {
                return this.name;
            }
            set
            {
                this.name = value;
            }
        }
    }
}
