/*
 * Wraps the PrimerSetDesign section of the parent assay's current application settings. The
 * section is looked up again through the assay on every access. The constructor rejects an assay
 * without that section, CopySettings replaces it with a copy from another setup node, and Xml
 * returns its markup.
 */
using System;
using System.Xml;
using Telvonix.SequenceFramework.Analysis;
using Telvonix.SequenceFramework.Exceptions;

namespace FrameworkAssayDesign
{
    public class CPrimerSetDesign
    {
        private CAssay _assay;

        public CPrimerSetDesign(CAssay parent)
        {
            _assay = parent;

            if (primerSetAnalysis == null)
            {
                throw new PyroException("Malformed Xml for primer set settings");
            }
        }

        public void CopySettings(XmlNode assaySetupNode)
        {
            XmlNode src = assaySetupNode.SelectSingleNode("PrimerSetDesign");
            XmlNode dest = this.primerSetAnalysis;

            // ReplaceChild needs a node owned by the same document, so the source is imported
            // first.
            XmlNode importedCopy = dest.OwnerDocument.ImportNode(src, true);
            XmlNode parent = CAssayXMLUtils.GetSettingsFor(this._assay.AllSettings().DocumentElement, _assay.ApplicationType);
            parent.ReplaceChild(importedCopy, dest);
        }

        private XmlNode primerSetAnalysis
        {
            get
            {
                return _assay.CurrentApplicationSettings.SelectSingleNode("PrimerSetDesign");
            }
        }

        public String Xml { get { return primerSetAnalysis.OuterXml; } }

    }
}
