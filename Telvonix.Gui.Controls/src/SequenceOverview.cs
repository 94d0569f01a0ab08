/*
 * Draws a one-line map of a template sequence and lets the user pick a point on it. Each setter
 * stores its value and calls Refresh. OnPaint rebuilds the whole picture in an off-screen bitmap:
 * shaded bands, polymorphism labels, a dotted sequence line, amplicon and target bars, primer
 * arrows with mispriming sites, and a rectangle for the visible range. Positions map to pixels as
 * the inset plus position times the per-base width, taken from Width and the template's string
 * length. A mouse release turns X back into a base index and raises ChangeOverviewCenter.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Telvonix.SequenceFramework.Analysis;
using Telvonix.SequenceFramework.Sequence;
using Region = Telvonix.SequenceFramework.Analysis.Region;

namespace Telvonix.Gui.Controls
{
	/// <summary>
	/// Summary description for SequenceOverview.
	/// </summary>
	public class SequenceOverview : UserControl
	{
		// The insed from the control boundaries
		private const float sequenceInset = 5f;

		/// <summary>
		/// These pens are static, so every instance shares them. Black pens draw primers and light
		/// grey ones their mispriming sites. The sequencing primer line is 3 pixels wide, against 2
		/// for PCR primers.
		/// </summary>
		private static readonly Pen pcrPrimerPen = new Pen(Color.Black, 2);
		private static readonly Pen misprimingPen = new Pen(Color.LightGray, 2);
		private static readonly Pen sequencingMisprimingPen = new Pen(Color.LightGray, 3);
		private static readonly Pen sequencingPrimerPen = new Pen(Color.Black, 3);
		private static readonly Pen arrowPen = new Pen(Color.Black, 1);
		private static readonly Pen misprimingArrowPen = new Pen(Color.LightGray, 1);
		private static readonly Pen sequencePen = new Pen(Color.LightGray);
		private static readonly Pen targetPen = new Pen(Color.Red);
		private static readonly Pen ampliconPen = new Pen(Color.Blue);
		private static readonly Pen psqSequencePen = new Pen(Color.LightGray);
		private static readonly Pen visibleRectPen = new Pen(Color.FromArgb(50, 255, 0, 0), 2);
		private static readonly Brush polyBrush = Brushes.DarkGray;
		private static readonly Pen polyPen = new Pen(polyBrush);

		private System.ComponentModel.Container components = null;

		// size of the template sequence
		private int sequenceLength = 0;

		// PCR amplicon region
		private Region forwardPCRRegion = null;
		private Region reversePCRRegion = null;

		/// <summary>
		/// Target range in base positions. Nothing is drawn for it unless the length is above zero.
		/// </summary>
		private int targetStart = 0;
		private int targetLength = 0;

		private PCRPrimer forwardPCRPrimer = null;
		private PCRPrimer reversePCRPrimer = null;
		private SequencingPrimer sequencingPrimer = null;

		/// <summary>
		/// Window of bases, given as a first index and a count, outlined by the translucent red
		/// rectangle. OnPaint draws it whatever the values are.
		/// </summary>
		private int numVisibleCharacters = 0;
		private int firstVisibleCharacter = 0;

		private Template template = null;
		private ArrayList polymorphismsPosition = new ArrayList();

		private ArrayList forwardMisprimingSites = new ArrayList();
		private ArrayList reverseMisprimingSites = new ArrayList();
		private ArrayList sequencingMisprimingSites = new ArrayList();

		public SequenceOverview()
		{
			InitializeComponent();
		}

		/// <summary>
		/// Raised on mouse release with the base index under the pointer, or 0 when no sequence
		/// length is known.
		/// </summary>
		public event CenterSequenceHandler ChangeOverviewCenter;

		/// <summary>
		/// Left empty so the control is not erased before OnPaint, which covers the full area with
		/// the bitmap or clears it to white.
		/// </summary>
		protected override void OnPaintBackground(PaintEventArgs args)
		{
		}

		/// <summary>
		/// Repaints at once, since every coordinate comes from the current Width and Height.
		/// </summary>
		protected override void OnResize(EventArgs e)
		{
			base.OnResize (e);

			this.Refresh();
		}


		protected override void OnPaint(PaintEventArgs args)
		{
			try
			{
				// Sets the font to 8 points in the current family, which the label measuring below
				// relies on. If this fails, the old font stays.
				this.Font = new Font(this.Font.FontFamily, 8.0f);
			}
			catch 
			{
			}

			// Drawing goes to a bitmap that reaches the screen only at the end. Any exception,
			// such as the Bitmap constructor failing for a zero-sized control, leaves a blank
			// white control instead of a partial picture.
			try
			{
				using(Bitmap bitmap = new Bitmap(this.Width, this.Height))
				{
					using(Graphics bg = Graphics.FromImage(bitmap))
					{
						// At the default height of 88 the sequence line sits at y 44 and
						// polymorphism labels at y 14. PCR primers go 12 pixels above or 15 below
						// the line, and the sequencing primer 7 above or below.
						float lineLevel = (float) Math.Round(Math.Floor(this.Height / 2.0));
						float sqLevel = 7.0f;
						float pmLevel = 12.0f;


						float polyLevel = lineLevel - 30f;

						// Pixels per base: with Width 210 and 100 bases, (210 - 10) / 100 = 2, so
						// base 30 maps to x 5 + 30 * 2 = 65. With length 0 this float division
						// yields a non-finite value rather than throwing, and the check below
						// returns first.
						float sqWidth = (this.Width - 2 * sequenceInset ) / sequenceLength;

						// set background colour
						bg.Clear(Color.White);

						// With no sequence length, the screen is cleared and the bitmap is dropped
						// undrawn.
						if( sequenceLength <= 0)
						{
							args.Graphics.Clear(Color.White);
							return;
						}

						//******
						//Draw the amplifion region first, as it is the entire background of the sequence
						//*****

						if( forwardPCRRegion != null && reversePCRRegion != null && forwardPCRRegion.Length > 0 && reversePCRRegion.Length > 0 )
						{
							// Lightest band, starting at the forward region and running toward the
							// end of the reverse region; its width also includes the inset. With 2
							// pixels per base, forward start 10, reverse start 80 and length 20,
							// it begins at x 25 with width 5 + 2 * 89 = 183.
							bg.FillRectangle( new SolidBrush( Color.FromArgb( 249, 248, 243 ) ), sequenceInset + sqWidth * forwardPCRRegion.Start, 0, sequenceInset + sqWidth * (reversePCRRegion.Start + reversePCRRegion.Length -forwardPCRRegion.Start - 1), this.Height );
						}

						//*******
						//Now the priming region is drawn 'on top' of the amplifion region
						//*******

						if( ForwardPCRPrimer != null && ReversePCRPrimer != null )
						{
							// Darker band spanning the forward priming position to the reverse
							// priming position plus the reverse primer length. It is painted after
							// the amplicon band so it shows on top.
							bg.FillRectangle( new SolidBrush( Color.FromArgb( 240, 238, 225 ) ),
								sequenceInset + sqWidth * ForwardPCRPrimer.GlobalPrimingPosition, 0, 
							sequenceInset + sqWidth * ( ReversePCRPrimer.GlobalPrimingPosition - ForwardPCRPrimer.GlobalPrimingPosition + ReversePCRPrimer.Length ), this.Height );
						}

						//And finally the sequencing primer region
						if( ForwardPCRPrimer != null && SequencingPrimer != null && SequencingPrimer.Reverse )
						{
							// Darkest band, for the sequencing read. A reverse sequencing primer
							// shades S2A.Length bases ending before its priming position; a
							// forward one shades from its priming position plus its length. Each
							// needs the PCR primer on the other side.
							bg.FillRectangle( new SolidBrush( Color.FromArgb( 233, 231, 213 ) ),
								sequenceInset + sqWidth * (SequencingPrimer.GlobalPrimingPosition - SequencingPrimer.S2A.Length - 1), 0, 
								sequenceInset + sqWidth * (SequencingPrimer.S2A.Length), this.Height );
						}
						else if( ReversePCRPrimer != null && SequencingPrimer != null && !SequencingPrimer.Reverse )
						{
							bg.FillRectangle( new SolidBrush( Color.FromArgb( 233, 231, 213 ) ),
								sequenceInset + sqWidth * (SequencingPrimer.GlobalPrimingPosition + SequencingPrimer.Length), 0, 
								sequenceInset + sqWidth * (SequencingPrimer.S2A.Length - 1), this.Height );
						}


						// draw subsequences
						if(template != null && template.Subsequences != null)
						{
							// Only Polymorphism subsequences are drawn, each as a label above the
							// line with a dotted stem down to it.
							foreach(Subsequence subseq in template.Subsequences)
							{
								float x = sequenceInset + subseq.Position * sqWidth;
								  
								if(subseq is Polymorphism)
								{
									// print IUPAC code
									string str = "";
									// SNPs show their IUPAC code, InDels [], repeats () and
									// unknown ones ?. Any other type keeps an empty label.
									switch(subseq.Type)
									{
										case SubsequenceType.SNP:
											str = ((SNP) subseq).ToIUPAC();
											break;
										case SubsequenceType.InDel:
											str = "[]";
											break;
										case SubsequenceType.Repeat:
											str = "()";
											break;
										case SubsequenceType.Unknown:
											str = "?";
											break;
									}

									SizeF labelSize = bg.MeasureString(str, this.Font);
									
									// The stem has dots every 2 pixels from just below the label
									// to 2 pixels above the line. At height 88, a 13-pixel label
									// gives dots at y 27, 29 and on up to 41.
									for(int i = (int)(polyLevel + labelSize.Height); i < lineLevel - 2; i += 2)
									{
										bg.DrawLine(polyPen, x,i, x, i + 0.5f);
									}

									// Moves x left by half the label width so the text is centred
									// on the position.
									x = x - labelSize.Width /2;
									bg.DrawString(str, this.Font, polyBrush, x, polyLevel);
								}
							}
						}

						// draw sequence
						for( int i = (int)sequenceInset; i < this.Width - sequenceInset; i += 2 )
						{
							// Two dotted rows, just above and just below lineLevel, run across the
							// width between the insets.
							bg.DrawLine( sequencePen, i, lineLevel - 1, i, lineLevel - 0.5f );
							bg.DrawLine( sequencePen, i, lineLevel + 1, i, lineLevel + 1.5f );
						}

						// draw PCR template (if no primers are present)
						if( forwardPCRRegion != null && reversePCRRegion == null)
						{
							// A blue bar for a PCR region appears only when exactly one region is
							// set; with both set, the shaded band stands in for it.
							bg.DrawLine( ampliconPen, sequenceInset + sqWidth * forwardPCRRegion.Start, lineLevel -1, sequenceInset + sqWidth * (forwardPCRRegion.Start + forwardPCRRegion.Length), lineLevel -1 );
							bg.DrawLine( ampliconPen, sequenceInset + sqWidth * forwardPCRRegion.Start, lineLevel +1, sequenceInset + sqWidth * (forwardPCRRegion.Start + forwardPCRRegion.Length), lineLevel +1 );
						}
						if(reversePCRRegion != null && forwardPCRRegion == null)
						{
							bg.DrawLine( ampliconPen, sequenceInset + sqWidth * reversePCRRegion.Start, lineLevel -1, sequenceInset + sqWidth * (reversePCRRegion.Start + reversePCRRegion.Length), lineLevel -1 );
							bg.DrawLine( ampliconPen, sequenceInset + sqWidth * reversePCRRegion.Start, lineLevel +1, sequenceInset + sqWidth * (reversePCRRegion.Start + reversePCRRegion.Length), lineLevel +1 );
						}

						// draw target region
						if(TargetLength > 0)
						{
							// Red double line from TargetStart to TargetStart + TargetLength,
							// drawn over any amplicon bar.
							bg.DrawLine( targetPen, sequenceInset + sqWidth * TargetStart, lineLevel - 1, sequenceInset + sqWidth * (TargetStart + TargetLength), lineLevel -1 );
							bg.DrawLine( targetPen, sequenceInset + sqWidth * TargetStart, lineLevel + 1, sequenceInset + sqWidth * (TargetStart + TargetLength), lineLevel +1 );
						}

						// draw primers
						if(ForwardPCRPrimer != null && ForwardPCRPrimer.Length > 0)
						{
							// Forward primer items sit 12 pixels above the sequence line and point
							// right.
							float y = lineLevel - pmLevel;

							// draw mispriming sites
							if(ForwardPCRPrimer.AllMisprimingSites != null && ForwardPCRPrimer.AllMisprimingSites.Count > 0)
							{
								for(int i = 0; i < ForwardPCRPrimer.AllMisprimingSites.Count; i++)
								{
									PrimingSite site = (PrimingSite) ForwardPCRPrimer.AllMisprimingSites[i];

									if(site.ValidAlleleSpecificity(Template.AlleleSpecificityProfile))
									{
										// A forward mispriming site is drawn only if it fits the
										// template's allele-specificity profile. Its tip goes at
										// the allele-specific x of its right priming position.
										float x = (float) Math.Round(sequenceInset + Template.AlleleSpecificPosition(site.RightPrimingPosition) * sqWidth);
										float x2 = x - 12f;

										bg.DrawLine( misprimingPen, x2 - 1, y, x, y);
										bg.DrawLine( misprimingArrowPen, x, y, x - 1, y);
										bg.DrawLine(misprimingArrowPen, x - 2, y - 2, x - 4, y - 2);
										bg.DrawLine(misprimingArrowPen, x - 3, y - 3, x - 5, y - 3);
										bg.DrawLine(misprimingArrowPen, x - 4, y - 4, x - 5, y - 4);
									}
								}
							}

							// The arrow tip goes at the base after the primer, rounded to a whole
							// pixel. A 13-pixel shaft trails left, and short strokes above the tip
							// form the head.
							float px = (float) Math.Round(sequenceInset + (ForwardPCRPrimer.GlobalPrimingPosition + ForwardPCRPrimer.Length) * sqWidth);
							float px2 = px - 12f;
							

							bg.DrawLine(pcrPrimerPen, px2 - 1, y, px, y);
							bg.DrawLine(arrowPen, px, y, px - 1, y);
							bg.DrawLine(arrowPen, px - 2, y - 2, px - 4, y - 2);
							bg.DrawLine(arrowPen, px - 3, y - 3, px - 5, y - 3);
							bg.DrawLine(arrowPen, px - 4, y - 4, px - 5, y - 4);

							// A small circle at the forward arrow's tail appears only when a
							// reverse sequencing primer is set.
							if( SequencingPrimer != null && SequencingPrimer.Reverse && SequencingPrimer.Length > 0)
							{
								bg.DrawEllipse( arrowPen, px2 - 3, y - 2, 4, 4 );
							}
						}

						if(ReversePCRPrimer != null && ReversePCRPrimer.Length > 0)
						{
							// Reverse primer items sit 15 pixels below the line and point left
							// from their priming position.
							float y = lineLevel + pmLevel;
							// add number of nucleotides in sequencing buffer
							y += 3f;

							if(ReversePCRPrimer.AllMisprimingSites != null && ReversePCRPrimer.AllMisprimingSites.Count > 0)
							{
								for(int i = 0; i < ReversePCRPrimer.AllMisprimingSites.Count; i++)
								{
									PrimingSite site = (PrimingSite) ReversePCRPrimer.AllMisprimingSites[i];

									// Each reverse mispriming site is drawn with its tip at the
									// allele-specific x of its left priming position.
									float x = (float) Math.Round(sequenceInset + Template.AlleleSpecificPosition(site.LeftPrimingPosition) * sqWidth);
									float x2 = x + 12f;

									bg.DrawLine( misprimingPen, x + 1, y - 1, x2, y - 1);

									bg.DrawLine( misprimingArrowPen, x, y - 2, x + 3, y - 2);
									bg.DrawLine( misprimingArrowPen, x + 2, y, x + 4, y );
									bg.DrawLine( misprimingArrowPen, x + 3, y + 1, x + 5, y + 1);
									bg.DrawLine( misprimingArrowPen, x + 4, y + 2, x + 5, y + 2);
								}
							}

							float px = (float) Math.Round(sequenceInset + ReversePCRPrimer.GlobalPrimingPosition * sqWidth);
							float px2 = px + 12f;

							// A circle at the reverse arrow's tail marks a forward sequencing
							// primer.
							if( SequencingPrimer != null && SequencingPrimer.Length > 0 && !SequencingPrimer.Reverse )
							{
								bg.DrawEllipse( arrowPen, px2, y - 2, 4, 4 );
							}

							bg.DrawLine( pcrPrimerPen, px + 1, y - 1, px2, y - 1 );

							bg.DrawLine( arrowPen, px, y - 2, px + 3, y - 2);
							bg.DrawLine( arrowPen, px + 2, y, px + 4, y );
							bg.DrawLine( arrowPen, px + 3, y + 1, px + 5, y + 1);
							bg.DrawLine( arrowPen, px + 4, y + 2, px + 5, y + 2);
						}

						
						// Sequencing mispriming sites need both PCR primers, because a site is
						// kept only if it lies strictly between their priming positions. For
						// example, forward 40 and reverse 300 keep a site spanning 120 to 140 but
						// drop one starting at 35.
						bool bothPcrPrimersSet = ForwardPCRPrimer != null && ReversePCRPrimer != null;

						// draw sequencing primer
						if(SequencingPrimer != null && SequencingPrimer.Length > 0)
						{
							//check for misprimings in sequencing primer region - add the misprimings to the line

							float y = lineLevel;

							// A reverse sequencing primer goes below the line, pointing left from
							// its priming position. A forward one goes above, pointing right to
							// its priming position plus its length.
							if(SequencingPrimer.Reverse)
							{
								y += sqLevel;

								if(SequencingPrimer.AllMisprimingSites != null && SequencingPrimer.AllMisprimingSites.Count > 0)
								{
									if(bothPcrPrimersSet)
									{
										for(int i = 0; i < SequencingPrimer.AllMisprimingSites.Count; i++)
										{
											PrimingSite site = (PrimingSite) SequencingPrimer.AllMisprimingSites[i];

											if(site.ValidAlleleSpecificity(Template.AlleleSpecificityProfile) &&
												ForwardPCRPrimer.GlobalPrimingPosition < site.LeftPosition &&
												ReversePCRPrimer.GlobalPrimingPosition > site.RightPosition)
											{
												// Mispriming marks sit at the allele-specific x of
												// the site's priming position and copy the primer's
												// shape in grey.
												float ix = (float) Math.Round(sequenceInset + Template.AlleleSpecificPosition(site.PrimingPosition) * sqWidth);
												float ix2 = ix + 12f;

												bg.DrawLine(sequencingMisprimingPen, ix + 1, y, ix2, y);
												bg.DrawLine(misprimingArrowPen, ix, y, ix + 1, y);
												bg.DrawLine(misprimingArrowPen, ix + 2, y - 2, ix + 2, y + 2);
											}
										}
									}
								}

								float x = (float) Math.Round(sequenceInset + SequencingPrimer.GlobalPrimingPosition * sqWidth);
								float x2 = x + 12f;


								bg.DrawLine(sequencingPrimerPen, x + 1, y, x2, y);
								bg.DrawLine(arrowPen, x, y, x + 1, y);
								bg.DrawLine(arrowPen, x + 2, y - 2, x + 2, y + 2);
							}
							else
							{
								y -= sqLevel;

								if(SequencingPrimer.AllMisprimingSites != null && SequencingPrimer.AllMisprimingSites.Count > 0)
								{
									if(bothPcrPrimersSet)
									{
										for(int i = 0; i < SequencingPrimer.AllMisprimingSites.Count; i++)
										{
											PrimingSite site = (PrimingSite) SequencingPrimer.AllMisprimingSites[i];

											if(site.ValidAlleleSpecificity(Template.AlleleSpecificityProfile) &&
												ForwardPCRPrimer.GlobalPrimingPosition < site.LeftPosition &&
												ReversePCRPrimer.GlobalPrimingPosition > site.RightPosition)
											{
												float ix = (float) Math.Round(sequenceInset + Template.AlleleSpecificPosition(site.PrimingPosition) * sqWidth);
												float ix2 = ix - 12f;

												bg.DrawLine(misprimingPen, ix2, y, ix, y);
												bg.DrawLine(misprimingArrowPen, ix, y, ix - 1, y);
												bg.DrawLine(misprimingArrowPen, ix - 2, y - 2, ix - 2, y + 2);
											}
										}
									}
								}

								// The tip sits at the base after the primer, with a 12-pixel shaft
								// trailing left.
								float x = (float) Math.Round(sequenceInset + (SequencingPrimer.GlobalPrimingPosition + SequencingPrimer.Length) * sqWidth);
								float x2 = x - 12f;


								bg.DrawLine(sequencingPrimerPen, x - 1, y, x2, y);
								bg.DrawLine(arrowPen, x, y, x - 1, y);
								bg.DrawLine(arrowPen, x - 2, y - 2, x - 2, y + 2);
							}
						}

						// draw visible range
						bg.DrawRectangle(visibleRectPen, sequenceInset + firstVisibleCharacter * sqWidth, lineLevel - 20, 2 + numVisibleCharacters * sqWidth, 40);


						// Copies the finished picture to the screen in one call.
						args.Graphics.DrawImage(bitmap, 0, 0);
					}
				}
			}
			catch {
				// Any failure while drawing leaves the control blank white and does not propagate.
				args.Graphics.Clear(Color.White);
			}
		}

		protected override void OnMouseUp(MouseEventArgs args)
		{
			if(ChangeOverviewCenter != null)
			{
				int center = 0;

				if(sequenceLength != 0)
				{
					float sqWidth = (this.Width - 2*sequenceInset ) / sequenceLength;

					// Reverses the paint mapping and truncates. With Width 210 and 100 bases, X
					// 105 gives (105 - 5) / 2 = 50. The handler gets the value as computed, which
					// can be negative or past the last base near the edges.
					center = (int)((args.X - sequenceInset) / sqWidth);
				}

				ChangeOverviewCenter(center);
			}
		}

		public Template Template
		{
			get
			{
				return template;
			}
			set
			{
				// Sequence length is the character count of the template's string form. A null
				// template sets it to 0, so OnPaint shows only a white control.
				template = value;

				if(template != null)
				{
					sequenceLength = template.ToString().Length;
				}
				else
				{
					sequenceLength = 0;
				}

				this.Refresh();
			}
		}

		/// <summary>
		/// Each setter below stores its value and repaints through Refresh, so setting several
		/// properties repaints once per property.
		/// </summary>
		public Region ForwardPCRRegion
		{
			get 
			{ 
				return forwardPCRRegion;
			}
			set
			{
				forwardPCRRegion = value;
				this.Refresh();
			}
		}

		public Region ReversePCRRegion
		{
			get
			{ 
				return reversePCRRegion;
			}
			set
			{
				reversePCRRegion = value;
				this.Refresh();
			}
		}


		public int TargetStart
		{
			get 
			{	
				return targetStart; 
			}
			set { targetStart = value; this.Refresh(); }
		}

		public int TargetLength
		{
			get 
			{	
				return targetLength; 
			}
			set { targetLength = value; this.Refresh(); }
		}

		public PCRPrimer ForwardPCRPrimer
		{   
			get { return forwardPCRPrimer; }
			set { forwardPCRPrimer = value; this.Refresh(); }
		}

		public PCRPrimer ReversePCRPrimer
		{   
			get { return reversePCRPrimer; }
			set { reversePCRPrimer = value; this.Refresh(); }
		}

		public SequencingPrimer SequencingPrimer
		{   
			get { return sequencingPrimer; }
			set { sequencingPrimer = value; this.Refresh(); }
		}

		public int NumVisibleCharacters
		{   
			get { return numVisibleCharacters; }
			set { numVisibleCharacters = value; this.Refresh(); }
		}

		public int FirstVisibleCharacter
		{   
			get { return firstVisibleCharacter; }
			set { firstVisibleCharacter = value; this.Refresh(); }
		}

		/// <summary>
		/// Disposes the designer container if one exists. The static pens and brush are not
		/// disposed here, since all instances share them.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		private void InitializeComponent()
		{
			this.Name = "SequenceOverview";
			this.Size = new System.Drawing.Size(240, 88);

		}
	}
}
