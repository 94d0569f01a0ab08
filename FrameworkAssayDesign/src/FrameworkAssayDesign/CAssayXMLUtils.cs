/*
 * Upgrades an assay XML tree to the layout that keeps per-assay-type settings under pdex/Setup,
 * and copies editable values from one settings tree into another. ConvertAssayToLatest works on a
 * copy of the input. If Setup is already present, it returns that copy. Otherwise it inserts a
 * default settings tree and fills each AssayType's sections from the old top-level
 * SequencingPrimerDesign, PCRPrimerDesign and PrimerSetDesign sections, then drops those old
 * sections. ImportSettings matches nodes by element name and writes only into nodes marked
 * editable="true".
 */
using System;
using System.Xml;
using Telvonix.SequenceFramework.Analysis;
using System.Xml.XPath;
using System.Windows.Forms;
using Telvonix.SequenceFramework.Exceptions;
using System.IO;

namespace FrameworkAssayDesign
{
    public class CAssayXMLUtils
    {
        // inject a setup node into the assay and copy the old values into it
        public static XmlDocument ConvertAssayToLatest(XmlNode input)
        {
            XmlDocument output = new XmlDocument();
            // A deep import, so the caller's node and document are left untouched.
            output.AppendChild(output.ImportNode(input, true));

            if (IsLatestVersion(output))
                return output;

            XmlNode pdex = output.SelectSingleNode("pdex");
            XmlNode sequencingParameters = pdex.SelectSingleNode("SequencingPrimerDesign");
            XmlNode pcrParameters = pdex.SelectSingleNode("PCRPrimerDesign");
            XmlNode primerSetParameters = pdex.SelectSingleNode("PrimerSetDesign");

            // inject the new settings node
            string setup_path;
            XmlDocument setupNodeDoc = LoadDefaultSettings(out setup_path);
            XmlElement settingsNode = (XmlElement)output.ImportNode(setupNodeDoc.DocumentElement, true);
            // Places the new settings just before the old PCR section.
            pdex.InsertBefore(settingsNode, pcrParameters);

            // move the settings
            foreach (AssayType assayType in Enum.GetValues(typeof(AssayType)))
            {
                XmlNode assaySettings = GetSettingsFor(settingsNode, assayType);
                ImportSettings(sequencingParameters, assaySettings.SelectSingleNode("SequencingPrimerDesign"));
                ImportSettings(pcrParameters, assaySettings.SelectSingleNode("PCRPrimerDesign"));
                ImportSettings(primerSetParameters, assaySettings.SelectSingleNode("PrimerSetDesign"));
            }

            // Removal waits until every assay type has read the old sections.
            pdex.RemoveChild(sequencingParameters);
            pdex.RemoveChild(pcrParameters);
            pdex.RemoveChild(primerSetParameters);

            return output;
        }

        private static bool IsEditable(XmlNode node)
        {
            XmlAttribute editable = node.Attributes["editable"];
            return (editable != null && editable.Value.ToLower() == "true");
        }

        /// <summary>
        /// Recurses down dest, pairing each element child with the first same-named child of src. A
        /// missing partner gives null and ends that branch.
        /// </summary>
        private static void ImportSettings(XmlNode src, XmlNode dest)
        {
            if (src == null || dest == null)
                return;

            // Only element children count, so a node holding just text counts as a leaf.
            int destChildElements = 0;

            foreach (XmlNode d in dest.ChildNodes)
            {
                if (d is XmlElement)
                {
                    ImportSettings(src.SelectSingleNode(d.Name), d);
                    destChildElements++;
                }
            }

            if (IsEditable(dest))
            {
                if (destChildElements == 0)
                {
                    // Example: an editable leaf with text 60 whose source holds 58 ends up holding
                    // 58.
                    dest.InnerText = src.InnerText;

                    return;
                }

                // Only valid editable node with children is a list atm.
                XmlAttribute option_type = dest.Attributes["type"];

                // For a list, only the Selected value is copied. The option entries stay as dest
                // has them.
                if (option_type != null && option_type.Value.ToLower() == "list")
                {
                    XmlNode srcSelected = src.SelectSingleNode("Selected");
                    XmlNode destSelected = dest.SelectSingleNode("Selected");

                    if (destSelected != null && srcSelected != null)
                        destSelected.InnerText = srcSelected.InnerText;
                }
            }
        }

        /// <summary>
        /// Public wrapper taking dest first, unlike ImportSettings.
        /// </summary>
        public static void ImportEditableSettings(XmlElement dest, XmlNode srcSetupNode)
        {
            ImportSettings(srcSetupNode, dest);
        }

        public static bool IsLatestVersion(System.Xml.XmlNode input)
        {
            return (input.SelectSingleNode("pdex/Setup") != null);
        }

        public static XmlNode GetSettingsFor(XmlNode settings, AssayType assayType)
        {
            return settings.SelectSingleNode(assayType.ToString());
        }

        public static XmlDocument LoadDefaultSettings()
        {
            string setup_path;
            return LoadDefaultSettings(out setup_path);
        }

        /// <summary>
        /// Prefers the per-user AssaySetup.xml and falls back to XML/default.xml under the startup
        /// folder. setup_path reports which file was chosen. Load throws if that file cannot be
        /// read.
        /// </summary>
        public static XmlDocument LoadDefaultSettings(out string setup_path)
        {
            setup_path = null;

            string user_defined_default = Application.UserAppDataPath + "/AssaySetup.xml";

            if (!File.Exists(user_defined_default))
                user_defined_default = Application.StartupPath + "/XML/default.xml";

            setup_path = user_defined_default;

            XmlDocument defaultDoc = new XmlDocument();
            defaultDoc.Load(user_defined_default);
            return defaultDoc;
        }
    }
}
