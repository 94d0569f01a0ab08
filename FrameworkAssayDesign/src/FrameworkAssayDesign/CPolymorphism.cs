using System;
using System.Collections.Generic;
using FrameworkAssayDesign;
using Telvonix.SequenceFramework.Sequence;

namespace FrameworkAssayDesign
{
	/// <summary>
	/// Wrapper class for the framework polymorphism. Exposes the members of the 
	/// polymorphism you need.
	/// </summary>
	public class CPolymorphism
	{
		private Polymorphism polymorphism;

		#region Methods and constructor

		/// <summary>
		/// Listen to this event to know when the Preferred Allele changes its value.
		/// </summary>
		public event PolymorphismHandler PreferredAlleleChanged;


		/// <summary>
		/// Listen to this event to know when the name of the polymorphism changes
		/// </summary>
		public event PolymorphismHandler NameChanged;

		/// <summary>
		/// Default Constructor
		/// </summary>
		/// <param name="p">Polymorphism to wrap</param>
		public CPolymorphism(Polymorphism p)
		{
			polymorphism = p;
		}
		#endregion


		#region Properties

		/// <summary>
		/// Get the polymorphism object
		/// </summary>
		public Polymorphism Polymorphism
		{
			get
			{
				return polymorphism;
			}
		}


		/// <summary>
		/// Get and sets the polymorphism name
		/// if the value of the new name is different trigger the NameChanged event
		/// </summary>
		public string Name
		{
			get
			{
				return polymorphism.Name;
			}
			set
			{
				// The old name is compared before the write so the event fires only on a real
				// change; assigning the same name raises nothing.
				bool needUpdate = (polymorphism.Name == value) ? false : true;
				polymorphism.Name = value;

				/*Trigger event*/
				if (needUpdate && NameChanged != null)
					NameChanged(this, new EventArgs());
			}
		}

		/// <summary>
		/// Get the polymorphism Type
		/// </summary>
		public string Type
		{
			get
			{
				return polymorphism.TypeName;
			}
		}

		/// <summary>
		/// Get the Polymorphism position
		/// </summary>
		public int Position
		{
			get
			{
				return polymorphism.Position;
			}
		}

		/// <summary>
		/// Get the polymorphism position within the representation
		/// </summary>
		public int PosInRepresentation
		{
			get
			{
				return polymorphism.PosInRepresentation;
			}
		}

		/// <summary>
		/// Get and set the preferred allele index.
		/// Values out of range are ignored by the setter.
		/// </summary>
		public int PreferredAlleleIdx
		{
			get
			{
				return polymorphism.SelectedAllele;
			}
			set
			{
				// A negative or too-large index is silently dropped, the selection stays as it
				// was, and no PreferredAlleleChanged event is raised here.
				if (value >= 0 && value < polymorphism.Alleles.Count)
				{
					polymorphism.SelectedAllele = value;
				}
			}
		}

		/// <summary>
		/// Get and set the allele that the user wants to use.
		/// The setter will trigger PreferredAlleleChanged event if the 
		/// allele is found within the polymorphism.
		/// </summary>
		public string PreferredAllele
		{
			get
			{
				// Throws if SelectedAllele does not index into Alleles, for example after Alleles
				// was replaced by a shorter list.
				return this.polymorphism.Alleles[this.polymorphism.SelectedAllele];
			}
			set
			{
				List<String> ali = polymorphism.Alleles;
				// IndexOf uses ordinal string equality and returns the first match, so a duplicate
				// allele always resolves to its first position.
				int idx = ali.IndexOf(value);
				if (idx >= 0)
				{
					// The old allele is read before SelectedAllele is overwritten so the event can
					// report both values.
					string oldAllele = ali[polymorphism.SelectedAllele];
					polymorphism.SelectedAllele = idx;

					/*Trigger Event*/
					if (PreferredAlleleChanged != null)
						PreferredAlleleChanged(this, new PreferredAlleleChangedEventArgs(value, oldAllele));
				}
				else
				{
					// An allele not in the list throws and leaves the selection unchanged.
					throw (new Exception("Assay does not exist in collectioIndex out of range"));
				}

			}
		}

		/// <summary>
		/// Get and set the list of Alleles
		/// </summary>
		public List<string> Alleles
		{
			get
			{
				return polymorphism.Alleles;
			}
			set
			{
				// The list is stored as given, with no check that SelectedAllele still indexes
				// into it.
				polymorphism.Alleles = value;
			}
		}

		/// <summary>
		/// Get the representation
		/// </summary>
		public string Representation
		{
			get
			{
				return polymorphism.Representation;
			}
		}
		#endregion

		#region Overrides
		///<summary>
		///ToString method
		///</summary>
		public override string ToString()
		{
			return polymorphism.ToString();
		}
		#endregion


	}
}
