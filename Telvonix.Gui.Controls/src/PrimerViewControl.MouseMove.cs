/*
 * Handles mouse movement over the primer view in two modes. With no button held, it picks a
 * tooltip by trying, in order, the free-energy and melting-temperature graph bars, converted CpG
 * positions on either template row, the primer row labels in the left margin, and the three primer
 * warning icons; the first match wins. It then chooses a resize, splitter or default cursor, and
 * repaints when nothing is selected. With the left button held, it performs whichever drag
 * mouseTarget names: graph height, resizing or moving the forward, reverse or sequencing primer,
 * resizing or moving the two PCR primer regions, or else extending the selection end, then
 * auto-scrolls when the cursor leaves the sequence area. Pixel X maps to a template column through
 * stringWidth, the horizontal scroll value and a seven-column left margin, and primer edits
 * rebuild the primer from the template and set editedPrimer.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Collections;
using Telvonix.SequenceFramework.Analysis;
using Telvonix.SequenceFramework.Sequence;
using Region = Telvonix.SequenceFramework.Analysis.Region;

namespace Telvonix.Gui.Controls
{
	public partial class PrimerViewControl : System.Windows.Forms.UserControl
	{

		/// <summary>
		/// Shares mouseDownLocation between the two modes: the hover path stores the
		/// content-relative cursor point in it, while the drag path updates only its X, so a drag
		/// keeps the Y recorded at the last hover. mouseTarget and mouseDownOffsetX are read here
		/// but not set.
		/// </summary>
		private void PrimerView_MouseMove( object o, MouseEventArgs args )
		{
			// The whole body runs inside one try whose catch is empty, so an exception at any
			// step, such as an index outside deltaG or meltingTemperatures, skips the remaining
			// steps of this event, including the Refresh calls.
			try
			{
				// Hover path. resetToolTip stays true until some stage sets a tooltip, and each
				// later stage runs only while it is still true, so stages earlier in this block
				// take priority.
				if( args.Button == MouseButtons.None )
				{
					// AutoScrollPosition.Y is zero or negative, so subtracting it turns the client
					// Y into a content Y; Y 50 with the view scrolled 200 px down gives 250.
					mouseDownLocation = new PointF( args.X, args.Y - AutoScrollPosition.Y );
					bool resetToolTip = true;

					// Graph tooltips are tried only when a graph is shown and the content Y lies
					// above the graph's bottom, taken as ruler height plus graph height plus 10 px
					// of slack.
					if( ( MeltingTemperatureGraph || FreeEnergyGraph ) && ( args.Y - AutoScrollPosition.Y ) < ( GRAPH_HEIGHT + RULER_HEIGHT + 10 ) )
					{
						// The rectangle at index i is paired with deltaG[i], so the first
						// rectangle containing the point chooses the value.
						if( deltaGRects != null && FreeEnergyGraph )
						{
							for( int i = 0; i < deltaGRects.Count; i++ )
							{
								RectangleF rect = (RectangleF)deltaGRects[i];
								if( rect.Contains( args.X, args.Y - AutoScrollPosition.Y ) )
								{
									// The stored value is shifted back by maxDG and divided by
									// 1000; deltaG[i] = -3000 with maxDG = -1250 gives -4.25 after
									// rounding to two decimals.
									double tmpValue = ( deltaG[i] + maxDG )/1000;
									tmpValue = Math.Round( tmpValue, 2 );
									string value = tmpValue.ToString();
									// Commas become dots so the tooltip shows a decimal point even
									// when the current culture formats doubles with a decimal
									// comma.
									value = "dG = " + value.Replace( ",", "." );
									toolTip1.SetToolTip( this, value );
									resetToolTip = false;
									break;
								}
							}
						}

						// Runs only when the free-energy pass set nothing, so where a dG bar and a
						// Tm bar both contain the point, the dG tooltip wins.
						if( resetToolTip && tmRects != null && MeltingTemperatureGraph )
						{

							for( int i = 0; i < tmRects.Count; i++ )
							{
								RectangleF rect = (RectangleF)tmRects[i];
								if( rect.Contains( args.X, args.Y - AutoScrollPosition.Y ) )
								{
									// Unlike the dG pass, the value is not looked up by rectangle
									// index but by the template column under the cursor: X /
									// stringWidth, plus the scroll value, minus the seven-column
									// margin. With stringWidth 10, scroll 20 and X 130 this gives
									// 13 + 20 - 7 = 26.
									int location = (int)( args.X/stringWidth ) + hScrollBar.Value - 7;
									// minTm is added back to the stored value before rounding to
									// two decimals.
									double tmpValue = Math.Round( ( meltingTemperatures[ location ]  + minTm ), 2 );
									string value = tmpValue.ToString();
									value = "Tm = " + value.Replace( ",", "." );
									toolTip1.SetToolTip( this, value );
									resetToolTip = false;
									break;
								}
							}
						}
					}

					// Same content-relative Y that was stored in mouseDownLocation.Y above.
					int mouseYOffset = args.Y - AutoScrollPosition.Y;

					// convertedCpGBases is keyed by template column; when it is null the bisulfite
					// hint is skipped entirely.
					if( convertedCpGBases != null )
					{
						if( resetToolTip )
						{
							// Accepts either the forward or the reverse template row; each range
							// includes its top edge and excludes its bottom edge.
							if( ( mouseYOffset >= TEMPLATE_LOCATION.Y &&
								  mouseYOffset < ( TEMPLATE_LOCATION.Y + TEMPLATE_SIZE.Height ) ) 
								||
								( mouseYOffset >= REVERSE_TEMPLATE_LOCATION.Y &&
								  mouseYOffset < ( REVERSE_TEMPLATE_LOCATION.Y + REVERSE_TEMPLATE_SIZE.Height ) ) )
							{
								// Uses the same column mapping as the Tm lookup, so the hint
								// covers the whole width of a matching column on either template
								// row.
								int position = (int)( args.X/stringWidth ) + hScrollBar.Value - 7;
								if( convertedCpGBases.ContainsKey( position ) )
								{
									toolTip1.SetToolTip( this, "Possible Bisulfite Treatment Control" );
									resetToolTip = false;
								}
							}
						}
					}					

					if( resetToolTip )
					{
						// The leftmost seven columns hold the primer row labels, and hovering a
						// label row gives the matching show/hide hint. Unlike the graph and
						// template checks, these rows are tested against the client Y as received,
						// with strict bounds.
						if( args.X < stringWidth*7 )
						{
							if( args.Y > FORWARD_PRIMER_LOCATION.Y && args.Y < ( FORWARD_PRIMER_LOCATION.Y + FORWARD_PRIMER_SIZE.Height ) )
							{	
								toolTip1.SetToolTip( this, "Show/Hide forward PCR primer annealing sites" );
								resetToolTip = false;
							}
							else if( args.Y > REVERSE_PRIMER_LOCATION.Y && args.Y < ( REVERSE_PRIMER_LOCATION.Y + REVERSE_PRIMER_SIZE.Height ) )
							{	
								toolTip1.SetToolTip( this, "Show/Hide reverse PCR primer annealing sites" );
								resetToolTip = false;
							}
							else if( args.Y > SEQUENCING_PRIMER_LOCATION.Y && args.Y < ( SEQUENCING_PRIMER_LOCATION.Y + SEQUENCING_PRIMER_SIZE.Height ) )
							{
								toolTip1.SetToolTip( this, "Show/Hide sequencing primer annealing sites" );
								resetToolTip = false;
							}
						}
					}

					// Each of the three warning blocks needs the primer and its warnings map to
					// exist, and the cursor on that primer's row with inclusive Y bounds.
					if( forwardPCRPrimer != null && forwardPCRPrimer.AnalysisResult.Warnings != null )
					{
						if( resetToolTip && args.Y >= FORWARD_PRIMER_LOCATION.Y && args.Y <= ( FORWARD_PRIMER_LOCATION.Y + FORWARD_PRIMER_SIZE.Height ) )
						{
							// The icon area starts 4 px right of the primer box and is treated as
							// 20 px wide (4 + 16), inclusive at both ends; a box at X 100 with
							// width 180 gives a hit range of 284 to 304.
							int warningIconLeft = (int)FORWARD_PRIMER_LOCATION.X + (int)FORWARD_PRIMER_SIZE.Width + 4;
							if( args.X >= warningIconLeft && args.X <= warningIconLeft + 4 + 16 )
							{
								// nl starts empty and becomes CRLF after the first message, so
								// messages from every list in the map are joined one per line with
								// no leading break; an empty map yields an empty tooltip.
								string warnings = "";
								string nl = "";
								foreach( ArrayList warningList in forwardPCRPrimer.AnalysisResult.Warnings.Values )
								{
									for( int i = 0; i < warningList.Count; i++ )
									{
										warnings += ( nl + warningList[ i ] );
										nl = "\r\n";
									}
								}

								toolTip1.SetToolTip( this, warnings );
								resetToolTip = false;
							}
						}
					}

					if( reversePCRPrimer != null && reversePCRPrimer.AnalysisResult.Warnings != null )
					{
						if( resetToolTip && args.Y >= REVERSE_PRIMER_LOCATION.Y && args.Y <= ( REVERSE_PRIMER_LOCATION.Y + REVERSE_PRIMER_SIZE.Height ) )
						{
							int warningIconLeft = (int)REVERSE_PRIMER_LOCATION.X + (int)REVERSE_PRIMER_SIZE.Width + 4;
							// For the reverse primer the icon moves a further 20 pixels right
							// when a primer is biotinylated. The hit width here is the real
							// width of warningImage.
							if( biotinylatedPrimer != PrimerType.None )
							{
								warningIconLeft += 20;
							}

							if( args.X >= warningIconLeft && args.X <= warningIconLeft + warningImage.Width )
							{
								string warnings = "";
								string nl = "";
								foreach( ArrayList warningList in reversePCRPrimer.AnalysisResult.Warnings.Values )
								{
									for( int i = 0; i < warningList.Count; i++ )
									{
										warnings += ( nl + warningList[ i ] );
										nl = "\r\n";
									}
								}

								toolTip1.SetToolTip( this, warnings );
								resetToolTip = false;
							}
						}
					}

					if( sequencingPrimer != null && sequencingPrimer.AnalysisResult.Warnings != null )
					{
						if( resetToolTip && args.Y >= SEQUENCING_PRIMER_LOCATION.Y && args.Y <= ( SEQUENCING_PRIMER_LOCATION.Y + SEQUENCING_PRIMER_SIZE.Height ) )
						{
							// Uses the same 20 px hit area as the forward primer, placed right of
							// the sequencing primer box; nothing here shifts it for biotinylation.
							int warningIconLeft = (int)SEQUENCING_PRIMER_LOCATION.X + (int)SEQUENCING_PRIMER_SIZE.Width + 4;
							if( args.X >= warningIconLeft && args.X <= warningIconLeft + 4 + 16 )
							{
								string warnings = "";
								string nl = "";
								foreach( ArrayList warningList in sequencingPrimer.AnalysisResult.Warnings.Values )
								{
									for( int i = 0; i < warningList.Count; i++ )
									{
										warnings += ( nl + warningList[ i ] );
										nl = "\r\n";
									}
								}

								toolTip1.SetToolTip( this, warnings );
								resetToolTip = false;
							}
						}
					}

					// The cursor is chosen whether or not a tooltip was set. Rows are tested in a
					// fixed order (sequencing primer, forward region, reverse region, reverse
					// primer, forward primer), so where rows overlap the first one listed decides.
					// On a matched row, the one-column strip at either end of the box gives the
					// resize cursor and the rest gives the default. While locked, all five rows
					// are skipped.
					if( !locked && args.Y >= SEQUENCING_PRIMER_LOCATION.Y && args.Y <= ( SEQUENCING_PRIMER_LOCATION.Y + SEQUENCING_PRIMER_SIZE.Height ) )
					{
						if( ( args.X >= SEQUENCING_PRIMER_LOCATION.X && args.X <= ( SEQUENCING_PRIMER_LOCATION.X + stringWidth ) )
							|| ( args.X >= ( SEQUENCING_PRIMER_LOCATION.X + SEQUENCING_PRIMER_SIZE.Width - stringWidth ) && args.X <= ( SEQUENCING_PRIMER_LOCATION.X + SEQUENCING_PRIMER_SIZE.Width ) ) )
						{
							this.Cursor = Cursors.SizeWE;
						}
						else
						{
							this.Cursor = Cursors.Default;
						}
					}
					else if( !locked && args.Y >= FORWARD_PCR_AREA_LOCATION.Y && args.Y <= ( FORWARD_PCR_AREA_LOCATION.Y + FORWARD_PCR_AREA_SIZE.Height ) )
					{
						if( ( args.X >= FORWARD_PCR_AREA_LOCATION.X && args.X <= ( FORWARD_PCR_AREA_LOCATION.X + stringWidth ) )
							|| ( args.X >= ( FORWARD_PCR_AREA_LOCATION.X + FORWARD_PCR_AREA_SIZE.Width - stringWidth ) && args.X <= ( FORWARD_PCR_AREA_LOCATION.X + FORWARD_PCR_AREA_SIZE.Width ) ) )
						{
							this.Cursor = Cursors.SizeWE;
						}
						else
						{
							this.Cursor = Cursors.Default;
						}
					}
					else if( !locked && args.Y >= REVERSE_PCR_AREA_LOCATION.Y && args.Y <= ( REVERSE_PCR_AREA_LOCATION.Y + REVERSE_PCR_AREA_SIZE.Height ) )
					{
						if( ( args.X >= REVERSE_PCR_AREA_LOCATION.X && args.X <= ( REVERSE_PCR_AREA_LOCATION.X + stringWidth ) )
							|| ( args.X >= ( REVERSE_PCR_AREA_LOCATION.X + REVERSE_PCR_AREA_SIZE.Width - stringWidth ) && args.X <= ( REVERSE_PCR_AREA_LOCATION.X + REVERSE_PCR_AREA_SIZE.Width ) ) )
						{
							this.Cursor = Cursors.SizeWE;
						}
						else
						{
							this.Cursor = Cursors.Default;
						}
					}
					else if( !locked && args.Y >= REVERSE_PRIMER_LOCATION.Y && args.Y <= ( REVERSE_PRIMER_LOCATION.Y + REVERSE_PRIMER_SIZE.Height ) )
					{
						if( ( args.X >= REVERSE_PRIMER_LOCATION.X && args.X <= ( REVERSE_PRIMER_LOCATION.X + stringWidth ) )
							|| ( args.X >= ( REVERSE_PRIMER_LOCATION.X + REVERSE_PRIMER_SIZE.Width - stringWidth ) && args.X <= ( REVERSE_PRIMER_LOCATION.X + REVERSE_PRIMER_SIZE.Width ) ) )
						{
							this.Cursor = Cursors.SizeWE;
						}
						else
						{
							this.Cursor = Cursors.Default;
						}
					}
					else if( !locked && args.Y >= FORWARD_PRIMER_LOCATION.Y && args.Y <= ( FORWARD_PRIMER_LOCATION.Y + FORWARD_PRIMER_SIZE.Height ) )
					{
						if( ( args.X >= FORWARD_PRIMER_LOCATION.X && args.X <= ( FORWARD_PRIMER_LOCATION.X + stringWidth ) )
							|| ( args.X >= ( FORWARD_PRIMER_LOCATION.X + FORWARD_PRIMER_SIZE.Width - stringWidth ) && args.X <= ( FORWARD_PRIMER_LOCATION.X + FORWARD_PRIMER_SIZE.Width ) ) )
						{
							this.Cursor = Cursors.SizeWE;
						}
						else
						{
							this.Cursor = Cursors.Default;
						}
					}
					else if( mouseDownLocation.Y >= ( RULER_HEIGHT + GRAPH_HEIGHT - 2 ) && mouseDownLocation.Y <= ( RULER_HEIGHT + GRAPH_HEIGHT + 2 ) )
					{
						this.Cursor = Cursors.HSplit;
					}
					else
					{
						this.Cursor = Cursors.Default;
					}

					// Clearing only when no stage matched keeps a tooltip set in this event from
					// being wiped, while leaving every hot spot removes the hint.
					if( resetToolTip )
					{
						toolTip1.SetToolTip( this, "" );
					}
					// The hover repaint is skipped while a selection exists.
					if( SelectionLength <= 0 )
					{
						Refresh();
					}
				}
				else
				{
					// Only the left button edits anything; other buttons reach only the final
					// Refresh.
					if( args.Button == MouseButtons.Left )
					{
						// (7 - scroll) * stringWidth is the client X of template column 0, so diff
						// is the cursor's content X minus mouseDownOffsetX. With stringWidth 10,
						// scroll 20, X 200 and offset 30: 200 - 30 + 130 = 300 px, or 30 columns.
						float diff = args.X - mouseDownOffsetX - ( 7 - hScrollBar.Value )*stringWidth;
						if( mouseTarget == MouseTarget.GraphArea )
						{
							// Make sure that we can see the GraphArea
							float tempVal = ( args.Y - AutoScrollPosition.Y ) - RULER_HEIGHT;
							// Heights under 6 px are ignored, so the graph keeps its previous
							// height; this drag is not blocked by locked.
							if( tempVal >= 6 )
								GRAPH_HEIGHT = tempVal;
							Refresh();
						}
						else if( !locked && mouseTarget == MouseTarget.ForwardPCRPrimerLeft )
						{
							// The primer spans PrimingPosition - Length + 1 up to PrimingPosition
							// after AlleleSpecificPosition maps them, and the wanted start is the
							// column under the cursor plus one. The start may not pass the
							// sequencing primer's start or fall below 0, and then may not pass one
							// column beyond the priming end.
							int desiredStart = (int)( ( args.X - ( 7 - hScrollBar.Value )*stringWidth )/stringWidth ) + 1;
							int currentStart = Template.AlleleSpecificPosition( ForwardPCRPrimer.PrimingPosition ) - ForwardPCRPrimer.Length + 1; 
							if( SequencingPrimer != null && desiredStart >= ( Template.AlleleSpecificPosition( SequencingPrimer.PrimingPosition ) - SequencingPrimer.Length + 1 ) )
							{
								desiredStart = Template.AlleleSpecificPosition( SequencingPrimer.PrimingPosition ) - SequencingPrimer.Length + 1;
							}
							else if( desiredStart < 0 )
							{
								desiredStart = 0;
							}

							if( desiredStart > ( Template.AlleleSpecificPosition( ForwardPCRPrimer.PrimingPosition ) + 1 ) )
							{
								desiredStart = Template.AlleleSpecificPosition( ForwardPCRPrimer.PrimingPosition ) + 1;
							}

							if( desiredStart != currentStart )
							{
								try
								{
									PrimingPosition primingPos = new PrimingPosition();
									// The span runs from the new start through the unchanged
									// priming end, so end 100 and start 85 give 16 bases: dragging
									// the left edge changes the length but keeps the end.
									int searchDistance = Template.AlleleSpecificPosition( ForwardPCRPrimer.PrimingPosition ) - desiredStart + 1;
									// ForwardPrimerSequence fills primingPos for the new primer,
									// and its result passes through ConvertSNPToBase. Only a
									// non-empty result replaces ForwardPCRPrimer and sets
									// editedPrimer; an exception in either call leaves the old
									// primer in place.
									string tempPrimerSeq = Template.ForwardPrimerSequence( desiredStart, searchDistance, ref primingPos );
									tempPrimerSeq =  PrimerCandidateGenerator.ConvertSNPToBase( tempPrimerSeq );
									if( tempPrimerSeq != null && tempPrimerSeq.Length > 0 )
									{
										PCRPrimer newPrimer = new PCRPrimer( tempPrimerSeq, Template, false );
										newPrimer.PrimingPosition = primingPos;
										ForwardPCRPrimer = newPrimer;
										editedPrimer = true;
									}
								}
								catch
								{
								}
							}
						}
						else if( !locked && mouseTarget == MouseTarget.ForwardPCRPrimerRight )
						{
							// desiredEnd is the cursor column plus one and currentEnd is the
							// priming position plus one, so they match when the cursor sits on the
							// priming column.
							int desiredEnd = (int)( ( args.X - ( 7 - hScrollBar.Value )*stringWidth )/stringWidth ) + 1;
							int currentEnd = Template.AlleleSpecificPosition( ForwardPCRPrimer.PrimingPosition ) + 1;

							// A non-zero target position, looked up with false for the forward
							// side, caps the end; 0 means no cap.
							int targetPos = GetTargetPosition( false );
							if( targetPos != 0 && desiredEnd > targetPos )
							{
								desiredEnd = targetPos;
							}

							// If isAcceptedPriming rejects the span ending at desiredEnd - 1, the
							// end reverts to currentEnd, which skips the rebuild below.
							if( !isAcceptedPriming( desiredEnd - ForwardPCRPrimer.Length, desiredEnd - 1 ) )
							{
								desiredEnd = currentEnd;
							}

							// Keeps the end at least one column past the start, so the requested
							// length below never drops under 1.
							if( desiredEnd <= ( Template.AlleleSpecificPosition( ForwardPCRPrimer.PrimingPosition ) - ForwardPCRPrimer.Length + 1 ) )
							{
								desiredEnd = Template.AlleleSpecificPosition( ForwardPCRPrimer.PrimingPosition ) - ForwardPCRPrimer.Length + 2;
							}

							if( desiredEnd != currentEnd )
							{
								try
								{
									PrimingPosition primingPos = new PrimingPosition();
									// The start stays fixed and the length is desiredEnd minus the
									// start; start 85 with desiredEnd 105 gives 20.
									string tempPrimerSeq = Template.ForwardPrimerSequence( Template.AlleleSpecificPosition( ForwardPCRPrimer.PrimingPosition ) - ForwardPCRPrimer.Length + 1, 
										desiredEnd - ( Template.AlleleSpecificPosition( ForwardPCRPrimer.PrimingPosition ) - ForwardPCRPrimer.Length + 1 ), ref primingPos );
									tempPrimerSeq =  PrimerCandidateGenerator.ConvertSNPToBase( tempPrimerSeq );
									if( tempPrimerSeq != null && tempPrimerSeq.Length > 0 )
									{
										PCRPrimer newPrimer = new PCRPrimer( tempPrimerSeq, Template, false );
										newPrimer.PrimingPosition = primingPos;
										ForwardPCRPrimer = newPrimer;
										editedPrimer = true;
									}
								}
								catch
								{
								}
							}
						}
						else if( !locked && mouseTarget == MouseTarget.ForwardPCRPrimer )
						{
							// A move keeps the length: the new end is the dragged offset in
							// columns plus the length. The end is then clamped so the start stays
							// at or before the sequencing primer's start and the end is not
							// negative. The target check runs last, so it wins over the earlier
							// clamps.
							int forwardPCRPrimerEnd = (int)( diff/stringWidth ) + ForwardPCRPrimer.Length;
							int forwardPCRPrimerPosition = Template.AlleleSpecificPosition( ForwardPCRPrimer.PrimingPosition );
							int targetPos = GetTargetPosition( false );

							if( SequencingPrimer != null && ( forwardPCRPrimerEnd - ForwardPCRPrimer.Length ) > ( Template.AlleleSpecificPosition( SequencingPrimer.PrimingPosition ) - SequencingPrimer.Length ) )
							{
								forwardPCRPrimerEnd = Template.AlleleSpecificPosition( SequencingPrimer.PrimingPosition ) - SequencingPrimer.Length + ForwardPCRPrimer.Length;
							}
							else if( forwardPCRPrimerEnd < 0 )
							{
								forwardPCRPrimerEnd = 0;
							}

							if( targetPos != 0 && forwardPCRPrimerEnd >= targetPos )
							{
								forwardPCRPrimerEnd = targetPos - 1;
							}

							// An end equal to the current priming position skips the rebuild;
							// otherwise the same length is requested from the shifted start.
							if( forwardPCRPrimerEnd != forwardPCRPrimerPosition )
							{
								try
								{
									PrimingPosition primingPos = new PrimingPosition();
									string tempPrimerSeq = Template.ForwardPrimerSequence( forwardPCRPrimerEnd - ForwardPCRPrimer.Length + 1, ForwardPCRPrimer.Length, ref primingPos );
									tempPrimerSeq =  PrimerCandidateGenerator.ConvertSNPToBase( tempPrimerSeq );
									if( tempPrimerSeq != null && tempPrimerSeq.Length > 0 )
									{
										PCRPrimer newPrimer = new PCRPrimer( tempPrimerSeq, template, false );
										newPrimer.PrimingPosition = primingPos;
										ForwardPCRPrimer = newPrimer;
										editedPrimer = true;
									}
								}
								catch
								{
								}
							}
						}
						else if( !locked && mouseTarget == MouseTarget.ReversePCRPrimerLeft )
						{
							// For reverse primers, the code treats the left edge as priming
							// position + 1 and the right edge as priming position + length. A
							// non-zero target position keeps the left edge right of it.
							int desiredStart = (int)( ( args.X - ( 7 - hScrollBar.Value )*stringWidth )/stringWidth ) + 1;
							int currentStart = Template.AlleleSpecificPosition( ReversePCRPrimer.PrimingPosition ) + 1;
							int targetPos = GetTargetPosition( true );
							if( targetPos != 0 && desiredStart <= targetPos )
							{
								desiredStart = targetPos + 1;
							}

							// If the site is not accepted, desiredStart falls back to the
							// current start, which makes the change check below skip the update.
							if( !isAcceptedPriming( desiredStart - 1, desiredStart + ReversePCRPrimer.Length - 1 ) )
							{
								desiredStart = currentStart;
							}

							// The left edge can move right at most Length columns from its current
							// start, which keeps searchDistance below from going negative.
							if( desiredStart > ( currentStart + ReversePCRPrimer.Length ) )
							{
								desiredStart = currentStart + ReversePCRPrimer.Length;
							}

							if( desiredStart != currentStart )
							{
								try
								{
									PrimingPosition primingPos = new PrimingPosition();
									// The right edge (priming position + length) is the fixed
									// anchor, and the distance back to the new left edge is the
									// length; position 200, length 20 and desiredStart 206 give
									// 15.
									int searchDistance = Template.AlleleSpecificPosition( ReversePCRPrimer.PrimingPosition ) + ReversePCRPrimer.Length + 1 - desiredStart;
									string tempPrimerSeq = Template.ReversePrimerSequence( Template.AlleleSpecificPosition( ReversePCRPrimer.PrimingPosition ) + ReversePCRPrimer.Length,
										searchDistance,  ref primingPos );
									tempPrimerSeq =  PrimerCandidateGenerator.ConvertSNPToBase( tempPrimerSeq );
									if( tempPrimerSeq != null && tempPrimerSeq.Length > 0 )
									{
										PCRPrimer newPrimer = new PCRPrimer( tempPrimerSeq, Template, true );
										newPrimer.PrimingPosition = primingPos;
										ReversePCRPrimer = newPrimer;
										editedPrimer = true;
									}
								}
								catch
								{
								}
							}
						}
						else if( !locked && mouseTarget == MouseTarget.ReversePCRPrimerRight )
						{
							// The right edge must reach at least the sequencing primer's right end
							// (its priming position + length), may not pass the template length,
							// and must stay right of the priming position so at least one base
							// remains.
							int desiredEnd = (int)( ( args.X - ( 7 - hScrollBar.Value )*stringWidth )/stringWidth ) + 1;
							int currentEnd = Template.AlleleSpecificPosition( ReversePCRPrimer.PrimingPosition ) + ReversePCRPrimer.Length;

							if( SequencingPrimer != null && desiredEnd < ( Template.AlleleSpecificPosition( SequencingPrimer.PrimingPosition ) + SequencingPrimer.Length ) )
							{
								desiredEnd = Template.AlleleSpecificPosition( SequencingPrimer.PrimingPosition ) + SequencingPrimer.Length;
							}
							else if( desiredEnd > Template.Length )
							{
								desiredEnd = Template.Length;
							}

							if( desiredEnd <= ( Template.AlleleSpecificPosition( ReversePCRPrimer.PrimingPosition ) ) )
							{
								desiredEnd = Template.AlleleSpecificPosition( ReversePCRPrimer.PrimingPosition ) + 1;
							}

							if( desiredEnd != currentEnd )
							{
								try
								{
									PrimingPosition primingPos = new PrimingPosition();
									// The new sequence ends at desiredEnd and reaches back to the
									// unchanged priming position; position 200 with desiredEnd 230
									// gives 30 bases.
									string tempPrimerSeq = Template.ReversePrimerSequence( desiredEnd, desiredEnd - Template.AlleleSpecificPosition( ReversePCRPrimer.PrimingPosition ), ref primingPos );
									tempPrimerSeq =  PrimerCandidateGenerator.ConvertSNPToBase( tempPrimerSeq );
									if( tempPrimerSeq != null && tempPrimerSeq.Length > 0 )
									{
										PCRPrimer newPrimer = new PCRPrimer( tempPrimerSeq, Template, true );
										newPrimer.PrimingPosition = primingPos;
										ReversePCRPrimer = newPrimer;
										editedPrimer = true;
									}
								}
								catch
								{
								}
							}
						}
						else if( !locked && mouseTarget == MouseTarget.ReversePCRPrimer )
						{
							// The new left position is the dragged offset in columns plus one.
							// Clamps keep the right end at or beyond the sequencing primer's right
							// end and inside the template; the target check comes last and wins.
							int reversePCRPrimerStart = (int)( diff/stringWidth ) + 1;
							int reversePCRPrimerPosition = Template.AlleleSpecificPosition( ReversePCRPrimer.PrimingPosition );
							int targetPos = GetTargetPosition( true );

							if( SequencingPrimer != null && ( reversePCRPrimerStart + ReversePCRPrimer.Length ) < ( Template.AlleleSpecificPosition( SequencingPrimer.PrimingPosition ) + SequencingPrimer.Length ) )
							{
								reversePCRPrimerStart = Template.AlleleSpecificPosition( SequencingPrimer.PrimingPosition ) + SequencingPrimer.Length - ReversePCRPrimer.Length;
							}
							else if( ( reversePCRPrimerStart + ReversePCRPrimer.Length ) > Template.Length )
							{
								reversePCRPrimerStart = Template.Length - ReversePCRPrimer.Length;
							}

							if( targetPos != 0 && reversePCRPrimerStart < targetPos )
							{
								reversePCRPrimerStart = targetPos;
							}

							if( reversePCRPrimerStart != reversePCRPrimerPosition )
							{
								try
								{
									PrimingPosition primingPos = new PrimingPosition();
									// Requested with start + Length as the right-end anchor and
									// the unchanged length.
									string tempPrimerSeq = Template.ReversePrimerSequence( reversePCRPrimerStart + ReversePCRPrimer.Length, ReversePCRPrimer.Length, ref primingPos );
									tempPrimerSeq =  PrimerCandidateGenerator.ConvertSNPToBase( tempPrimerSeq );
									if( tempPrimerSeq != null && tempPrimerSeq.Length > 0 )
									{
										PCRPrimer newPrimer = new PCRPrimer( tempPrimerSeq, Template, true );
										newPrimer.PrimingPosition = primingPos;
										ReversePCRPrimer = newPrimer;
										editedPrimer = true;
									}
								}
								catch
								{
								}
							}
						}
						else if( !locked && mouseTarget == MouseTarget.SequencingPrimerLeft )
						{
							// Sequencing primer edits follow the forward rules when Reverse is
							// false and the reverse rules otherwise. The PCR primer of the same
							// direction is the bound: a forward one cannot start before the
							// forward PCR primer, and a reverse one cannot end after the reverse
							// PCR primer.
							int desiredStart = (int)( ( args.X - ( 7 - hScrollBar.Value )*stringWidth )/stringWidth ) + 1;
							
							if( !SequencingPrimer.Reverse )
							{
								int currentStart = Template.AlleleSpecificPosition( SequencingPrimer.PrimingPosition )  - SequencingPrimer.Length + 1; 
								if( ForwardPCRPrimer != null && desiredStart <= ( Template.AlleleSpecificPosition( ForwardPCRPrimer.PrimingPosition ) - ForwardPCRPrimer.Length ) )
								{
									desiredStart = Template.AlleleSpecificPosition( ForwardPCRPrimer.PrimingPosition ) - ForwardPCRPrimer.Length + 1;
								}
								else if( desiredStart < 0 )
								{
									desiredStart = 0;
								}

								// The start may reach at most the priming position itself, where
								// searchDistance becomes 1.
								if( desiredStart > Template.AlleleSpecificPosition( SequencingPrimer.PrimingPosition ) )
								{
									desiredStart = Template.AlleleSpecificPosition( SequencingPrimer.PrimingPosition );
								}

								if( desiredStart != currentStart )
								{
									try
									{
										PrimingPosition primingPos = new PrimingPosition();
										int searchDistance = Template.AlleleSpecificPosition( SequencingPrimer.PrimingPosition ) - desiredStart + 1;
										string tempPrimerSeq = Template.ForwardPrimerSequence( desiredStart,  searchDistance, ref primingPos );
										tempPrimerSeq =  PrimerCandidateGenerator.ConvertSNPToBase( tempPrimerSeq );
										if( tempPrimerSeq != null && tempPrimerSeq.Length > 0 )
										{
											SequencingPrimer newPrimer = new SequencingPrimer( tempPrimerSeq, Template, false );
											newPrimer.PrimingPosition = primingPos;
											SequencingPrimer = newPrimer;
											editedPrimer = true;
										}
									}
									catch
									{
									}
								}
							}
							else
							{
								// In the reverse case, the left edge may not go below a non-zero
								// target position and stays below priming position + length, so at
								// least one base remains.
								int targetPos = GetTargetPosition( true );
								int currentStart = Template.AlleleSpecificPosition( SequencingPrimer.PrimingPosition );
								if( targetPos != 0 && desiredStart < targetPos )
								{
									desiredStart = targetPos;
								}

								if( desiredStart >= ( Template.AlleleSpecificPosition( SequencingPrimer.PrimingPosition ) + SequencingPrimer.Length ) )
								{
									desiredStart = Template.AlleleSpecificPosition( SequencingPrimer.PrimingPosition ) + SequencingPrimer.Length - 1;
								}

								if( desiredStart != currentStart )
								{
									try
									{
										PrimingPosition primingPos = new PrimingPosition();
										int searchDistance = Template.AlleleSpecificPosition( SequencingPrimer.PrimingPosition ) +  SequencingPrimer.Length - desiredStart;
										string tempPrimerSeq = Template.ReversePrimerSequence( Template.AlleleSpecificPosition( SequencingPrimer.PrimingPosition ) + SequencingPrimer.Length, searchDistance, ref primingPos );
										tempPrimerSeq =  PrimerCandidateGenerator.ConvertSNPToBase( tempPrimerSeq );
										if( tempPrimerSeq != null && tempPrimerSeq.Length > 0 )
										{
											SequencingPrimer newPrimer = new SequencingPrimer( tempPrimerSeq, Template, true );
											newPrimer.PrimingPosition = primingPos;
											SequencingPrimer = newPrimer;
											editedPrimer = true;
										}
									}
									catch
									{
									}
								}
							}
						}
						else if( !locked && mouseTarget == MouseTarget.SequencingPrimerRight )
						{
							int desiredEnd = (int)( ( args.X - ( 7 - hScrollBar.Value )*stringWidth )/stringWidth ) + 1;
							
							if( !SequencingPrimer.Reverse )
							{
								// A non-zero target position caps the end, and the end stays at
								// least one column past the start.
								int targetPos = GetTargetPosition( false );
								int currentEnd = Template.AlleleSpecificPosition( SequencingPrimer.PrimingPosition ) + 1;
								if( targetPos != 0 && desiredEnd > targetPos )
								{
									desiredEnd = targetPos;
								}

								if( desiredEnd <= Template.AlleleSpecificPosition( SequencingPrimer.PrimingPosition ) - SequencingPrimer.Length + 1 )
								{
									desiredEnd = Template.AlleleSpecificPosition( SequencingPrimer.PrimingPosition ) - SequencingPrimer.Length + 2;
								}

								if( desiredEnd != currentEnd )
								{
									try
									{
										PrimingPosition primingPos = new PrimingPosition();
										string tempPrimerSeq = Template.ForwardPrimerSequence( Template.AlleleSpecificPosition( SequencingPrimer.PrimingPosition ) - SequencingPrimer.Length + 1,
											desiredEnd - ( Template.AlleleSpecificPosition( SequencingPrimer.PrimingPosition ) - SequencingPrimer.Length + 1 ), ref primingPos );
										tempPrimerSeq =  PrimerCandidateGenerator.ConvertSNPToBase( tempPrimerSeq );
										if( tempPrimerSeq != null && tempPrimerSeq.Length > 0 )
										{
											SequencingPrimer newPrimer = new SequencingPrimer( tempPrimerSeq, Template, false );
											newPrimer.PrimingPosition = primingPos;
											SequencingPrimer = newPrimer;
											editedPrimer = true;
										}
									}
									catch
									{
									}
								}
							}
							else
							{
								int currentEnd = Template.AlleleSpecificPosition( SequencingPrimer.PrimingPosition ) + SequencingPrimer.Length;
								// In the reverse case, the right end is capped at the reverse PCR
								// primer's right end, or else at the template length.
								if( ReversePCRPrimer != null && desiredEnd > ( Template.AlleleSpecificPosition( ReversePCRPrimer.PrimingPosition ) + ReversePCRPrimer.Length ) )
								{
									desiredEnd = Template.AlleleSpecificPosition( ReversePCRPrimer.PrimingPosition ) + ReversePCRPrimer.Length;
								}
								else if( desiredEnd > Template.Length )
								{
									desiredEnd = Template.Length;
								}

								if( desiredEnd <= ( Template.AlleleSpecificPosition( SequencingPrimer.PrimingPosition ) ) )
								{
									desiredEnd = Template.AlleleSpecificPosition( SequencingPrimer.PrimingPosition ) + 1;
								}

								if( desiredEnd != currentEnd )
								{
									try
									{
										PrimingPosition primingPos = new PrimingPosition();
										string tempPrimerSeq = Template.ReversePrimerSequence( desiredEnd, desiredEnd - Template.AlleleSpecificPosition( SequencingPrimer.PrimingPosition ), ref primingPos );
										tempPrimerSeq =  PrimerCandidateGenerator.ConvertSNPToBase( tempPrimerSeq );
										if( tempPrimerSeq != null && tempPrimerSeq.Length > 0 )
										{
											SequencingPrimer newPrimer = new SequencingPrimer( tempPrimerSeq, Template, true );
											newPrimer.PrimingPosition = primingPos;
											SequencingPrimer = newPrimer;
											editedPrimer = true;
										}
									}
									catch
									{
									}
								}
							}
						}
						else if( !locked && mouseTarget == MouseTarget.SequencingPrimer )
						{
							// The whole-primer move offsets differ from the PCR primer moves by
							// one column (+1 on the end, +2 on the start). The new
							// SequencingPrimer gets its position through the constructor rather
							// than through PrimingPosition.
							if( !SequencingPrimer.Reverse )
							{
								int sequencingPrimerEnd = (int)( diff/stringWidth ) + SequencingPrimer.Length + 1;
								int targetPos = GetTargetPosition( false );
								int sequencingPrimerPosition = Template.AlleleSpecificPosition( SequencingPrimer.PrimingPosition );
								// Keeps the start no earlier than the forward PCR primer's start
								// and the end not negative; the target check runs last and wins.
								if( ForwardPCRPrimer != null && ( sequencingPrimerEnd - SequencingPrimer.Length ) < ( Template.AlleleSpecificPosition( ForwardPCRPrimer.PrimingPosition ) - ( ForwardPCRPrimer.Length ) ) )
								{
									sequencingPrimerEnd = Template.AlleleSpecificPosition( ForwardPCRPrimer.PrimingPosition ) - ForwardPCRPrimer.Length + SequencingPrimer.Length;
								}
								else if( sequencingPrimerEnd < 0 )
								{
									sequencingPrimerEnd = 0;
								}

								if( targetPos != 0 && sequencingPrimerEnd >= targetPos )
								{
									sequencingPrimerEnd = targetPos - 1;
								}

								if( sequencingPrimerEnd != sequencingPrimerPosition )
								{
									try
									{
										PrimingPosition primingPos = new PrimingPosition();
										string tempPrimerSeq = Template.ForwardPrimerSequence( sequencingPrimerEnd - SequencingPrimer.Length + 1, SequencingPrimer.Length, ref primingPos );
										tempPrimerSeq =  PrimerCandidateGenerator.ConvertSNPToBase( tempPrimerSeq );
										if( tempPrimerSeq != null && tempPrimerSeq.Length > 0 )
										{
											SequencingPrimer = new SequencingPrimer( tempPrimerSeq, sequencingPrimerEnd, template, false );
											editedPrimer = true;
										}
									}
									catch
									{
									}
								}
							}
							else
							{
								int sequencingPrimerStart = (int)( diff/stringWidth ) + 2;
								int targetPos = GetTargetPosition( true );
								int sequencingPrimerPosition = Template.AlleleSpecificPosition( SequencingPrimer.PrimingPosition );
								// Keeps the right end within the reverse PCR primer's right end
								// and the template; the target position bounds the start last.
								if( ReversePCRPrimer != null && ( sequencingPrimerStart + SequencingPrimer.Length ) > ( Template.AlleleSpecificPosition( ReversePCRPrimer.PrimingPosition ) + ReversePCRPrimer.Length ) )
								{
									sequencingPrimerStart = Template.AlleleSpecificPosition( ReversePCRPrimer.PrimingPosition ) + ReversePCRPrimer.Length - SequencingPrimer.Length;
								}
								else if( ( sequencingPrimerStart + SequencingPrimer.Length ) > Template.Length )
								{
									sequencingPrimerStart = Template.Length - SequencingPrimer.Length;
								}

								if( targetPos != 0 && sequencingPrimerStart < targetPos )
								{
									sequencingPrimerStart = targetPos;
								}

								if( sequencingPrimerStart != sequencingPrimerPosition )
								{
									try
									{
										PrimingPosition primingPos = new PrimingPosition();
										string tempPrimerSeq = Template.ReversePrimerSequence( sequencingPrimerStart + SequencingPrimer.Length, SequencingPrimer.Length, ref primingPos );
										tempPrimerSeq =  PrimerCandidateGenerator.ConvertSNPToBase( tempPrimerSeq );
										if( tempPrimerSeq != null && tempPrimerSeq.Length > 0 )
										{
											SequencingPrimer = new SequencingPrimer( tempPrimerSeq, sequencingPrimerStart, template, true );
											editedPrimer = true;
										}
									}
									catch
									{
									}
								}
							}
						}
						else if( !locked && mouseTarget == MouseTarget.ForwardPCRArea )
						{
							// The region moves by whole columns with its length unchanged, and
							// only non-negative starts are accepted.
							int interval = (int)( diff/stringWidth );
							if( interval >= 0 )
							{
								ForwardPCRPrimerRegion = new Region( interval, ForwardPCRPrimerRegion.Length );
							}
						}
						else if( !locked && mouseTarget == MouseTarget.ForwardPCRAreaRight )
						{
							// Using one column less of margin makes interval the column under the
							// cursor plus one, so the right edge is exclusive: Start 40 with the
							// cursor over column 59 gives interval 60 and length 20. Only positive
							// lengths are accepted.
							diff = args.X - ( 7 - hScrollBar.Value - 1 )*stringWidth;
							int interval = (int)( diff/stringWidth );
							if( interval > ForwardPCRPrimerRegion.Start )
							{
								ForwardPCRPrimerRegion = new Region( ForwardPCRPrimerRegion.Start, interval - ForwardPCRPrimerRegion.Start );
							}
						}
						else if( !locked && mouseTarget == MouseTarget.ForwardPCRAreaLeft )
						{
							diff = args.X - ( 7 - hScrollBar.Value )*stringWidth;
							int interval = (int)( diff/stringWidth );
							if( interval >= 0 && interval < ForwardPCRPrimerRegion.End - 1 )
							{					
								// The length grows by however far the start moves left, so the
								// right edge stays put: Start 40 and Length 20 dragged to column
								// 35 give Region(35, 25), still ending at 60.
								int length = ForwardPCRPrimerRegion.Length + ( ForwardPCRPrimerRegion.Start - interval );

								ForwardPCRPrimerRegion = new Region( interval, length );
							}
						}
						else if( !locked &&  mouseTarget == MouseTarget.ReversePCRArea )
						{
							int interval = (int)( diff/stringWidth );
							// A move is accepted only if the whole region still fits within
							// TemplateSequence.Length.
							if( interval + ReversePCRPrimerRegion.Length <= TemplateSequence.Length )
							{
								ReversePCRPrimerRegion = new Region( interval, ReversePCRPrimerRegion.Length );
							}
						}
						else if( !locked &&  mouseTarget == MouseTarget.ReversePCRAreaRight )
						{
							diff = args.X - ( 7 - hScrollBar.Value - 1 )*stringWidth;
							int interval = (int)( diff/stringWidth );
							// The right edge is exclusive as in the forward case, capped by the
							// template length, and must stay right of Start.
							if( interval <= TemplateSequence.Length && interval > ReversePCRPrimerRegion.Start )
							{
								ReversePCRPrimerRegion = new Region( ReversePCRPrimerRegion.Start, interval - ReversePCRPrimerRegion.Start );
							}
						}
						else if( !locked &&  mouseTarget == MouseTarget.ReversePCRAreaLeft )
						{
							diff = args.X - ( 7 - hScrollBar.Value )*stringWidth;
							int interval = (int)( diff/stringWidth );
							if( interval < ( ReversePCRPrimerRegion.End - 1 ) )
							{					
								// As with the forward region, the right edge stays fixed while the
								// start moves.
								int length = ReversePCRPrimerRegion.Length + ( ReversePCRPrimerRegion.Start - interval );

								ReversePCRPrimerRegion = new Region( interval, length );
							}
						}
						else
						{
							// Fallback for any other target, including primer targets while
							// locked: the selection end follows the cursor column, clamped to 0.
							// It is skipped when stringWidth is zero.
							if( stringWidth != 0 )
							{
								int selectIndex = (int)Math.Round( args.X/stringWidth ) + hScrollBar.Value - 7;
								selectionEnd = Math.Max( selectIndex, 0 );
							}
						}

						// Auto-scroll right: past the control's right edge, the scroll jumps by
						// the columns beyond the edge plus one, capped at Maximum - VISIBLE_CHARS.
						// With scroll 20, stringWidth 10 and the cursor 35 px past the edge: 20 +
						// 3 = 23, set to 24.
						if( args.X > Width && hScrollBar.Value <= ( hScrollBar.Maximum - VISIBLE_CHARS ) )
						{
							int mouseIndex = hScrollBar.Value + (int)( ( args.X - Width )/stringWidth );
							if( mouseIndex < hScrollBar.Maximum - VISIBLE_CHARS )
							{
								hScrollBar.Value = mouseIndex + 1;
							}
							else
							{
								hScrollBar.Value = hScrollBar.Maximum - VISIBLE_CHARS;
							}
						}
						else if( args.X < ( 7*stringWidth ) && hScrollBar.Value > 0 )
						{
							int mouseIndex = hScrollBar.Value + (int)( ( args.X - ( 7*stringWidth ) )/stringWidth );
							if( mouseIndex < 0 )
							{
								hScrollBar.Value = 0;
							}
							else
							{
								hScrollBar.Value = mouseIndex;
							}
						}
						// Only X is updated; Y keeps the content Y from the last hover.
						mouseDownLocation = new PointF( args.X, mouseDownLocation.Y );
					}					
					// Repaints after every button-held move, whichever button is down.
					Refresh();
				}
			}
			catch
			{}
		}

	}
}
