namespace FrameworkAssayDesign
{
	using System;
	using System.Xml;
	using System.Xml.Schema;
	using System.Xml.XPath;
	using Telvonix.SequenceFramework.Exceptions;
	using System.Globalization;

	/// <summary>
	/// This class encapsulates the sequencing primer design settings the user can tweak
	/// </summary>
	/// <remarks>Since it will take some time to separate the application settings into sequence analysis/qPCR/sequencing settings
	/// and I don't want to change the underlying XML structure, I'm separating the sequencing primer design settings in a class
	/// that can be nicely encapsulated in a separate tab in the PD Settings Form.
	/// 
	/// This class's return values are all nicely formatted and can be plugged into the PD setting form's controls without changing anything.
	/// </remarks>
	public class CSequencingPD
	{
		private CAssay _assay;

		internal event GenerateEventHandler GenerateSeqPrimersChanged;

		public CSequencingPD(CAssay parent)
		{
			_assay = parent;
			// The checks short-circuit in this order because the three later nodes are looked up
			// under SequencingPrimerDesign. If that node is missing, the PyroException is thrown
			// before any of them is read.
			if (this.sequencingPrimerDesign == null
				|| this.primerCandidateGenerator == null
				|| this.sequencingPrimerAnalysis == null
				|| this.s2AAnalysis == null)
			{
				throw new PyroException("Malformed Xml for sequencing primer settings");
			}
		}

		public void CopySettings(XmlNode assaySetupNode)
		{
			XmlNode newNode = assaySetupNode.SelectSingleNode("SequencingPrimerDesign");
			// The direction flags are applied through the setters first so that
			// GenerateSeqPrimersChanged fires. Replacing the whole node below raises no event.
			bool fwd = Boolean.Parse(newNode.SelectSingleNode("GeneralSettings/GenerateForwardPrimers").InnerText);
			
			if (fwd != this.GenerateForwardPrimers)
			{
				this.GenerateForwardPrimers = fwd;
			}

			bool rev = Boolean.Parse(newNode.SelectSingleNode("GeneralSettings/GenerateReversePrimers").InnerText);

			if (rev != this.GenerateReversePrimers)
			{
				this.GenerateReversePrimers = rev;
			}

			XmlNode oldNode = this.sequencingPrimerDesign;

			// Get a node for the appropriate document
			XmlNode tmpNode = oldNode.OwnerDocument.ImportNode(newNode, true);

			// ReplaceChild requires oldNode to be a direct child of appSetupNode.
			XmlNode appSetupNode = CAssayXMLUtils.GetSettingsFor(
				_assay.AllSettings().DocumentElement, _assay.ApplicationType);
			
			// Replace the daughter node
			appSetupNode.ReplaceChild(tmpNode, oldNode);
		}

		#region Node shortcuts
		/// <summary>
		/// Each lookup runs again on every access, so after CopySettings replaces the node all
		/// properties read the new subtree.
		/// </summary>
		private XmlNode sequencingPrimerDesign
		{
			get
			{
				return _assay.CurrentApplicationSettings.SelectSingleNode("SequencingPrimerDesign");
			}
		}
		private XmlNode primerCandidateGenerator
		{
			get
			{
				return sequencingPrimerDesign.SelectSingleNode("GeneralSettings");
			}
		}
		private XmlNode sequencingPrimerAnalysis
		{
			get
			{
				return sequencingPrimerDesign.SelectSingleNode("SequencingPrimerAnalysis");
			}
		}

		private XmlNode s2AAnalysis
		{
			get
			{
				return sequencingPrimerDesign.SelectSingleNode("S2AAnalysis");
			}
		}

		private XmlNode GenerateForwardPrimersNode
		{
			get
			{
				return primerCandidateGenerator.SelectSingleNode("GenerateForwardPrimers");
			}
		}
		private XmlNode GenerateReversePrimersNode
		{
			get
			{
				return primerCandidateGenerator.SelectSingleNode("GenerateReversePrimers");
			}
		}
		#endregion Node shortcuts

		#region Primer design (candidate generator) settings
		public string Xml
		{
			get
			{
				return sequencingPrimerDesign.OuterXml;
			}
		}

		public bool GenerateForwardPrimers
		{
			get
			{
				return Boolean.Parse(this.GenerateForwardPrimersNode.InnerText);
			}
			set
			{
				// The current reverse flag is passed back so that only the forward flag changes.
				this.SetGenerateFlags(value, this.GenerateReversePrimers);
			}
		}

		public bool GenerateReversePrimers
		{
			get
			{
				return Boolean.Parse(this.GenerateReversePrimersNode.InnerText);
			}
			set
			{
				this.SetGenerateFlags(this.GenerateForwardPrimers, value);
			}
		}

		public double OptimalMeltingTemperature
		{
			get
			{
				// LCID 1033 with useUserOverride false gives a fixed decimal point whatever the
				// user's locale. For example, 62.5 is always stored as "62.5".
				CultureInfo ci = new CultureInfo(1033, false);
				return Double.Parse(
					primerCandidateGenerator.SelectSingleNode("MeltingTemperatureAnalysis/MethodParameters/OptimumTemperature").InnerText,
					ci.NumberFormat);
			}
			set
			{
				CultureInfo ci = new CultureInfo(1033, false);
				primerCandidateGenerator
					.SelectSingleNode("MeltingTemperatureAnalysis/MethodParameters/OptimumTemperature").InnerText = value.ToString(ci.NumberFormat);
			}
		}

		public int MinDistance
		{
			get
			{
				return Int32.Parse(primerCandidateGenerator.SelectSingleNode("MinDistance").InnerText);
			}
			set
			{
				primerCandidateGenerator.SelectSingleNode("MinDistance").InnerText = value.ToString();
			}
		}

		public int MaxDistance
		{
			get
			{
				return Int32.Parse(primerCandidateGenerator.SelectSingleNode("MaxDistance").InnerText);
			}
			set
			{
				primerCandidateGenerator.SelectSingleNode("MaxDistance").InnerText = value.ToString();
			}
		}

		public int MinPrimerLength
		{
			get
			{
				return Int32.Parse(primerCandidateGenerator.SelectSingleNode("MinPrimerLength").InnerText);
			}
			set
			{
				primerCandidateGenerator.SelectSingleNode("MinPrimerLength").InnerText = value.ToString();
			}
		}

		public int MaxPrimerLength
		{
			get
			{
				return Int32.Parse(primerCandidateGenerator.SelectSingleNode("MaxPrimerLength").InnerText);
			}
			set
			{
				primerCandidateGenerator.SelectSingleNode("MaxPrimerLength").InnerText = value.ToString();
			}
		}

		public int MaxPrimerLengthToAnalyze
		{
			get
			{
				return Int32.Parse(sequencingPrimerAnalysis.SelectSingleNode("MaxPrimerLengthToAnalyze").InnerText);
			}
			set
			{
				sequencingPrimerAnalysis.SelectSingleNode("MaxPrimerLengthToAnalyze").InnerText = value.ToString();
			}
		}

		public bool AllowPrimerOverSNP
		{
			get
			{
				return Boolean.Parse(primerCandidateGenerator.SelectSingleNode("AllowPrimerOverSNP").InnerText);
			}
			set
			{
				primerCandidateGenerator.SelectSingleNode("AllowPrimerOverSNP").InnerText = value.ToString();
			}
		}
		#endregion Primer design (candidate generator) settings

		/// <summary>
		/// Setter for GenerateForwardPrimers and GenerateReversePrimers
		/// </summary>
		/// <remarks>Has to be public to work. Do not use except as shortcut setter. If anyone wants to
		/// implement the CChecked coding convention here, feel free :)</remarks>
		public void SetGenerateFlags(bool fwd, bool rev)
		{
			string fwdString = fwd.ToString();
			string revString = rev.ToString();

			XmlNode fwdNode = this.GenerateForwardPrimersNode;
			XmlNode revNode = this.GenerateReversePrimersNode;

			// The comparison is on the stored text and is case-sensitive. An existing "true"
			// differs from the "True" written by bool.ToString, so it counts as a change.
			if (fwdNode.InnerText != fwdString || revNode.InnerText != revString)
			{
				fwdNode.InnerText = fwdString;
				revNode.InnerText = revString;
				// The event is raised once per call, and only when at least one flag's text
				// changed. Both nodes are written before handlers run.
				if (GenerateSeqPrimersChanged != null)
					GenerateSeqPrimersChanged(this);
			}
		}
	}
}
