/*
 * OnPaint draws the whole primer view in one pass. It paints into an off-screen bitmap as tall as
 * the control or its AutoScrollMinSize, whichever is larger, and then copies that bitmap to the
 * screen at the vertical scroll position. It first stacks the rows and stores their positions and
 * sizes in upper-case fields of the class, so those values outlive the call. The rows are the
 * ruler, an optional graph band, the forward PCR region, the forward primer, the sequencing
 * primer, the template and its complement, the reverse primer and the reverse PCR region. When the
 * sequencing primer is reverse, it moves below the two template rows. Every column follows one
 * mapping, x = (index - hScrollBar.Value + 7) * stringWidth, and later drawing covers earlier
 * drawing, so the order of the steps sets what sits on top. On the way the pass rebuilds
 * polymorhicPositions, tmRects and deltaGRects, and at the end it resizes AutoScrollMinSize, which
 * the next paint uses for the bitmap height.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using Telvonix.SequenceFramework.Sequence;
using Telvonix.Gui;
using System.Collections;
using System.Xml.Serialization;
using System.Globalization;

namespace Telvonix.Gui.Controls {
	public partial class PrimerViewControl : System.Windows.Forms.UserControl {

        /// <summary>
        /// The whole body sits inside a try with an empty catch. Any exception, from a null
        /// property or an index past the end of a string, ends this paint before the bitmap is
        /// copied to args.Graphics, so nothing from this pass reaches the screen. base.OnPaint is
        /// not called here, so the control's Paint event is not raised by this override. All
        /// geometry is rebuilt from the current properties on every call, so changing a primer, the
        /// font or the scroll value only needs an Invalidate to show.
        /// </summary>
        protected override void OnPaint(PaintEventArgs args)
        {
            try
            {
                // This two-pixel inset places letters just below the top of their row. It also
                // stops bond lines two pixels short of the primer and template edges they join.
                // The primer rows and the template rows all use it, so changing it moves text and
                // bond ends together.
                int textOffset = 2;
                Font stringFont = this.Font;
                // The bitmap height comes from AutoScrollMinSize.Height, which this same method
                // sets at its end. When the content grows, the larger bitmap therefore appears on
                // the following paint. Example: a 300-pixel control with a minimum scroll height
                // of 420 gets a 420-pixel bitmap, and the last step draws it shifted up by the
                // scroll position.
                int imageHeight = Math.Max(this.Height, this.AutoScrollMinSize.Height);
                // The bitmap and its Graphics are both released in the inner finally block, even
                // when drawing throws.
                Bitmap b = new Bitmap(this.Width, imageHeight);
                Graphics g = Graphics.FromImage(b);
                try
                {
                    // Template index k is drawn at (k - scrollOffset) * stringWidth, so the index
                    // equal to hScrollBar.Value sits seven columns from the left edge. Six of
                    // those seven columns are later covered by the label panel. Example: Value 40
                    // gives scrollOffset 33, so index 40 is drawn at 7 * stringWidth and index 34
                    // at 1 * stringWidth, under the panel.
                    int scrollOffset = hScrollBar.Value - 7;
                    // The ruler height is measured from two digits in the control font on every
                    // paint, so it follows font changes. Every row below starts from it through
                    // currentY.
                    RULER_HEIGHT = g.MeasureString("69", Font).Height;
                    float currentY = RULER_HEIGHT;
                    // The height and width of "W" in the current font set the column pitch and the
                    // row height for all sequence text, primer letters and shapes.
                    SizeF stringSize = g.MeasureString("W", stringFont);
                    // The height is rounded up so that rows land on whole pixels. Half of it is
                    // used below as the size of the cut corners and arrow tips on primer shapes.
                    float stringHeight = (float)Math.Ceiling(stringSize.Height);
                    float halfStringHeight = stringHeight / 2;
                    // The list is replaced before the marker pass fills it, so the spans it holds
                    // always match the scroll position and font of the most recent paint.
                    polymorhicPositions = new System.Collections.ArrayList();
                    // The scrollbar is moved back to the bottom edge whenever the control's height
                    // has changed since it was last placed.
                    if (hScrollBar.Top != (this.Height - hScrollBar.Height))
                    {
                        hScrollBar.Top = this.Height - hScrollBar.Height;
                    }
                    // The whole bitmap starts as one uniform colour. The template bands, the ruler
                    // and the label panel are painted over it later.
                    g.Clear(Color.FromArgb(243, 242, 231));
                    // The column pitch is the rounded-up width of "W" minus four pixels, so
                    // letters sit a little tighter than their measured width. Example: a measured
                    // width of 13.4 gives 14 - 4 = 10 pixels per column.
                    stringWidth = (float)Math.Ceiling(stringSize.Width) - 4;
                    // A graph band of GRAPH_HEIGHT is reserved below the ruler when either show
                    // flag is set. currentY then marks the band's bottom, which is the baseline
                    // for Tm bars and ΔG points. The bars, curve and axes drawn later test
                    // MeltingTemperatureGraph and FreeEnergyGraph instead of these flags.
                    if (showMeltingTemperature || showFreeEnergy)
                    {
                        currentY += GRAPH_HEIGHT;
                    }

                    // This is the number of columns the control width holds, minus SEQUENCE_INSET
                    // plus one, truncated to an int. The per-column loop below runs from -1 up to
                    // and including this value, so it covers every column right of the label
                    // panel.
                    VISIBLE_CHARS = (int)(this.Width / stringWidth - SEQUENCE_INSET + 1);

                    // Each primer box is one column wider than the primer itself. The extra column
                    // holds the arrow tip or cut corner that shows the primer's direction. A null
                    // primer gets zero width, and its row keeps the same height as the others, so
                    // the layout below never collapses.
                    FORWARD_PRIMER_SIZE = new SizeF(stringWidth * ((ForwardPCRPrimer != null) ? ForwardPCRPrimer.Length + 1 : 0), stringHeight + 2);
                    // The PCR region boxes are as wide as their regions in columns. Their 20-pixel
                    // height is only used for spacing and for the scroll size at the end; the
                    // bracket shapes drawn later are 12 pixels tall.
                    FORWARD_PCR_AREA_SIZE = new SizeF(stringWidth * ForwardPCRPrimerRegion.Length, 20);
                    REVERSE_PCR_AREA_SIZE = new SizeF(stringWidth * ReversePCRPrimerRegion.Length, 20);
                    SEQUENCING_PRIMER_SIZE = new SizeF(stringWidth * ((SequencingPrimer != null) ? SequencingPrimer.Length + 1 : 0), stringHeight + 2);
                    // The template row is as many columns wide as the template. A null template
                    // gives zero width. The complement row is given the same size, because it
                    // always sits directly under the template.
                    TEMPLATE_SIZE = new SizeF((Template != null ? Template.Length : 0) * stringWidth, stringHeight + 2);
                    REVERSE_TEMPLATE_SIZE = new SizeF(TEMPLATE_SIZE);
                    REVERSE_PRIMER_SIZE = new SizeF(stringWidth * ((ReversePCRPrimer != null) ? ReversePCRPrimer.Length + 1 : 0), stringHeight + 2);
                    // The priming position is the right end of a forward primer, so its first
                    // column is position - Length + 1. The extra -0.5 starts the shape half a
                    // column left of its first letter. Example: position 30, length 20 and
                    // scrollOffset 3 give (30 - 20 + 1 - 3 - 0.5) = 7.5 columns. The first letter
                    // itself is drawn at 8 columns minus one pixel. The row top is 25 pixels below
                    // currentY, which leaves room for the forward PCR region placed at +5.
                    FORWARD_PRIMER_LOCATION = new PointF((ForwardPCRPrimer != null ? Template.AlleleSpecificPosition(ForwardPCRPrimer.PrimingPosition) - ForwardPCRPrimer.Length + 1 - scrollOffset - 0.5f : 0) * stringWidth, currentY + 25);
                    // The forward PCR region begins at its Start index and hangs 5 pixels under
                    // the ruler or graph band, above the forward primer row.
                    FORWARD_PCR_AREA_LOCATION = new PointF((ForwardPCRPrimerRegion.Start - scrollOffset) * stringWidth, currentY + 5);
                    // There are two stacking orders. With a reverse sequencing primer the rows run
                    // forward primer, template, complement, sequencing primer, reverse primer.
                    // Otherwise they run forward primer, sequencing primer, template, complement,
                    // reverse primer. Every later row is placed relative to the one above it, so
                    // these gaps are the only place where row spacing is set.
                    if (SequencingPrimer != null && SequencingPrimer.Reverse)
                    {
                        TEMPLATE_LOCATION = new PointF(-scrollOffset * stringWidth, FORWARD_PRIMER_LOCATION.Y + FORWARD_PRIMER_SIZE.Height + 9);
                        REVERSE_TEMPLATE_LOCATION = new PointF(-scrollOffset * stringWidth, TEMPLATE_LOCATION.Y + TEMPLATE_SIZE.Height);
                        // A reverse sequencing primer starts at its priming position and extends
                        // to the right, like the reverse PCR primer. For that reason no length is
                        // subtracted here.
                        SEQUENCING_PRIMER_LOCATION = new PointF((SequencingPrimer != null ? Template.AlleleSpecificPosition(SequencingPrimer.PrimingPosition) - scrollOffset - 0.5f : 0) * stringWidth, REVERSE_TEMPLATE_LOCATION.Y + REVERSE_TEMPLATE_SIZE.Height + 10);
                        // Here the reverse primer sits 19 pixels under the sequencing primer row,
                        // which itself hangs below the complement.
                        REVERSE_PRIMER_LOCATION = new PointF((ReversePCRPrimer != null ? Template.AlleleSpecificPosition(ReversePCRPrimer.PrimingPosition) - scrollOffset - 0.5f : 0) * stringWidth, SEQUENCING_PRIMER_LOCATION.Y + SEQUENCING_PRIMER_SIZE.Height + 19);
                    }
                    else
                    {
                        // A forward-oriented sequencing primer ends at its priming position, so
                        // its start is found the same way as the forward PCR primer's. Its row
                        // sits 19 pixels under the forward primer and above the template.
                        SEQUENCING_PRIMER_LOCATION = new PointF((SequencingPrimer != null ? Template.AlleleSpecificPosition(SequencingPrimer.PrimingPosition) - SequencingPrimer.Length + 1 - scrollOffset - 0.5f : 0) * stringWidth, FORWARD_PRIMER_LOCATION.Y + FORWARD_PRIMER_SIZE.Height + 19);
                        // The template comes after the sequencing primer in this order, so its Y
                        // depends on that primer's height even when no sequencing primer is set.
                        TEMPLATE_LOCATION = new PointF(-scrollOffset * stringWidth, SEQUENCING_PRIMER_LOCATION.Y + SEQUENCING_PRIMER_SIZE.Height + 9);
                        REVERSE_TEMPLATE_LOCATION = new PointF(-scrollOffset * stringWidth, TEMPLATE_LOCATION.Y + TEMPLATE_SIZE.Height);
                        REVERSE_PRIMER_LOCATION = new PointF((ReversePCRPrimer != null ? Template.AlleleSpecificPosition(ReversePCRPrimer.PrimingPosition) - scrollOffset - 0.5f : 0) * stringWidth, REVERSE_TEMPLATE_LOCATION.Y + TEMPLATE_SIZE.Height + 10);
                    }
                    // The reverse PCR region hangs 5 pixels under the reverse primer in both
                    // orders. Its bottom edge is what the scroll-size check at the end measures.
                    REVERSE_PCR_AREA_LOCATION = new PointF((ReversePCRPrimerRegion.Start - scrollOffset) * stringWidth, REVERSE_PRIMER_LOCATION.Y + REVERSE_PRIMER_SIZE.Height + 5);
                    // White bands mark the template and complement rows across the whole width.
                    // The grid, selection and target shading are drawn over them.
                    g.FillRectangle(Brushes.White, 0, TEMPLATE_LOCATION.Y, this.Width, TEMPLATE_SIZE.Height);
                    g.FillRectangle(Brushes.White, 0, REVERSE_TEMPLATE_LOCATION.Y,
                    this.Width, REVERSE_TEMPLATE_SIZE.Height);
                    // This loop draws one vertical grid line per column boundary from x = 0 until
                    // x passes the width, each running the full bitmap height. It also draws the
                    // horizontal guides: one at the graph baseline, the template top, the template
                    // bottom and the complement bottom.
                    for (int l = 0; ; l++)
                    {
                        float x = stringWidth * l;
                        if (x > this.Width) { break; }
                        g.DrawLine(Pens.LightGray, x, 0, x, imageHeight);
                        // The guide between the two primer rows that share a side of the template
                        // lies 1.5 primer heights below the top one of the pair. That is the
                        // sequencing primer in the reverse order and the forward primer otherwise.
                        if (SequencingPrimer != null && SequencingPrimer.Reverse)
                        {
                            g.DrawLine(Pens.LightGray, 1, SEQUENCING_PRIMER_LOCATION.Y + 1.5f * SEQUENCING_PRIMER_SIZE.Height, this.Width, SEQUENCING_PRIMER_LOCATION.Y + 1.5f * SEQUENCING_PRIMER_SIZE.Height);
                        }
                        else
                        {
                            g.DrawLine(Pens.LightGray, 1, FORWARD_PRIMER_LOCATION.Y + 1.5f * FORWARD_PRIMER_SIZE.Height, this.Width, FORWARD_PRIMER_LOCATION.Y + 1.5f * FORWARD_PRIMER_SIZE.Height);
                        }
                        g.DrawLine(Pens.LightGray, 1, currentY, this.Width, currentY);
                        g.DrawLine(Pens.LightGray, 1, TEMPLATE_LOCATION.Y, this.Width, TEMPLATE_LOCATION.Y);
                        g.DrawLine(Pens.LightGray, 1, TEMPLATE_LOCATION.Y + TEMPLATE_SIZE.Height, this.Width, TEMPLATE_LOCATION.Y + TEMPLATE_SIZE.Height);
                        g.DrawLine(Pens.LightGray, 1, REVERSE_TEMPLATE_LOCATION.Y + REVERSE_TEMPLATE_SIZE.Height, this.Width, REVERSE_TEMPLATE_LOCATION.Y + REVERSE_TEMPLATE_SIZE.Height);
                    }
                    // The bar rectangles are gathered again on every paint, so they always match
                    // the bars currently on screen.
                    tmRects = new ArrayList();
                    // The Tm scale widens the range by 5% of each bound: ampTm = 1.05 * maxTm -
                    // 0.95 * minTm. Example: min 50 and max 70 give lowOffsetTm 2.5 and ampTm 26.
                    // The ampTm != 0 tests below guard the divisions that use it.
                    double lowOffsetTm = 0.05 * minTm;
                    double ampTm = 1.05 * maxTm - 0.95 * minTm;
                    // For ΔG the roles of min and max are swapped, so with negative energies the
                    // most negative value plots highest. Example: maxDG -1000 and minDG -9000 give
                    // lowOffsetDG -50 and ampDG -8500. A value of -5000 then plots at (-5000 - 50)
                    // / -8500 ≈ 0.59 of GRAPH_HEIGHT above the baseline, and -9000 plots at about
                    // 1.06.
                    double lowOffsetDG = 0.05 * maxDG;
                    double ampDG = 1.05 * minDG - 0.95 * maxDG;
                    // The loop starts at l = -1, whose x = (l + 7) * stringWidth equals 6 *
                    // stringWidth, the first column right of the label panel. Since k = l + Value,
                    // this x is the same as (k - scrollOffset) * stringWidth used everywhere else.
                    for (int l = -1; l <= VISIBLE_CHARS; l++)
                    {
                        int k = l + hScrollBar.Value;
                        // The text colour starts as sequenceColor and is overridden in order:
                        // white for a selected column, black inside the amplicon, and finally
                        // orange for converted CpG bases.
                        Brush fc = sequenceColor;
                        Brush mtBrush = Brushes.Wheat;
                        Pen mtPen = defaultMtPen;
                        float x = (l + 7) * stringWidth;
                        // Columns before index 0 or past the end of TemplateSequence are skipped,
                        // so nothing is drawn beyond either end of the template.
                        if (k >= 0 && k < TemplateSequence.Length)
                        {
                            // The variant shading below tests the subsequence found at k + 1 and
                            // the one at k + 2, which is the next column's. The lookups use
                            // PreferredAllele notation.
                            Subsequence curSubseq = Template.SubsequenceAtPosition(k + 1, SequenceOutputNotation.PreferredAllele);
                            Subsequence curTemplSSeq = Template.SubsequenceAtPosition(k, SequenceOutputNotation.PreferredAllele);
                            Subsequence nextSubseq = Template.SubsequenceAtPosition(k + 2, SequenceOutputNotation.PreferredAllele);
                            // A column counts as selected when k lies in [SelectionStart,
                            // SelectionStart + SelectionLength). When nothing is selected, the
                            // column under the last mouse-down counts instead. The two x tests
                            // reduce to mouseDown.X - stringWidth < x <= mouseDown.X. Example:
                            // stringWidth 10 and a click at 73 select the column whose left edge
                            // is 70.
                            if (k >= SelectionStart && k < SelectionStart + SelectionLength ||
                                ((x + stringWidth) > mouseDownLocation.X && ((x + stringWidth) <= (mouseDownLocation.X + stringWidth)) && SelectionLength == 0))
                            {
                                fc = Brushes.White;
                                mtBrush = selectionMtBrush;
                                mtPen = selectionMtPen;
                                // A selected column is filled over the full bitmap height and
                                // framed on both sides. Short horizontal ticks mark each row edge
                                // so the row guides stay readable through the fill. Its Tm bar
                                // uses the selection brush and pen.
                                g.FillRectangle(selectionBrush, x, 0, stringWidth + 1, imageHeight);
                                g.DrawLine(selBorderPen, x, 0, x, imageHeight);
                                g.DrawLine(selBorderPen, x + stringWidth, 0, x + stringWidth, imageHeight);
                                g.DrawLine(selBorderPen, x + 1, currentY, x + stringWidth, currentY);
                                g.DrawLine(selBorderPen, x + 1, TEMPLATE_LOCATION.Y, x + stringWidth, TEMPLATE_LOCATION.Y);
                                g.DrawLine(selBorderPen, x + 1, TEMPLATE_LOCATION.Y + TEMPLATE_SIZE.Height, x + stringWidth, TEMPLATE_LOCATION.Y + TEMPLATE_SIZE.Height);
                                g.DrawLine(selBorderPen, x + 1, REVERSE_TEMPLATE_LOCATION.Y + REVERSE_TEMPLATE_SIZE.Height, x + stringWidth, REVERSE_TEMPLATE_LOCATION.Y + REVERSE_TEMPLATE_SIZE.Height);
                                if (SequencingPrimer != null && SequencingPrimer.Reverse)
                                {
                                    g.DrawLine(selBorderPen, x + 1, SEQUENCING_PRIMER_LOCATION.Y + 1.5f * SEQUENCING_PRIMER_SIZE.Height, x + stringWidth, SEQUENCING_PRIMER_LOCATION.Y + 1.5f * SEQUENCING_PRIMER_SIZE.Height);
                                }
                                else
                                {
                                    g.DrawLine(selBorderPen, x + 1, FORWARD_PRIMER_LOCATION.Y + 1.5f * FORWARD_PRIMER_SIZE.Height, x + stringWidth, FORWARD_PRIMER_LOCATION.Y + 1.5f * FORWARD_PRIMER_SIZE.Height);
                                }
                            }
                            else
                            {
                                // Bases from the forward primer's first index through the reverse
                                // primer's last index are drawn black. This only happens when both
                                // primers exist and are non-empty. Example: a forward primer at
                                // position 30 with length 20 starts at 11, and a reverse primer at
                                // 200 with length 22 ends at 221, so columns 11 to 221 are black.
                                if (ForwardPCRPrimer != null && ReversePCRPrimer != null && k >= Template.AlleleSpecificPosition(ForwardPCRPrimer.PrimingPosition) - ForwardPCRPrimer.Length + 1 && k <= Template.AlleleSpecificPosition(ReversePCRPrimer.PrimingPosition) + ReversePCRPrimer.Length - 1 && ForwardPCRPrimer.Length > 0 && ReversePCRPrimer.Length > 0)
                                {
                                    fc = Brushes.Black;
                                }
                                // The target fill is twice the template height because the
                                // complement row lies directly under the template with the same
                                // height. One rectangle therefore covers both rows.
                                if (TargetRegion != null && k >= TargetRegion.Start && k < (TargetRegion.Start + TargetRegion.Length))
                                {
                                    g.FillRectangle(targetBrush, x + 1, TEMPLATE_LOCATION.Y,
                                        stringWidth - 1, TEMPLATE_SIZE.Height * 2);
                                    g.DrawLine(selBorderTarget, x + stringWidth,
                                        TEMPLATE_LOCATION.Y, x + stringWidth,
                                        REVERSE_TEMPLATE_LOCATION.Y + REVERSE_TEMPLATE_SIZE.Height);
                                    g.DrawLine(selBorderTarget, x + 1, TEMPLATE_LOCATION.Y,
                                        x + stringWidth - 1, TEMPLATE_LOCATION.Y);
                                    g.DrawLine(selBorderTarget, x + 1, TEMPLATE_LOCATION.Y + TEMPLATE_SIZE.Height,
                                        x + stringWidth - 1, TEMPLATE_LOCATION.Y + TEMPLATE_SIZE.Height);
                                    g.DrawLine(selBorderTarget, x + 1, REVERSE_TEMPLATE_LOCATION.Y + REVERSE_TEMPLATE_SIZE.Height,
                                        x + stringWidth - 1, REVERSE_TEMPLATE_LOCATION.Y + REVERSE_TEMPLATE_SIZE.Height);
                                }
                                // Any subsequence that is not a ConservedSequence is cast to
                                // Polymorphism here. Its selected allele's length decides whether
                                // the column is shaded, and a zero-length allele leaves the column
                                // plain.
                                if ((curSubseq != null) && !(curSubseq is ConservedSequence))
                                {
                                    Polymorphism curPoly = (Polymorphism)curSubseq;
                                    int alleleLength = curPoly.Alleles[curPoly.SelectedAllele].Length;
                                    if (alleleLength > 0)
                                    {
                                        // When the next column is also a non-conserved
                                        // subsequence, the fill spans the full column width so
                                        // neighbouring variant columns merge into one band.
                                        // Otherwise it stops one pixel short and leaves a gap
                                        // before the border.
                                        if (nextSubseq != null && nextSubseq.Type != SubsequenceType.Conserved)
                                        {
                                            g.FillRectangle(polyBgBrush, x + 1, currentY, stringWidth,
                                                imageHeight);
                                        }
                                        else
                                        {
                                            g.FillRectangle(polyBgBrush, x + 1, currentY, stringWidth - 1,
                                                imageHeight);
                                        }
                                        // The variant shading runs from the graph baseline to the
                                        // bottom of the bitmap. Its right border and its row-edge
                                        // ticks are drawn with the same pen as the target region.
                                        g.DrawLine(selBorderTarget, x + stringWidth, currentY,
                                            x + stringWidth, imageHeight);
                                        if (SequencingPrimer != null && SequencingPrimer.Reverse)
                                        {
                                            g.DrawLine(selBorderTarget, x, SEQUENCING_PRIMER_LOCATION.Y + 1.5f * SEQUENCING_PRIMER_SIZE.Height, x + stringWidth, SEQUENCING_PRIMER_LOCATION.Y + 1.5f * SEQUENCING_PRIMER_SIZE.Height);
                                        }
                                        else
                                        {
                                            g.DrawLine(selBorderTarget, x, FORWARD_PRIMER_LOCATION.Y + 1.5f * FORWARD_PRIMER_SIZE.Height, x + stringWidth, FORWARD_PRIMER_LOCATION.Y + 1.5f * FORWARD_PRIMER_SIZE.Height);
                                        }
                                        g.DrawLine(selBorderTarget, x + 1, TEMPLATE_LOCATION.Y,
                                            x + stringWidth - 1, TEMPLATE_LOCATION.Y);
                                        g.DrawLine(selBorderTarget, x + 1, TEMPLATE_LOCATION.Y + TEMPLATE_SIZE.Height,
                                            x + stringWidth - 1, TEMPLATE_LOCATION.Y + TEMPLATE_SIZE.Height);
                                        g.DrawLine(selBorderTarget, x + 1, REVERSE_TEMPLATE_LOCATION.Y + REVERSE_TEMPLATE_SIZE.Height,
                                            x + stringWidth - 1, REVERSE_TEMPLATE_LOCATION.Y + REVERSE_TEMPLATE_SIZE.Height);
                                    }
                                }
                            }
                            // This border is drawn after the selected or unselected branch, so it
                            // also appears on selected columns, there in white. It is drawn along
                            // the top of the template row and the bottom of the complement row.
                            if (TargetRegion != null && (k >= TargetRegion.Start) && (k < TargetRegion.End))
                            {
                                Pen borderPen = darkGrayBorderPen;
                                if (k >= SelectionStart && k < (SelectionStart + SelectionLength))
                                {
                                    borderPen = whiteBorderPen;
                                }
                                g.DrawLine(borderPen, x, TEMPLATE_LOCATION.Y,
                                    x + stringWidth + 1, TEMPLATE_LOCATION.Y);
                                g.DrawLine(borderPen, x, REVERSE_TEMPLATE_LOCATION.Y + REVERSE_TEMPLATE_SIZE.Height,
                                    x + stringWidth, REVERSE_TEMPLATE_LOCATION.Y + REVERSE_TEMPLATE_SIZE.Height);
                            }

                            // This runs after every other colour choice, so a converted CpG base
                            // is orange even when it is selected or inside the amplicon.
                            if (convertedCpGBases != null && convertedCpGBases.ContainsKey(k))
                            {
                                fc = pyroOrangeBrush;
                            }

                            // The base and its complement share the same x and differ only in row.
                            // Both are inset by textOffset from their row tops.
                            g.DrawString(TemplateSequence[k].ToString(), stringFont, fc,
                            x,
                            TEMPLATE_LOCATION.Y + textOffset);
                            g.DrawString(complTemplSequence[k].ToString(), stringFont, fc,
                            x,
                            REVERSE_TEMPLATE_LOCATION.Y + textOffset);
                            // A bar is drawn only when the graph is on, the list exists, k has an
                            // entry in it and the scale is non-zero. Its height is (value +
                            // lowOffsetTm) / ampTm times GRAPH_HEIGHT, rising upward from
                            // currentY. The recomputed x equals the column's x, and the same
                            // rectangle is kept in tmRects.
                            if (MeltingTemperatureGraph && meltingTemperatures != null
                                && (k < meltingTemperatures.Count) && ampTm != 0)
                            {
                                float height = (float)((meltingTemperatures[k] + lowOffsetTm) / ampTm);
                                height = height * GRAPH_HEIGHT;
                                x = stringWidth * (k - scrollOffset);
                                tmRects.Add(new RectangleF(x, currentY - height, stringWidth, height));
                                g.FillRectangle(mtBrush, x, currentY - height, stringWidth, height);
                                g.DrawRectangle(mtPen, x, currentY - height, stringWidth, height);
                            }
                        }
                    }

                    // Each step p joins point p - 1 to point p. The rectangle list is rebuilt
                    // here, but only when the curve is drawn.
                    if (FreeEnergyGraph && deltaG != null)
                    {
                        deltaGRects = new ArrayList();
                        for (int p = 1; p < deltaG.Count; p++)
                        {
                            float h1 = currentY - (float)((deltaG[p - 1] + lowOffsetDG) / ampDG) * GRAPH_HEIGHT;
                            float h2 = currentY - (float)((deltaG[p] + lowOffsetDG) / ampDG) * GRAPH_HEIGHT;
                            // x is the centre of column p - 1, so each segment runs from that
                            // column's centre to the next column's centre.
                            float x = (p - 0.5f - scrollOffset) * stringWidth;
                            // An 8 by 8 rectangle around point p - 1 is recorded for every p,
                            // whether or not its segment is drawn. The last point gets no
                            // rectangle.
                            deltaGRects.Add(new RectangleF(x - 4, h1 - 5, 8, 8));
                            // A segment is drawn only when the six template characters p - 1 to p
                            // + 4 are all in Sequence.AllowedBases, and x lies within one column
                            // of the visible width. Example: a disallowed character at index 12
                            // suppresses the segments for p = 8 to 13.
                            if (p > 0 && p < (deltaG.Count) &&
                            Sequence.AllowedBases.IndexOf(TemplateSequence[p - 1]) != -1 &&
                            Sequence.AllowedBases.IndexOf(TemplateSequence[p]) != -1 &&
                            Sequence.AllowedBases.IndexOf(TemplateSequence[p + 1]) != -1 &&
                            Sequence.AllowedBases.IndexOf(TemplateSequence[p + 2]) != -1 &&
                            Sequence.AllowedBases.IndexOf(TemplateSequence[p + 3]) != -1 &&
                            Sequence.AllowedBases.IndexOf(TemplateSequence[p + 4]) != -1 &&
                            x >= (-stringWidth) && x <= this.Width + stringWidth)
                            {
                                // The segment is drawn before its two end markers, so the red dots
                                // sit on top of the line.
                                g.DrawLine(Pens.Black, x, h1, x + stringWidth, h2);
                                g.FillEllipse(Brushes.Red, x - 2, h1 - 3, 5, 5);
                                g.DrawEllipse(Pens.Black, x - 2, h1 - 3, 5, 5);
                                g.FillEllipse(Brushes.Red, x - 2 + stringWidth, h2 - 3, 5, 5);
                                g.DrawEllipse(Pens.Black, x - 2 + stringWidth, h2 - 3, 5, 5);
                            }
                        }
                    }

                    // This marker pass walks every subsequence of the template, not only the
                    // visible ones. Only Polymorphism instances get a label or a hit span.
                    if (Template != null)
                    {
                        foreach (Subsequence curSub in Template.Subsequences)
                        {
                            if (curSub is Polymorphism)
                            {
                                Polymorphism curPoly = (Polymorphism)curSub;
                                int alleleLength = curPoly.Alleles[curPoly.SelectedAllele].Length;
                                int curPos = curSub.Position;
                                Brush polyBrush = Brushes.DarkGray;
                                // This uses the same column mapping as the main loop. Only the
                                // right edge is tested, so variants scrolled off to the left still
                                // get spans with negative x.
                                float x = stringWidth * (curPos - hScrollBar.Value + 7);
                                if (x < this.Width)
                                {
                                    // A selected variant gets its label in white so it stays
                                    // readable on the selection fill.
                                    if (curPos >= SelectionStart && curPos < (SelectionStart + SelectionLength))
                                    {
                                        polyBrush = Brushes.White;
                                    }
                                    switch (curSub.Type)
                                    {
                                        case SubsequenceType.SNP:
                                            {
                                                // The IUPAC code is centred in the column by
                                                // (stringWidth - text width) / 2 and drawn 15 pixels
                                                // above the template row.
                                                string curSNP = ((SNP)curSub).ToIUPAC();
                                                SizeF stringSizeSNP = g.MeasureString(curSNP, Font);
                                                float stringPointX = x + (stringWidth - stringSizeSNP.Width) / 2;
                                                g.DrawString(curSNP, Font, polyBrush, stringPointX, TEMPLATE_LOCATION.Y - 15);
                                                // Each variant is added to polymorhicPositions as a
                                                // screen span so it can be hit-tested later. An SNP
                                                // spans one column, and InDels, repeats and
                                                // microsatellites span alleleLength columns.
                                                polymorhicPositions.Add(new PolymorphicPosition((7 + curPos - hScrollBar.Value) * stringWidth, stringWidth, curPoly));
                                                break;
                                            }
                                        case SubsequenceType.InDel:
                                            {
                                                InDel curInDel = (InDel)curSub;
                                                // The span is added even when the selected allele is
                                                // empty (alleleLength 0), so the position can still be
                                                // hit even though no bracket is drawn.
                                                PolymorphicPosition pPos = new PolymorphicPosition((7 + curPos - hScrollBar.Value) * stringWidth, alleleLength * stringWidth, curPoly);
                                                polymorhicPositions.Add(pPos);
                                                if (alleleLength == 0) { break; }
                                                // A one-column InDel gets "[]" shifted left by a
                                                // quarter of its measured width, so the pair sits
                                                // around the single column.
                                                if (alleleLength == 1)
                                                {
                                                    SizeF stringSizeSNP = g.MeasureString("[]", Font);
                                                    g.DrawString("[]", Font, polyBrush, x - stringSizeSNP.Width / 4, TEMPLATE_LOCATION.Y - 15);
                                                    break;
                                                }
                                                g.DrawString("[", Font, polyBrush, x, TEMPLATE_LOCATION.Y - 15);
                                                // For longer alleles the closing bracket goes on the
                                                // last column. Example: alleleLength 4 puts "]" three
                                                // columns to the right of "[".
                                                float endBracketX = x + (alleleLength - 1) * stringWidth;
                                                g.DrawString("]", Font, polyBrush, endBracketX, TEMPLATE_LOCATION.Y - 15);
                                                break;
                                            }
                                        case SubsequenceType.Repeat:
                                            {
                                                Repeat curRepeat = (Repeat)curSub;
                                                PolymorphicPosition pPos = new PolymorphicPosition((7 + curPos - hScrollBar.Value) * stringWidth, alleleLength * stringWidth, curPoly);
                                                polymorhicPositions.Add(pPos);
                                                if (alleleLength == 0) { break; }
                                                // A one-column Repeat shows only the opening
                                                // parenthesis. Longer ones get "(" on the first
                                                // column and ")" on the last.
                                                if (alleleLength == 1)
                                                {
                                                    g.DrawString("(", Font, polyBrush, x, TEMPLATE_LOCATION.Y - 15);
                                                    break;
                                                }
                                                g.DrawString("(", Font, polyBrush, x, TEMPLATE_LOCATION.Y - 15);
                                                float endBracketX = x + (alleleLength - 1) * stringWidth;
                                                g.DrawString(")", Font, polyBrush, endBracketX, TEMPLATE_LOCATION.Y - 15);
                                                break;
                                            }
                                        // Unknown sequences get a hit area but no marker text.
                                        case SubsequenceType.Unknown:
                                            {
                                                polymorhicPositions.Add(new PolymorphicPosition((7 + curPos - hScrollBar.Value) * stringWidth, alleleLength * stringWidth, curPoly));
                                                break;
                                            }
                                    }
                                }
                            }
                        } // end foreach
                    } // end if
                    // The forward PCR region is drawn as a 12-pixel bracket. It is flat along the
                    // top, with a downward point six pixels in from each end at (left + 6) and
                    // (right - 6).
                    if (PrimerRegionState != PrimerRegionState.Hidden && ForwardPCRPrimerRegion != null
                        && ForwardPCRPrimerRegion.Length > 0)
                    {
                        float left = FORWARD_PCR_AREA_LOCATION.X;
                        float right = FORWARD_PCR_AREA_LOCATION.X + FORWARD_PCR_AREA_SIZE.Width;
                        float top = FORWARD_PCR_AREA_LOCATION.Y;
                        PointF[] pp = new PointF[8];
                        pp[0] = new PointF(left, top);
                        pp[1] = new PointF(left, top + 6);
                        pp[2] = new PointF(left + 6, top + 12);
                        pp[3] = new PointF(left + 12, top + 6);
                        pp[4] = new PointF(right - 12, top + 6);
                        pp[5] = new PointF(right - 6, top + 12);
                        pp[6] = new PointF(right, top + 6);
                        pp[7] = new PointF(right, top);
                        // The path is filled, outlined and then tinted with the focus brush when
                        // this region is the focused target. The tint goes on top, so it shades
                        // the whole shape.
                        using (System.Drawing.Drawing2D.GraphicsPath pa = new System.Drawing.Drawing2D.GraphicsPath())
                        {
                            pa.AddPolygon(pp);
                            g.FillPath(bgBrush, pa);
                            g.DrawPath(darkGray, pa);
                            if (focusedControl == MouseTarget.ForwardPCRArea)
                            {
                                g.FillPath(focusedPrimerTransparentBrush, pa);
                            }
                        }
                        // White and highlight lines on the top and left, with gray on the lower
                        // edges, give the bracket a raised look. The points are read back from pp,
                        // so changing the shape only needs the pp values changed.
                        g.DrawLine(Pens.White, pp[0].X, pp[0].Y,
                            pp[0].X, pp[1].Y - 1);
                        g.DrawLine(Pens.White, pp[0].X, pp[0].Y, pp[6].X - 1, pp[0].Y);
                        g.DrawLine(highlight, pp[0].X + 1, pp[0].Y + 1, pp[0].X + 1, pp[1].Y - 2);
                        g.DrawLine(highlight, pp[0].X + 1, pp[0].Y + 1, pp[6].X - 1, pp[0].Y + 1);
                        g.DrawLine(highlight, pp[0].X + 1, pp[1].Y - 1, pp[2].X, pp[2].Y - 2);
                        g.DrawLine(gray, pp[0].X + 1, pp[1].Y, pp[2].X, pp[2].Y - 1);
                        g.DrawLine(gray, pp[2].X, pp[2].Y - 1, pp[3].X, pp[3].Y - 1);
                        g.DrawLine(gray, pp[3].X + 1, pp[3].Y - 1, pp[4].X, pp[4].Y - 1);
                        g.DrawLine(gray, pp[4].X, pp[4].Y - 1, pp[5].X, pp[5].Y - 1);
                        g.DrawLine(gray, pp[5].X, pp[5].Y - 1, pp[6].X - 1, pp[6].Y);
                        g.DrawLine(gray, pp[6].X - 1, pp[6].Y - 1, pp[7].X - 1, pp[7].Y + 1);
                    }
                    // mispriming
                    if (showReversePrimer && ReversePCRPrimer != null
                        && ReversePCRPrimer.AllMisprimingSites != null
                        && ReversePCRPrimer.AllMisprimingSites.Count > 0)
                    {
                        // The reverse primer's mispriming sites are drawn here, before any primer
                        // shape, so the primers drawn later cover any overlap. Only
                        // non-ReversePriming sites are handled here. They appear in the forward
                        // primer row, and ReversePriming sites are drawn in the reverse-primer
                        // block further down.
                        for (int p = 0; p < ReversePCRPrimer.AllMisprimingSites.Count; p++)
                        {
                            PrimingSite psite = (PrimingSite)ReversePCRPrimer.AllMisprimingSites[p];
                            Annealing psiteAnnealing = psite.Annealing;
                            // Sites that fail ValidAlleleSpecificity for the template's current
                            // profile are skipped entirely.
                            if (psite.ValidAlleleSpecificity(Template.AlleleSpecificityProfile))
                            {
                                // The site's right priming position is its right end, so its left
                                // edge is that position minus the primer length plus one. Example:
                                // right end 120, length 22 and Value 100 give (120 - 22 + 1 - 100
                                // + 7) = 6 columns.
                                float leftPos = (
                                    Template.AlleleSpecificPosition(psite.RightPrimingPosition) - ReversePCRPrimer.Length + 1
                                 - hScrollBar.Value + 7) * stringWidth;
                                if (leftPos < this.Width && (leftPos + REVERSE_PRIMER_SIZE.Width) > 0 && !psite.ReversePriming)
                                {
                                    // The marker is exactly Length columns wide (the primer box
                                    // width minus its tip column) with the bottom-right corner cut
                                    // by half the text height. It is filled but not outlined.
                                    PointF[] mispPoints = new PointF[5];
                                    mispPoints[0] = new PointF(leftPos, FORWARD_PRIMER_LOCATION.Y);
                                    mispPoints[1] = new PointF(leftPos, FORWARD_PRIMER_LOCATION.Y + REVERSE_PRIMER_SIZE.Height);
                                    mispPoints[2] = new PointF(leftPos + REVERSE_PRIMER_SIZE.Width - stringWidth - halfStringHeight, FORWARD_PRIMER_LOCATION.Y + REVERSE_PRIMER_SIZE.Height);
                                    mispPoints[3] = new PointF(leftPos + REVERSE_PRIMER_SIZE.Width - stringWidth, FORWARD_PRIMER_LOCATION.Y + REVERSE_PRIMER_SIZE.Height - halfStringHeight);
                                    mispPoints[4] = new PointF(leftPos + REVERSE_PRIMER_SIZE.Width - stringWidth, FORWARD_PRIMER_LOCATION.Y);
                                    using (GraphicsPath mpa = new GraphicsPath())
                                    {
                                        mpa.AddPolygon(mispPoints);
                                        g.FillPath(misprimingBrush, mpa);
                                    }
                                    // Every non-space character in the bond string gets a vertical
                                    // line through the centre of its column, from just below the
                                    // forward primer row to just above the template. Spaces leave
                                    // gaps. Example: "|| ||" draws lines in columns 0, 1, 3 and 4
                                    // from the marker's left edge.
                                    string bonds = psiteAnnealing.Bonds.ToString();
                                    for (int q = 0; q < bonds.Length; q++)
                                    {
                                        if (bonds[q] != ' ')
                                        {
                                            g.DrawLine(misprimingPen, (q + 0.5f) * stringWidth + leftPos,
                                                FORWARD_PRIMER_LOCATION.Y + FORWARD_PRIMER_SIZE.Height + 5,
                                                (q + 0.5f) * stringWidth + leftPos,
                                                TEMPLATE_LOCATION.Y - 5);
                                        }
                                    }
                                }
                            }
                        }
                    }
                    // Mispriming sites of a forward-oriented sequencing primer are drawn in the
                    // sequencing primer row, before the primer itself is drawn over them.
                    if (showSequencingPrimer && SequencingPrimer != null
                        && SequencingPrimer.Length != 0 && !SequencingPrimer.Reverse
                        && SequencingPrimer.AllMisprimingSites != null
                        && SequencingPrimer.AllMisprimingSites.Count > 0)
                    {
                        float hStringHeight = SEQUENCING_PRIMER_SIZE.Height / 2;
                        PointF[] sMispPoints = new PointF[5];
                        string bonds = "";
                        for (int u = 0; u < SequencingPrimer.AllMisprimingSites.Count; u++)
                        {
                            PrimingSite psite = (PrimingSite)SequencingPrimer.AllMisprimingSites[u];
                            if (psite.ValidAlleleSpecificity(Template.AlleleSpecificityProfile))
                            {
                                Annealing psiteAnnealing = psite.Annealing;
                                int alleleSpecificPrimingPosition =
                                    Template.AlleleSpecificPosition(psite.RightPrimingPosition)
                                    - SequencingPrimer.Length + 1;

                                // When a site starts before index 0, the bond lines are moved
                                // right by the cut-off columns, so bond character 0 lines up with
                                // template column 0. The marker itself keeps its true left edge.
                                // Example: a start of -3 gives a correction of 3.
                                int primerPositionCorrection =
                                    alleleSpecificPrimingPosition >= 0 ? 0 : -alleleSpecificPrimingPosition;

                                float leftPos = (alleleSpecificPrimingPosition - hScrollBar.Value + 7) * stringWidth;
                                float leftVisibleBondPos = (alleleSpecificPrimingPosition
                                    + primerPositionCorrection - hScrollBar.Value + 7) * stringWidth;
                                if (leftPos < this.Width && (leftPos + SEQUENCING_PRIMER_SIZE.Width) > 0)
                                {
                                    // Only sites right of the forward primer's shape and left of
                                    // the reverse primer's shape are drawn. A missing primer
                                    // removes that bound.
                                    if (ForwardPCRPrimer == null
                                        || leftPos > FORWARD_PRIMER_LOCATION.X)
                                    {
                                        if (ReversePCRPrimer == null
                                            || leftPos < REVERSE_PRIMER_LOCATION.X)
                                        {
                                            // This marker is an arrow: square on the left and
                                            // pointed on the right, with the tip half the row
                                            // height in from the edge, one column short of the
                                            // full box.
                                            sMispPoints[0] = new PointF(leftPos,
                                            SEQUENCING_PRIMER_LOCATION.Y);
                                            sMispPoints[1] = new PointF(leftPos + SEQUENCING_PRIMER_SIZE.Width - hStringHeight - stringWidth,
                                                SEQUENCING_PRIMER_LOCATION.Y);
                                            sMispPoints[2] = new PointF(leftPos + SEQUENCING_PRIMER_SIZE.Width - stringWidth,
                                                SEQUENCING_PRIMER_LOCATION.Y + hStringHeight);
                                            sMispPoints[3] = new PointF(leftPos + SEQUENCING_PRIMER_SIZE.Width - hStringHeight - stringWidth,
                                                SEQUENCING_PRIMER_LOCATION.Y + SEQUENCING_PRIMER_SIZE.Height);
                                            sMispPoints[4] = new PointF(leftPos,
                                                SEQUENCING_PRIMER_LOCATION.Y + SEQUENCING_PRIMER_SIZE.Height);
                                            using (GraphicsPath mpa = new GraphicsPath())
                                            {
                                                mpa.AddPolygon(sMispPoints);
                                                g.FillPath(misprimingBrush, mpa);
                                            }
                                            // The bond lines use the corrected left edge and join
                                            // the bottom of the sequencing row to the top of the
                                            // template.
                                            bonds = psiteAnnealing.Bonds.ToString();
                                            for (int q = 0; q < bonds.Length; q++)
                                            {
                                                if (bonds[q] != ' ')
                                                {
                                                    g.DrawLine(misprimingPen,
                                                        (q + 0.5f) * stringWidth + leftVisibleBondPos,
                                                        SEQUENCING_PRIMER_LOCATION.Y + SEQUENCING_PRIMER_SIZE.Height + textOffset,
                                                        (q + 0.5f) * stringWidth + leftVisibleBondPos,
                                                        TEMPLATE_LOCATION.Y - textOffset);
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                    //// Forward primer
                    if (showForwardPrimer && ForwardPCRPrimer != null
                        && ForwardPCRPrimer.Length != 0)
                    {
                        // The same five-point array is reused for every mispriming marker and for
                        // the primer itself, each time fully overwritten before use.
                        PointF[] pName = new PointF[5];
                        Pen pBorder = Pens.White;
                        string bonds = "";
                        //// Forward mispriming
                        if (ForwardPCRPrimer.AllMisprimingSites != null && ForwardPCRPrimer.AllMisprimingSites.Count > 0)
                        {
                            // All valid mispriming sites are drawn before the primer shape, so the
                            // primer covers them where they overlap.
                            for (int p = 0; p < ForwardPCRPrimer.AllMisprimingSites.Count; p++)
                            {
                                PrimingSite psite = (PrimingSite)ForwardPCRPrimer.AllMisprimingSites[p];
                                if (psite.ValidAlleleSpecificity(Template.AlleleSpecificityProfile))
                                {
                                    Annealing psiteAnnealing = psite.Annealing;
                                    // The site's left index is its right priming position minus
                                    // the length plus one. The visible variant is clamped to index
                                    // 0 in the same way as for the sequencing primer.
                                    int alleleSpecificPrimingPosition =
                                        Template.AlleleSpecificPosition(psite.RightPrimingPosition)
                                        - ForwardPCRPrimer.Length + 1;

                                    int primerPositionCorrection =
                                    alleleSpecificPrimingPosition >= 0 ? 0 : -alleleSpecificPrimingPosition;

                                    float primerCorrectedPos = (alleleSpecificPrimingPosition
                                        - hScrollBar.Value + 7) * stringWidth;
                                    float visiblePrimerCorrectedPos = (alleleSpecificPrimingPosition
                                        + primerPositionCorrection
                                        - hScrollBar.Value + 7) * stringWidth;
                                    // Sites that fall wholly outside the visible width are
                                    // skipped. The test uses the full primer box width including
                                    // its tip column.
                                    if (primerCorrectedPos < this.Width
                                        && (primerCorrectedPos + FORWARD_PRIMER_SIZE.Width) > 0)
                                    {
                                        // A forward-priming site is drawn in the forward primer
                                        // row with its top-right corner cut. Its bonds hang down
                                        // to the template and start from the clamped position.
                                        if (!psite.ReversePriming)
                                        {
                                            pName[0] = new PointF(primerCorrectedPos,
                                            FORWARD_PRIMER_LOCATION.Y);
                                            pName[1] = new PointF(primerCorrectedPos,
                                                FORWARD_PRIMER_LOCATION.Y + FORWARD_PRIMER_SIZE.Height);
                                            pName[2] = new PointF(primerCorrectedPos + FORWARD_PRIMER_SIZE.Width - stringWidth,
                                                FORWARD_PRIMER_LOCATION.Y + FORWARD_PRIMER_SIZE.Height);
                                            pName[3] = new PointF(primerCorrectedPos + FORWARD_PRIMER_SIZE.Width - stringWidth,
                                                FORWARD_PRIMER_LOCATION.Y + 6);
                                            pName[4] = new PointF(primerCorrectedPos + FORWARD_PRIMER_SIZE.Width - 6 - stringWidth, FORWARD_PRIMER_LOCATION.Y);
                                            using (GraphicsPath pna = new GraphicsPath())
                                            {
                                                pna.AddPolygon(pName);
                                                g.FillPath(misprimingBrush, pna);
                                            }
                                            bonds = psiteAnnealing.Bonds.ToString();
                                            for (int q = 0; q < bonds.Length; q++)
                                            {
                                                if (bonds[q] != ' ')
                                                {
                                                    g.DrawLine(misprimingPen, (q + 0.5f) * stringWidth + visiblePrimerCorrectedPos,
                                                        FORWARD_PRIMER_LOCATION.Y + FORWARD_PRIMER_SIZE.Height + textOffset,
                                                        (q + 0.5f) * stringWidth + visiblePrimerCorrectedPos,
                                                        TEMPLATE_LOCATION.Y - textOffset);
                                                }
                                            }
                                        }
                                        else
                                        {
                                            // A ReversePriming site is drawn in the reverse primer
                                            // row with its top-left corner cut. Its bonds rise
                                            // from that row to the bottom of the complement and
                                            // use the unclamped left edge.
                                            pName[0] = new PointF(primerCorrectedPos,
                                                REVERSE_PRIMER_LOCATION.Y + halfStringHeight);
                                            pName[1] = new PointF(primerCorrectedPos,
                                                REVERSE_PRIMER_LOCATION.Y + FORWARD_PRIMER_SIZE.Height);
                                            pName[2] = new PointF(primerCorrectedPos + FORWARD_PRIMER_SIZE.Width - stringWidth, REVERSE_PRIMER_LOCATION.Y + FORWARD_PRIMER_SIZE.Height);
                                            pName[3] = new PointF(primerCorrectedPos + FORWARD_PRIMER_SIZE.Width - stringWidth,
                                                REVERSE_PRIMER_LOCATION.Y);
                                            pName[4] = new PointF(primerCorrectedPos + halfStringHeight,
                                                REVERSE_PRIMER_LOCATION.Y);
                                            using (GraphicsPath pna = new GraphicsPath())
                                            {
                                                pna.AddPolygon(pName);
                                                g.FillPath(misprimingBrush, pna);
                                            }
                                            bonds = psiteAnnealing.Bonds.ToString();
                                            for (int q = 0; q < bonds.Length; q++)
                                            {
                                                if (bonds[q] != ' ')
                                                {
                                                    g.DrawLine(misprimingPen, (q + 0.5f) * stringWidth + primerCorrectedPos,
                                                        REVERSE_TEMPLATE_LOCATION.Y + REVERSE_TEMPLATE_SIZE.Height + textOffset,
                                                        (q + 0.5f) * stringWidth + primerCorrectedPos,
                                                        REVERSE_PRIMER_LOCATION.Y - textOffset);
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        // The biotin marker goes on the forward PCR primer when the sequencing
                        // primer is reverse, or when there is no sequencing primer and the
                        // forward PCR primer is the biotinylated one. In every other case it goes on
                        // the reverse primer below. The fallback without an image is three nested
                        // ellipses one column wide.
                        if ((SequencingPrimer != null && SequencingPrimer.Reverse)
                        || (SequencingPrimer == null && biotinylatedPrimer == PrimerType.ForwardPCRPrimer))
                        {
                            if (biotinImage != null)
                            {
                                // The biotin image is drawn as a square one primer-height wide,
                                // ending one pixel left of the forward primer box.
                                g.DrawImage(biotinImage,
                                    (int)(FORWARD_PRIMER_LOCATION.X - FORWARD_PRIMER_SIZE.Height - 1),
                                    (int)FORWARD_PRIMER_LOCATION.Y,
                                    (int)FORWARD_PRIMER_SIZE.Height,
                                    (int)FORWARD_PRIMER_SIZE.Height);
                            }
                            else
                            {
                                g.FillEllipse(Brushes.White, FORWARD_PRIMER_LOCATION.X - stringWidth - 1,
                                FORWARD_PRIMER_LOCATION.Y,
                                stringWidth, FORWARD_PRIMER_SIZE.Height);
                                g.DrawEllipse(Pens.Gray, FORWARD_PRIMER_LOCATION.X - stringWidth - 1, FORWARD_PRIMER_LOCATION.Y,
                                    stringWidth, FORWARD_PRIMER_SIZE.Height);
                                g.DrawEllipse(Pens.DarkGray, FORWARD_PRIMER_LOCATION.X - stringWidth, FORWARD_PRIMER_LOCATION.Y + 1,
                                    stringWidth - 2, FORWARD_PRIMER_SIZE.Height - 2);
                                g.DrawEllipse(Pens.LightGray, FORWARD_PRIMER_LOCATION.X - stringWidth + 1, FORWARD_PRIMER_LOCATION.Y + 2,
                                    stringWidth - 4, FORWARD_PRIMER_SIZE.Height - 4);
                            }
                        }
                        // The primer shape, its letters and its warning are drawn only when some
                        // part of the box lies within the control width. The mispriming markers
                        // and biotin marker above are drawn either way.
                        if (FORWARD_PRIMER_LOCATION.X + FORWARD_PRIMER_SIZE.Width > 0
                        && FORWARD_PRIMER_LOCATION.X < this.Width)
                        {
                            //// Wt Primer graphics
                            pName[0] = new PointF(FORWARD_PRIMER_LOCATION.X, FORWARD_PRIMER_LOCATION.Y);
                            // The shape is the primer box with its top-right corner cut by half
                            // the text height, which makes the tip column point to the right.
                            pName[1] = new PointF(FORWARD_PRIMER_LOCATION.X, FORWARD_PRIMER_LOCATION.Y + FORWARD_PRIMER_SIZE.Height);
                            pName[2] = new PointF(FORWARD_PRIMER_LOCATION.X + FORWARD_PRIMER_SIZE.Width, FORWARD_PRIMER_LOCATION.Y + FORWARD_PRIMER_SIZE.Height);
                            pName[3] = new PointF(FORWARD_PRIMER_LOCATION.X + FORWARD_PRIMER_SIZE.Width, FORWARD_PRIMER_LOCATION.Y + halfStringHeight);
                            pName[4] = new PointF(FORWARD_PRIMER_LOCATION.X + FORWARD_PRIMER_SIZE.Width - halfStringHeight, FORWARD_PRIMER_LOCATION.Y);
                            using (GraphicsPath pna = new GraphicsPath())
                            {
                                pna.AddPolygon(pName);
                                g.FillPath(bgBrush, pna);
                                g.DrawPath(darkGray, pna);
                                g.DrawPath(Pens.Black, pna);
                                if (focusedControl == MouseTarget.ForwardPCRPrimer)
                                {
                                    g.FillPath(focusedPrimerTransparentBrush, pna);
                                }
                            }
                            // The doubled white lines along the top and left and the gray lines on
                            // the lower and right edges give the primer a raised, bevelled look.
                            g.DrawLine(pBorder, pName[0].X, pName[0].Y, pName[0].X, pName[1].Y - 1);
                            g.DrawLine(pBorder, pName[0].X + 1, pName[0].Y, pName[0].X + 1, pName[1].Y - 2);
                            g.DrawLine(pBorder, pName[0].X, pName[0].Y, pName[2].X - 7, pName[0].Y);
                            g.DrawLine(pBorder, pName[0].X, pName[0].Y + 1, pName[2].X - 8, pName[0].Y + 1);
                            g.DrawLine(gray, pName[0].X + 1, pName[1].Y - 1, pName[2].X - 1, pName[1].Y - 1);
                            g.DrawLine(gray, pName[2].X - 1, pName[2].Y - 1, pName[2].X - 1, pName[0].Y + halfStringHeight);
                            g.DrawLine(gray, pName[2].X - 1, pName[0].Y + halfStringHeight, pName[2].X - halfStringHeight, pName[0].Y + 1);
                            float imageTop = FORWARD_PRIMER_LOCATION.Y + textOffset;
                            // This is the primer's first template index, the same start used for
                            // its shape one half column earlier.
                            int primerPosition = Template.AlleleSpecificPosition(ForwardPCRPrimer.PrimingPosition)
                                - ForwardPCRPrimer.Length + 1;
                            // The bond pattern comes from the first priming site that is valid for
                            // the current allele profile. If there is no usable site list, every
                            // base is drawn as bonded. If no site is valid, the string stays empty
                            // and no bond lines appear.
                            if (ForwardPCRPrimer.PrimingSites != null
                            && (ForwardPCRPrimer.PrimingSites.Count > 0)
                            && ForwardPCRPrimer.PrimingSites[0] != null)
                            {
                                foreach (PrimingSite ps in ForwardPCRPrimer.PrimingSites)
                                {
                                    if (ps.ValidAlleleSpecificity(template.AlleleSpecificityProfile))
                                    {
                                        bonds = ps.Annealing.Bonds.ToString();
                                        break;
                                    }
                                }
                            }
                            else
                            {
                                bonds = new String('|', ForwardPCRPrimer.Length);
                            }
                            // cutOffSite counts how many columns of the primer fall before
                            // template index 0. Letters keep their true positions, but bond lines
                            // shift right by that amount. Example: a primer starting at -2 has
                            // cutOffSite 2, so bond 0 is drawn under letter 2.
                            float cutOffSite = ((primerPosition >= 0) ? 0 : -primerPosition);
                            // The letters are drawn one at a time. The loop stops at the first
                            // letter past the right edge and skips letters more than one column
                            // off the left edge.
                            for (int k = 0; k < ForwardPCRPrimer.Length; k++)
                            {
                                float imageLeft = (k + primerPosition - scrollOffset) * stringWidth - 1;
                                float maskedImageLeft = (k + primerPosition - scrollOffset + cutOffSite) * stringWidth - 1;
                                if (imageLeft > this.Width) { break; }
                                if (imageLeft < (-stringWidth)) { continue; }
                                g.DrawString(ForwardPCRPrimer.ToString().Substring(k, 1), stringFont, Brushes.Black,
                                    imageLeft,
                                    imageTop);
                                if (k < bonds.Length && bonds[k] != ' ')
                                {
                                    g.DrawLine(System.Drawing.SystemPens.ControlDarkDark,
                                        (maskedImageLeft + 0.5f + stringWidth / 2.0f),
                                        FORWARD_PRIMER_LOCATION.Y + FORWARD_PRIMER_SIZE.Height + textOffset,
                                        (maskedImageLeft + 0.5f + stringWidth / 2.0f),
                                        TEMPLATE_LOCATION.Y - textOffset);
                                }
                            }
                            // Warnings maps to lists, and any non-empty list flags the primer. The
                            // warning icon is placed four pixels right of the primer box.
                            int primerWarning = 0;
                            if (forwardPCRPrimer.AnalysisResult.Warnings != null)
                            {
                                foreach (ArrayList warnings in forwardPCRPrimer.AnalysisResult.Warnings.Values)
                                {
                                    if (warnings != null && warnings.Count > 0)
                                    {
                                        primerWarning = 1;
                                    }
                                }
                                if (primerWarning == 1)
                                {
                                    if (warningImage != null)
                                    {
                                        g.DrawImage(warningImage, FORWARD_PRIMER_LOCATION.X + FORWARD_PRIMER_SIZE.Width + 4,
                                            FORWARD_PRIMER_LOCATION.Y + 2, 16, 16);
                                    }
                                    else
                                    {
                                        // Without an image, a red triangle 16 pixels wide and tall
                                        // stands on the row's lower edge as the warning mark.
                                        PointF[] finderPoints = new PointF[3];
                                        float fWidth = 16;
                                        finderPoints[0] = new PointF(FORWARD_PRIMER_LOCATION.X + FORWARD_PRIMER_SIZE.Width + 4,
                                            FORWARD_PRIMER_LOCATION.Y + FORWARD_PRIMER_SIZE.Height - 2);
                                        finderPoints[1] = new PointF(FORWARD_PRIMER_LOCATION.X + FORWARD_PRIMER_SIZE.Width + 4 + fWidth,
                                            FORWARD_PRIMER_LOCATION.Y + FORWARD_PRIMER_SIZE.Height - 2);
                                        finderPoints[2] = new PointF(FORWARD_PRIMER_LOCATION.X + FORWARD_PRIMER_SIZE.Width + 4 + fWidth / 2,
                                            FORWARD_PRIMER_LOCATION.Y + FORWARD_PRIMER_SIZE.Height - 2 - fWidth);
                                        g.FillPolygon(Brushes.Red, finderPoints);
                                    }
                                }
                            }
                        }
                    }
                    // A forward-oriented sequencing primer is drawn here only when it is shown,
                    // non-empty and partly visible. The reverse one has its own block further
                    // down.
                    if (showSequencingPrimer && SequencingPrimer != null
                    && SEQUENCING_PRIMER_LOCATION.X + SEQUENCING_PRIMER_SIZE.Width > 0
                    && SEQUENCING_PRIMER_LOCATION.X < this.Width
                    && SequencingPrimer.Length != 0
                    && !SequencingPrimer.Reverse)
                    {
                        float hStringHeight = SEQUENCING_PRIMER_SIZE.Height / 2;
                        PointF[] pName = new PointF[5];
                        Pen pBorder = Pens.White;
                        string bonds = "";
                        //// Sequencing primer graphics
                        pName[0] = new PointF(SEQUENCING_PRIMER_LOCATION.X, SEQUENCING_PRIMER_LOCATION.Y);
                        // The shape is an arrow pointing right. Its tip sits at half the row
                        // height on the box's right edge, and both tip edges lean in by the same
                        // half height.
                        pName[1] = new PointF(SEQUENCING_PRIMER_LOCATION.X + SEQUENCING_PRIMER_SIZE.Width -
                        hStringHeight, SEQUENCING_PRIMER_LOCATION.Y);
                        pName[2] = new PointF(SEQUENCING_PRIMER_LOCATION.X + SEQUENCING_PRIMER_SIZE.Width,
                                    SEQUENCING_PRIMER_LOCATION.Y + hStringHeight);
                        pName[3] = new PointF(SEQUENCING_PRIMER_LOCATION.X + SEQUENCING_PRIMER_SIZE.Width
                        - hStringHeight, SEQUENCING_PRIMER_LOCATION.Y + SEQUENCING_PRIMER_SIZE.Height);
                        pName[4] = new PointF(SEQUENCING_PRIMER_LOCATION.X, SEQUENCING_PRIMER_LOCATION.Y + SEQUENCING_PRIMER_SIZE.Height);
                        using (GraphicsPath pna = new GraphicsPath())
                        {
                            pna.AddPolygon(pName);
                            g.FillPath(bgBrush, pna);
                            g.DrawPath(darkGray, pna);
                            if (focusedControl == MouseTarget.SequencingPrimer)
                            {
                                g.FillPath(focusedPrimerTransparentBrush, pna);
                            }
                        }
                        g.DrawLine(pBorder, pName[0].X, pName[0].Y, pName[0].X, pName[4].Y - 1);
                        g.DrawLine(pBorder, pName[0].X + 1, pName[0].Y, pName[0].X + 1, pName[4].Y - 1);
                        g.DrawLine(pBorder, pName[0].X, pName[0].Y, pName[1].X, pName[1].Y);
                        g.DrawLine(pBorder, pName[0].X, pName[0].Y + 1, pName[1].X - 1, pName[0].Y + 1);
                        g.DrawLine(gray, pName[2].X - 1, pName[2].Y, pName[3].X, pName[3].Y - 1);
                        g.DrawLine(pBorder, pName[2].X - 2, pName[2].Y, pName[3].X, pName[3].Y - 2);
                        g.DrawLine(gray, pName[0].X + 1, pName[4].Y - 1, pName[3].X, pName[4].Y - 1);
                        float imageTop = SEQUENCING_PRIMER_LOCATION.Y + textOffset;
                        // This is the primer's first template index. Bond choice and the cut-off
                        // shift then follow the same rules as for the forward PCR primer.
                        int primerPosition = Template.AlleleSpecificPosition(SequencingPrimer.PrimingPosition)
                            - SequencingPrimer.Length + 1;
                        if (SequencingPrimer.PrimingSites != null
                            && (SequencingPrimer.PrimingSites.Count > 0)
                            && SequencingPrimer.PrimingSites[0] != null)
                        {
                            foreach (PrimingSite ps in SequencingPrimer.PrimingSites)
                            {
                                if (ps.ValidAlleleSpecificity(template.AlleleSpecificityProfile))
                                {
                                    bonds = ps.Annealing.Bonds.ToString();
                                    break;
                                }
                            }
                        }
                        else
                        {
                            bonds = new String('|', SequencingPrimer.Length);
                        }
                        float cutOffSite = ((primerPosition >= 0) ? 0 : -primerPosition);
                        for (int k = 0; k < SequencingPrimer.Length; k++)
                        {
                            float imageLeft = (k + primerPosition - scrollOffset) * stringWidth - 1;
                            float maskedImageLeft = (k + primerPosition - scrollOffset + cutOffSite) * stringWidth - 1;
                            if (imageLeft > this.Width) { break; }
                            if (imageLeft < (-stringWidth)) { continue; }
                            g.DrawString(SequencingPrimer.ToString().Substring(k, 1), stringFont, Brushes.Black,
                                imageLeft, imageTop);
                            if (k < bonds.Length && bonds[k] != ' ')
                            {
                                g.DrawLine(System.Drawing.SystemPens.ControlDarkDark,
                                    (maskedImageLeft + 0.5f + stringWidth / 2.0f),
                                    SEQUENCING_PRIMER_LOCATION.Y + SEQUENCING_PRIMER_SIZE.Height + textOffset,
                                    (maskedImageLeft + 0.5f + stringWidth / 2.0f),
                                    TEMPLATE_LOCATION.Y - textOffset);
                            }
                        }
                        int primerWarning = 0;
                        if (sequencingPrimer.AnalysisResult.Warnings != null)
                        {
                            foreach (ArrayList warnings in sequencingPrimer.AnalysisResult.Warnings.Values)
                            {
                                if (warnings != null && warnings.Count > 0)
                                {
                                    primerWarning = 1;
                                }
                            }
                            // The primer is also flagged when it has no warnings of its own but
                            // its S2A result carries any, provided every link in that chain is
                            // present.
                            if (primerWarning == 0 && sequencingPrimer.S2A != null
                                && sequencingPrimer.S2A.AnalysisResult != null
                                && sequencingPrimer.S2A.AnalysisResult.Warnings != null)
                            {
                                foreach (ArrayList warnings in sequencingPrimer.S2A.AnalysisResult.Warnings.Values)
                                {
                                    if (warnings != null && warnings.Count > 0)
                                    {
                                        primerWarning = 1;
                                    }
                                }
                            }
                            if (primerWarning == 1)
                            {
                                if (warningImage != null)
                                {
                                    g.DrawImage(warningImage, SEQUENCING_PRIMER_LOCATION.X + SEQUENCING_PRIMER_SIZE.Width + 4,
                                        SEQUENCING_PRIMER_LOCATION.Y + 2, 16, 16);
                                }
                                else
                                {
                                    PointF[] finderPoints = new PointF[3];
                                    float fWidth = 16;
                                    finderPoints[0] = new PointF(SEQUENCING_PRIMER_LOCATION.X + SEQUENCING_PRIMER_SIZE.Width + 4,
                                        SEQUENCING_PRIMER_LOCATION.Y + SEQUENCING_PRIMER_SIZE.Height - 2);
                                    finderPoints[1] = new PointF(SEQUENCING_PRIMER_LOCATION.X + SEQUENCING_PRIMER_SIZE.Width + 4 + fWidth,
                                        SEQUENCING_PRIMER_LOCATION.Y + SEQUENCING_PRIMER_SIZE.Height - 2);
                                    finderPoints[2] = new PointF(SEQUENCING_PRIMER_LOCATION.X + SEQUENCING_PRIMER_SIZE.Width + 4 + fWidth / 2,
                                        SEQUENCING_PRIMER_LOCATION.Y + SEQUENCING_PRIMER_SIZE.Height - 2 - fWidth);
                                    g.FillPolygon(Brushes.Red, finderPoints);
                                }
                            }
                        }
                    }

                    // The reverse PCR region uses the forward bracket turned upside down. It is
                    // flat along the bottom, with an upward point six pixels in from each end. It
                    // is drawn only when regions are not hidden and the region is non-empty.
                    if (PrimerRegionState != PrimerRegionState.Hidden && ReversePCRPrimerRegion != null && ReversePCRPrimerRegion.Length > 0)
                    {
                        //// Reverse PCR area graphics
                        float left = REVERSE_PCR_AREA_LOCATION.X;
                        float right = REVERSE_PCR_AREA_LOCATION.X + REVERSE_PCR_AREA_SIZE.Width;
                        float top = REVERSE_PCR_AREA_LOCATION.Y;
                        PointF[] pp = new PointF[8];
                        pp[0] = new PointF(left, top + 6);
                        pp[1] = new PointF(left, top + 12);
                        pp[2] = new PointF(right, top + 12);
                        pp[3] = new PointF(right, top + 6);
                        pp[4] = new PointF(right - 6, top);
                        pp[5] = new PointF(right - 12, top + 6);
                        pp[6] = new PointF(left + 12, top + 6);
                        pp[7] = new PointF(left + 6, top);
                        Pen pBorder = Pens.White;
                        using (GraphicsPath pa = new GraphicsPath())
                        {
                            pa.AddPolygon(pp);
                            g.FillPath(bgBrush, pa);
                            g.DrawPath(darkGray, pa);
                            if (focusedControl == MouseTarget.ReversePCRArea)
                            {
                                g.FillPath(focusedPrimerTransparentBrush, pa);
                            }
                        }
                        // The white and highlight lines trace the upper-left edges of the points,
                        // and the gray lines trace the bottom and right. The focus tint is applied
                        // before these lines, so the bevel stays visible on a focused region.
                        g.DrawLine(pBorder, pp[0].X, pp[0].Y, pp[0].X, pp[1].Y - 1);
                        g.DrawLine(pBorder, pp[0].X, pp[0].Y, pp[7].X, pp[7].Y);
                        g.DrawLine(pBorder, pp[6].X + 1, pp[6].Y, pp[5].X - 1, pp[5].Y);
                        g.DrawLine(pBorder, pp[5].X, pp[5].Y, pp[4].X, pp[4].Y);
                        g.DrawLine(highlight, pp[0].X + 1, pp[0].Y, pp[0].X + 1, pp[1].Y - 1);
                        g.DrawLine(highlight, pp[0].X + 1, pp[0].Y, pp[7].X, pp[7].Y + 1);
                        g.DrawLine(highlight, pp[6].X + 1, pp[6].Y + 1, pp[5].X - 1, pp[5].Y + 1);
                        g.DrawLine(highlight, pp[5].X, pp[5].Y + 1, pp[4].X, pp[4].Y + 1);
                        g.DrawLine(gray, pp[1].X + 1, pp[1].Y - 1, pp[2].X - 1, pp[2].Y - 1);
                        g.DrawLine(gray, pp[2].X - 1, pp[2].Y - 1, pp[3].X - 1, pp[3].Y);
                        g.DrawLine(gray, pp[3].X - 1, pp[3].Y, pp[4].X, pp[4].Y + 1);
                        g.DrawLine(gray, pp[6].X, pp[6].Y + 1, pp[7].X, pp[7].Y + 1);
                    }

                    //// Sequencing primer mispriming rev graphics
                    if (showSequencingPrimer && SequencingPrimer != null
                    && SequencingPrimer.Length != 0 && SequencingPrimer.Reverse
                    && SequencingPrimer.AllMisprimingSites != null
                    && SequencingPrimer.AllMisprimingSites.Count > 0)
                    {
                        // Mispriming sites of a reverse sequencing primer go in the sequencing row
                        // below the complement. They are drawn before the primer so it covers any
                        // overlap.
                        float hStringHeight = SEQUENCING_PRIMER_SIZE.Height / 2;
                        PointF[] sMispPoints = new PointF[5];
                        string bonds = "";
                        for (int u = 0; u < SequencingPrimer.AllMisprimingSites.Count; u++)
                        {
                            PrimingSite psite = (PrimingSite)SequencingPrimer.AllMisprimingSites[u];
                            if (psite.ValidAlleleSpecificity(Template.AlleleSpecificityProfile))
                            {
                                Annealing psiteAnnealing = psite.Annealing;
                                // For reverse sites, the left priming position is the marker's
                                // left edge, so no length is subtracted.
                                float leftPos = (Template.AlleleSpecificPosition(psite.LeftPrimingPosition)
                                    - hScrollBar.Value + 7) * stringWidth;
                                if (leftPos + SEQUENCING_PRIMER_SIZE.Width > 0 && leftPos < this.Width)
                                {
                                    if (ForwardPCRPrimer == null
                                        || leftPos > FORWARD_PRIMER_LOCATION.X)
                                    {
                                        if (ReversePCRPrimer == null
                                            || leftPos < REVERSE_PRIMER_LOCATION.X)
                                        {
                                            // This marker points left. The tip is at mid-height on
                                            // the left edge, the body is Length columns wide and
                                            // the right end is square.
                                            sMispPoints[0] = new PointF(leftPos + hStringHeight,
                                                SEQUENCING_PRIMER_LOCATION.Y);
                                            sMispPoints[1] = new PointF(leftPos,
                                                SEQUENCING_PRIMER_LOCATION.Y + hStringHeight);
                                            sMispPoints[2] = new PointF(leftPos + hStringHeight,
                                                SEQUENCING_PRIMER_LOCATION.Y + SEQUENCING_PRIMER_SIZE.Height);
                                            sMispPoints[3] = new PointF(leftPos + SEQUENCING_PRIMER_SIZE.Width - stringWidth,
                                                SEQUENCING_PRIMER_LOCATION.Y + SEQUENCING_PRIMER_SIZE.Height);
                                            sMispPoints[4] = new PointF(leftPos + SEQUENCING_PRIMER_SIZE.Width - stringWidth,
                                                SEQUENCING_PRIMER_LOCATION.Y);
                                            using (GraphicsPath mpa = new GraphicsPath())
                                            {
                                                mpa.AddPolygon(sMispPoints);
                                                g.FillPath(misprimingBrush, mpa);
                                            }
                                            // These bond lines run from the bottom of the
                                            // complement down to the top of the sequencing row,
                                            // because this primer lies below the template pair.
                                            bonds = psiteAnnealing.Bonds.ToString();
                                            for (int q = 0; q < bonds.Length; q++)
                                            {
                                                if (bonds[q] != ' ')
                                                {
                                                    g.DrawLine(misprimingPen,
                                                        (q + 0.5f) * stringWidth + leftPos,
                                                        REVERSE_TEMPLATE_LOCATION.Y + REVERSE_TEMPLATE_SIZE.Height + textOffset,
                                                        (q + 0.5f) * stringWidth + leftPos,
                                                        SEQUENCING_PRIMER_LOCATION.Y - textOffset);
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }

                    //// Reverse primer graphics
                    if (showReversePrimer && ReversePCRPrimer != null && ReversePCRPrimer.Length != 0)
                    {
                        // The reverse primer's ReversePriming sites, its biotin marker, its shape,
                        // its letters and its warning are drawn in that order, so each later item
                        // covers the earlier ones.
                        string bonds = "";
                        float nameTop = REVERSE_PRIMER_LOCATION.Y + textOffset;
                        PointF[] pName = new PointF[5];
                        Pen pBorder = Pens.White;
                        //// Reverse primer mispriming forward
                        if (ReversePCRPrimer.AllMisprimingSites != null
                            && ReversePCRPrimer.AllMisprimingSites.Count > 0)
                        {
                            for (int p = 0; p < ReversePCRPrimer.AllMisprimingSites.Count; p++)
                            {
                                PrimingSite psite = (PrimingSite)ReversePCRPrimer.AllMisprimingSites[p];
                                if (psite.ValidAlleleSpecificity(Template.AlleleSpecificityProfile))
                                {
                                    Annealing psiteAnnealing = psite.Annealing;
                                    // The site's left priming position gives the marker's left
                                    // edge, so ReversePriming sites line up with the reverse
                                    // primer's own letters.
                                    float leftPos = (
                                        Template.AlleleSpecificPosition(psite.LeftPrimingPosition)
                                    - hScrollBar.Value + 7) * stringWidth;
                                    // Only ReversePriming sites are drawn here. The other
                                    // orientation is drawn in the forward primer row near the top
                                    // of the method.
                                    if (psite.ReversePriming && leftPos + REVERSE_PRIMER_SIZE.Width > 0 && leftPos < this.Width)
                                    {
                                        // The marker has its bottom-left corner cut by half the
                                        // text height, which matches the reverse primer shape
                                        // drawn below.
                                        pName[0] = new PointF(leftPos,
                                                    REVERSE_PRIMER_LOCATION.Y);
                                        pName[1] = new PointF(leftPos,
                                            REVERSE_PRIMER_LOCATION.Y + REVERSE_PRIMER_SIZE.Height - halfStringHeight);
                                        pName[2] = new PointF(leftPos + halfStringHeight,
                                            REVERSE_PRIMER_LOCATION.Y + REVERSE_PRIMER_SIZE.Height);
                                        pName[3] = new PointF(leftPos + REVERSE_PRIMER_SIZE.Width - stringWidth,
                                                    REVERSE_PRIMER_LOCATION.Y + REVERSE_PRIMER_SIZE.Height);
                                        pName[4] = new PointF(leftPos + REVERSE_PRIMER_SIZE.Width - stringWidth,
                                            REVERSE_PRIMER_LOCATION.Y);
                                        using (GraphicsPath pna = new GraphicsPath())
                                        {
                                            pna.AddPolygon(pName);
                                            g.FillPath(misprimingBrush, pna);
                                        }
                                        bonds = psiteAnnealing.Bonds.ToString();
                                        for (int q = 0; q < bonds.Length; q++)
                                        {
                                            if (bonds[q] != ' ')
                                            {
                                                g.DrawLine(misprimingPen, (q + 0.5f) * stringWidth + leftPos,
                                                    REVERSE_TEMPLATE_LOCATION.Y + REVERSE_TEMPLATE_SIZE.Height + textOffset,
                                                    (q + 0.5f) * stringWidth + leftPos,
                                                    REVERSE_PRIMER_LOCATION.Y - textOffset);
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        // The biotin marker goes on the reverse primer when the sequencing primer
                        // is forward. It also goes there when there is no sequencing primer and
                        // the reverse primer is the biotinylated one.
                        if ((SequencingPrimer != null && !SequencingPrimer.Reverse)
                        || (SequencingPrimer == null && biotinylatedPrimer == PrimerType.ReversePCRPrimer))
                        {
                            if (biotinImage != null)
                            {
                                // The image is a square one primer-height wide, starting one pixel
                                // past the right end of the reverse primer box.
                                g.DrawImage(biotinImage,
                                    (int)(REVERSE_PRIMER_LOCATION.X + REVERSE_PRIMER_SIZE.Width + 1),
                                    (int)REVERSE_PRIMER_LOCATION.Y,
                                    (int)REVERSE_PRIMER_SIZE.Height,
                                    (int)REVERSE_PRIMER_SIZE.Height);
                            }
                            else
                            {
                                g.FillEllipse(Brushes.White, REVERSE_PRIMER_LOCATION.X + REVERSE_PRIMER_SIZE.Width, REVERSE_PRIMER_LOCATION.Y,
                                    stringWidth, REVERSE_PRIMER_SIZE.Height);
                                g.DrawEllipse(Pens.Gray, REVERSE_PRIMER_LOCATION.X + REVERSE_PRIMER_SIZE.Width, REVERSE_PRIMER_LOCATION.Y,
                                    stringWidth, REVERSE_PRIMER_SIZE.Height);
                                g.DrawEllipse(Pens.DarkGray, REVERSE_PRIMER_LOCATION.X + REVERSE_PRIMER_SIZE.Width + 1, REVERSE_PRIMER_LOCATION.Y + 1,
                                    stringWidth - 2, REVERSE_PRIMER_SIZE.Height - 2);
                                g.DrawEllipse(Pens.LightGray, REVERSE_PRIMER_LOCATION.X + REVERSE_PRIMER_SIZE.Width + 2, REVERSE_PRIMER_LOCATION.Y + 2,
                                    stringWidth - 4, REVERSE_PRIMER_SIZE.Height - 4);
                            }
                        }
                        //// Reverse primer graphics
                        pName[0] = new PointF(REVERSE_PRIMER_LOCATION.X, REVERSE_PRIMER_LOCATION.Y);
                        // The reverse primer is its box with the bottom-left corner cut by half
                        // the text height, so its tip end faces left.
                        pName[1] = new PointF(REVERSE_PRIMER_LOCATION.X, REVERSE_PRIMER_LOCATION.Y + REVERSE_PRIMER_SIZE.Height - halfStringHeight);
                        pName[2] = new PointF(REVERSE_PRIMER_LOCATION.X + halfStringHeight, REVERSE_PRIMER_LOCATION.Y + REVERSE_PRIMER_SIZE.Height);
                        pName[3] = new PointF(REVERSE_PRIMER_LOCATION.X + REVERSE_PRIMER_SIZE.Width, REVERSE_PRIMER_LOCATION.Y + REVERSE_PRIMER_SIZE.Height);
                        pName[4] = new PointF(REVERSE_PRIMER_LOCATION.X + REVERSE_PRIMER_SIZE.Width, REVERSE_PRIMER_LOCATION.Y);
                        using (GraphicsPath pna = new GraphicsPath())
                        {
                            pna.AddPolygon(pName);
                            g.FillPath(bgBrush, pna);
                            g.DrawPath(darkGray, pna);
                            if (focusedControl == MouseTarget.ReversePCRPrimer)
                            {
                                g.FillPath(focusedPrimerTransparentBrush, pna);
                            }
                        }
                        g.DrawLine(pBorder, pName[0].X, pName[0].Y, pName[0].X, pName[1].Y - 1);
                        g.DrawLine(pBorder, pName[0].X + 1, pName[0].Y, pName[0].X + 1, pName[1].Y - 1);
                        g.DrawLine(pBorder, pName[1].X + 2, pName[1].Y, pName[2].X, pName[2].Y - 2);
                        g.DrawLine(pBorder, pName[0].X, pName[0].Y, pName[3].X, pName[0].Y);
                        g.DrawLine(pBorder, pName[0].X, pName[0].Y + 1, pName[3].X - 1, pName[0].Y + 1);
                        g.DrawLine(gray, pName[1].X, pName[1].Y - 1, pName[2].X, pName[2].Y - 1);
                        g.DrawLine(gray, pName[2].X, pName[2].Y - 1, pName[3].X - 1, pName[2].Y - 1);
                        g.DrawLine(gray, pName[3].X - 1, pName[2].Y - 1, pName[3].X - 1, pName[0].Y + 1);
                        bonds = "";
                        // A reverse primer starts at its priming position and runs right, so this
                        // index is its first column as drawn. The letters come from
                        // ReverseSequence in that same left-to-right order.
                        int primerPosition =
                            Template.AlleleSpecificPosition(ReversePCRPrimer.PrimingPosition);
                        // A bond pattern is chosen by the same rule as for the forward primer. No
                        // cut-off shift is applied to these bond lines.
                        if (ReversePCRPrimer.PrimingSites != null
                        && (ReversePCRPrimer.PrimingSites.Count > 0)
                        && ReversePCRPrimer.PrimingSites[0] != null)
                        {
                            foreach (PrimingSite ps in ReversePCRPrimer.PrimingSites)
                            {
                                if (ps.ValidAlleleSpecificity(template.AlleleSpecificityProfile))
                                {
                                    bonds = ps.Annealing.Bonds.ToString();
                                    break;
                                }
                            }
                        }
                        else
                        {
                            bonds = new String('|', ReversePCRPrimer.Length);
                        }
                        for (int k = 0; k < ReversePCRPrimer.Length; k++)
                        {
                            // skip letters which don't fit the view window
                            float imageLeft = stringWidth * (primerPosition + k - scrollOffset) - 1;
                            if (imageLeft > this.Width) { break; }
                            g.DrawString(ReversePCRPrimer.ReverseSequence.Substring(k, 1),
                            stringFont, Brushes.Black,
                                imageLeft, nameTop);
                            if (k < bonds.Length && bonds[k] != ' ')
                            {
                                // These bond lines go upward from the top of the reverse primer
                                // row to the bottom of the complement.
                                g.DrawLine(System.Drawing.SystemPens.ControlDarkDark,
                                    (imageLeft + 0.5f + stringWidth / 2.0f),
                                    REVERSE_PRIMER_LOCATION.Y - textOffset,
                                   (imageLeft + 0.5f + stringWidth / 2.0f),
                                   REVERSE_TEMPLATE_LOCATION.Y + REVERSE_TEMPLATE_SIZE.Height + textOffset);
                            }
                        }
                        int primerWarning = 0;
                        if (reversePCRPrimer.AnalysisResult.Warnings != null)
                        {
                            foreach (ArrayList warnings in reversePCRPrimer.AnalysisResult.Warnings.Values)
                            {
                                if (warnings != null && warnings.Count > 0)
                                {
                                    primerWarning = 1;
                                }
                            }
                            if (primerWarning == 1)
                            {
                                if (warningImage != null)
                                {
                                    // When the sequencing primer is forward, the biotin image sits
                                    // right of the reverse primer. The warning image is then moved
                                    // a further primer height to the right so it clears that
                                    // marker.
                                    if (SequencingPrimer == null || SequencingPrimer.Reverse)
                                    {
                                        g.DrawImage(warningImage, REVERSE_PRIMER_LOCATION.X + REVERSE_PRIMER_SIZE.Width + 4,
                                        REVERSE_PRIMER_LOCATION.Y + 2, 16, 16);
                                    }
                                    else
                                    {
                                        g.DrawImage(warningImage, REVERSE_PRIMER_LOCATION.X + REVERSE_PRIMER_SIZE.Width + 4 + REVERSE_PRIMER_SIZE.Height,
                                            REVERSE_PRIMER_LOCATION.Y + 2, 16, 16);
                                    }
                                }
                                else
                                {
                                    PointF[] finderPoints = new PointF[3];
                                    float fWidth = 16;
                                    finderPoints[0] = new PointF(REVERSE_PRIMER_LOCATION.X + REVERSE_PRIMER_SIZE.Width + 4,
                                        REVERSE_PRIMER_LOCATION.Y + REVERSE_PRIMER_SIZE.Height - 2);
                                    finderPoints[1] = new PointF(REVERSE_PRIMER_LOCATION.X + REVERSE_PRIMER_SIZE.Width + 4 + fWidth,
                                        REVERSE_PRIMER_LOCATION.Y + REVERSE_PRIMER_SIZE.Height - 2);
                                    finderPoints[2] = new PointF(REVERSE_PRIMER_LOCATION.X + REVERSE_PRIMER_SIZE.Width + 4 + fWidth / 2,
                                        REVERSE_PRIMER_LOCATION.Y + REVERSE_PRIMER_SIZE.Height - 2 - fWidth);
                                    g.FillPolygon(Brushes.Red, finderPoints);
                                }
                            }
                        }
                    }
                    // A reverse sequencing primer is drawn below the complement when it is shown,
                    // non-empty and partly visible.
                    if (showSequencingPrimer && SequencingPrimer != null
                    && SequencingPrimer.Length != 0 && SequencingPrimer.Reverse
                    && SEQUENCING_PRIMER_LOCATION.X + SEQUENCING_PRIMER_SIZE.Width > 0
                    && SEQUENCING_PRIMER_LOCATION.X < this.Width)
                    {
                        //// Sequencing primer reverse graphics
                        float hStringHeight = SEQUENCING_PRIMER_SIZE.Height / 2;
                        Pen pBorder = Pens.White;
                        PointF[] pName = new PointF[5];
                        string bonds = "";
                        // The shape points left. Its tip is at mid-height on the left edge, with
                        // the two slanted edges half the row height long, and the right end is
                        // square.
                        pName[0] = new PointF(SEQUENCING_PRIMER_LOCATION.X + hStringHeight, SEQUENCING_PRIMER_LOCATION.Y);
                        pName[1] = new PointF(SEQUENCING_PRIMER_LOCATION.X,
                            SEQUENCING_PRIMER_LOCATION.Y + hStringHeight);
                        pName[2] = new PointF(SEQUENCING_PRIMER_LOCATION.X + hStringHeight, SEQUENCING_PRIMER_LOCATION.Y + SEQUENCING_PRIMER_SIZE.Height);
                        pName[3] = new PointF(SEQUENCING_PRIMER_LOCATION.X + SEQUENCING_PRIMER_SIZE.Width, SEQUENCING_PRIMER_LOCATION.Y + SEQUENCING_PRIMER_SIZE.Height);
                        pName[4] = new PointF(SEQUENCING_PRIMER_LOCATION.X + SEQUENCING_PRIMER_SIZE.Width,
                            SEQUENCING_PRIMER_LOCATION.Y);
                        using (GraphicsPath pna = new GraphicsPath())
                        {
                            pna.AddPolygon(pName);
                            g.FillPath(bgBrush, pna);
                            g.DrawPath(darkGray, pna);
                            if (focusedControl == MouseTarget.SequencingPrimer)
                            {
                                g.FillPath(focusedPrimerTransparentBrush, pna);
                            }
                        }
                        g.DrawLine(pBorder, pName[0].X, pName[0].Y, pName[1].X + 1, pName[1].Y - 1);
                        g.DrawLine(pBorder, pName[0].X, pName[0].Y + 1, pName[1].X + 1, pName[1].Y);
                        g.DrawLine(pBorder, pName[0].X, pName[0].Y, pName[4].X, pName[4].Y);
                        g.DrawLine(pBorder, pName[0].X, pName[0].Y + 1, pName[4].X - 1, pName[4].Y + 1);
                        g.DrawLine(gray, pName[1].X + 1, pName[1].Y, pName[2].X, pName[2].Y - 1);
                        g.DrawLine(pBorder, pName[1].X + 2, pName[1].Y, pName[2].X, pName[2].Y - 2);
                        g.DrawLine(gray, pName[2].X, pName[3].Y - 1, pName[3].X - 1, pName[3].Y - 1);
                        g.DrawLine(gray, pName[3].X - 1, pName[2].Y - 1, pName[3].X - 1, pName[0].Y + 1);
                        float imageTop = SEQUENCING_PRIMER_LOCATION.Y + textOffset;
                        // This is the first column as drawn, since a reverse primer extends right
                        // from its priming position. The letters come from ReverseSequence.
                        int primerPosition =
                            Template.AlleleSpecificPosition(SequencingPrimer.PrimingPosition);
                        if (SequencingPrimer.PrimingSites != null
                            && (SequencingPrimer.PrimingSites.Count > 0)
                            && SequencingPrimer.PrimingSites[0] != null)
                        {
                            foreach (PrimingSite ps in SequencingPrimer.PrimingSites)
                            {
                                if (ps.ValidAlleleSpecificity(template.AlleleSpecificityProfile))
                                {
                                    bonds = ps.Annealing.Bonds.ToString();
                                }
                            }
                        }
                        else
                        {
                            bonds = new String('|', SequencingPrimer.Length);
                        }
                        for (int k = 0; k < SequencingPrimer.Length; k++)
                        {
                            // skip letters which don't fit the view window
                            float imageLeft = (k + primerPosition - scrollOffset) * stringWidth - 1;
                            if (imageLeft > this.Width) { break; }
                            g.DrawString(SequencingPrimer.ReverseSequence.Substring(k, 1),
                            stringFont, Brushes.Black,
                                imageLeft, imageTop);
                            // These bond lines run from the bottom of the complement down to the
                            // top of the sequencing row.
                            if (k < bonds.Length && bonds[k] != ' ')
                            {
                                g.DrawLine(System.Drawing.SystemPens.ControlDarkDark,
                                    (imageLeft + 0.5f + stringWidth / 2.0f),
                                    REVERSE_TEMPLATE_LOCATION.Y + REVERSE_TEMPLATE_SIZE.Height + textOffset,
                                   (imageLeft + 0.5f + stringWidth / 2.0f),
                                   SEQUENCING_PRIMER_LOCATION.Y - textOffset);
                            }
                        }
                        int primerWarning = 0;
                        if (sequencingPrimer.AnalysisResult.Warnings != null)
                        {
                            foreach (ArrayList warnings in sequencingPrimer.AnalysisResult.Warnings.Values)
                            {
                                if (warnings != null && warnings.Count > 0)
                                {
                                    primerWarning = 1;
                                }
                            }
                            // As with the forward sequencing primer, S2A warnings are checked only
                            // when the primer's own lists are all empty.
                            if (primerWarning == 0 && sequencingPrimer.S2A != null
                                && sequencingPrimer.S2A.AnalysisResult != null
                                && sequencingPrimer.S2A.AnalysisResult.Warnings != null)
                            {
                                foreach (ArrayList warnings in sequencingPrimer.S2A.AnalysisResult.Warnings.Values)
                                {
                                    if (warnings != null && warnings.Count > 0)
                                    {
                                        primerWarning = 1;
                                    }
                                }
                            }
                            if (primerWarning == 1)
                            {
                                if (warningImage != null)
                                {
                                    g.DrawImage(warningImage, SEQUENCING_PRIMER_LOCATION.X + SEQUENCING_PRIMER_SIZE.Width + 4,
                                        SEQUENCING_PRIMER_LOCATION.Y + 2, 16, 16);
                                }
                                else
                                {
                                    PointF[] finderPoints = new PointF[3];
                                    float fWidth = 16;
                                    finderPoints[0] = new PointF(SEQUENCING_PRIMER_LOCATION.X + SEQUENCING_PRIMER_SIZE.Width + 4,
                                        SEQUENCING_PRIMER_LOCATION.Y + SEQUENCING_PRIMER_SIZE.Height - 2);
                                    finderPoints[1] = new PointF(SEQUENCING_PRIMER_LOCATION.X + SEQUENCING_PRIMER_SIZE.Width + 4 + fWidth,
                                        SEQUENCING_PRIMER_LOCATION.Y + SEQUENCING_PRIMER_SIZE.Height - 2);
                                    finderPoints[2] = new PointF(SEQUENCING_PRIMER_LOCATION.X + SEQUENCING_PRIMER_SIZE.Width + 4 + fWidth / 2,
                                        SEQUENCING_PRIMER_LOCATION.Y + SEQUENCING_PRIMER_SIZE.Height - 2 - fWidth);
                                    g.FillPolygon(Brushes.Red, finderPoints);
                                }
                            }
                        }
                    }

                    // Ruler
                    g.FillRectangle(rulerColor, 0, 0, this.Width, RULER_HEIGHT + 6);
                    // The ruler band is painted over the top of the grid after all the rows. The
                    // ruler is therefore never covered by primer shapes that spill upward.
                    g.DrawLine(Pens.Black, 0, RULER_HEIGHT + 6, this.Width, RULER_HEIGHT + 6);
                    // The ruler numbers use a font two points smaller than the control font, but
                    // never below 4 points.
                    Font rulerNumberFont =
                          new Font(Font.FontFamily, Math.Max(4, Font.Size - 2));
                    // The ruler walks template indices from scrollOffset. Index l is drawn at (l -
                    // scrollOffset) * stringWidth, the left edge of that column.
                    for (int l = scrollOffset; ; l++)
                    {
                        float x = stringWidth * (l - scrollOffset);
                        if (x > this.Width) { break; }
                        // With n = l + sequenceOffset, a long tick and a label appear when n is 9
                        // modulo 10 and positive, or when n is a non-positive multiple of 10.
                        // Non-negative n is labelled n + 1 and negative n as n itself. Example: n
                        // = 0 shows 1, n = 9 shows 10, n = 19 shows 20 and n = -10 shows -10. No
                        // label ever reads 0.
                        if (((l + sequenceOffset) % 10 == 9 && (l + sequenceOffset) > 0)
                           || ((l + sequenceOffset) <= 0 && (l + sequenceOffset) % 10 == 0)
                        )
                        {
                            string strNumber;
                            if ((l + sequenceOffset) >= 0)
                            {
                                strNumber = (l + sequenceOffset + 1).ToString();
                            }
                            else
                            {
                                strNumber = (l + sequenceOffset).ToString();
                            }
                            SizeF stringSizeNumberFont = g.MeasureString(strNumber, rulerNumberFont);
                            // Each number is centred on its tick by half its measured width,
                            // rounded down. It sits just above the tick line.
                            g.DrawString(strNumber, rulerNumberFont, Brushes.Black,
                                x - (float)Math.Floor(stringSizeNumberFont.Width / 2),
                                        RULER_HEIGHT - stringSizeNumberFont.Height
                                        );
                            g.DrawLine(Pens.Black, x, RULER_HEIGHT,
                                        x, RULER_HEIGHT + 6);
                        }
                        else
                        {
                            // Every other column gets a short three-pixel tick at the bottom of
                            // the ruler.
                            g.DrawLine(Pens.Black, x, RULER_HEIGHT + 3,
                                        x, RULER_HEIGHT + 6);
                        }
                    }
                    // The label panel is six columns wide and painted last over everything in
                    // those columns. Ruler ticks, graph bars and primer shapes that fall there are
                    // covered, and the labels, axes and icons below are drawn on top of it.
                    float bgWidth = stringWidth * 6;
                    using (SolidBrush bgb = new SolidBrush(this.BackColor))
                    {
                        g.FillRectangle(bgb, 0, 0, bgWidth, imageHeight);
                    }
                    // These dark and light lines along the top and left edges give the control a
                    // sunken frame.
                    g.DrawLine(System.Drawing.SystemPens.ControlDark, 0, 0, 0, imageHeight);
                    g.DrawLine(System.Drawing.SystemPens.ControlDark, 0, 0, this.Width, 0);
                    g.DrawLine(System.Drawing.SystemPens.ControlLightLight, 1, 1, 1, imageHeight);
                    g.DrawLine(System.Drawing.SystemPens.ControlLightLight, 1, 1, this.Width, 1);

                    // The dark line with a light line beside it separates the label panel from the
                    // sequence area.
                    g.DrawLine(System.Drawing.SystemPens.ControlDark,
                        stringWidth * 6, 1,
                        stringWidth * 6, imageHeight);
                    g.DrawLine(System.Drawing.SystemPens.ControlLightLight,
                        stringWidth * 6 - 1, 1,
                        stringWidth * 6 - 1, imageHeight);
                    g.DrawLine(System.Drawing.SystemPens.ControlLightLight, 1, 1, this.Width, 1);

                    // The panel's own copy of the ruler's bottom edge keeps the line going across
                    // the panel, which covered the original.
                    g.DrawLine(System.Drawing.SystemPens.ControlDark,
                        1, RULER_HEIGHT + 6,
                        stringWidth * 6, RULER_HEIGHT + 6);
                    g.DrawLine(System.Drawing.SystemPens.ControlLightLight,
                        1, RULER_HEIGHT + 7,
                        stringWidth * 6, RULER_HEIGHT + 7);

                    // When either graph is on, the panel gets a baseline under the graph band and
                    // up to two axes: Tm on the right half of the panel and ΔG on the left.
                    if (MeltingTemperatureGraph || FreeEnergyGraph)
                    {
                        // The axes use a fixed Arial 8 font, independent of the control font.
                        Font nucfont = new Font("Arial", 8);
                        Pen graphBorder = System.Drawing.SystemPens.ControlDark;
                        Brush graphString = System.Drawing.SystemBrushes.ControlDark;

                        g.DrawLine(System.Drawing.SystemPens.ControlDark, 1, currentY, stringWidth * 6, currentY);
                        g.DrawLine(System.Drawing.SystemPens.ControlLightLight, 1, currentY + 1, stringWidth * 6, currentY + 1);

                        // The number of ticks is the graph height divided by twice the height of
                        // two digits, rounded. Example: a 60-pixel graph with 14-pixel digits
                        // gives round(60 / 28) = 2 ticks. Zero ticks skips both axes.
                        int numLines = (int)(Math.Round(GRAPH_HEIGHT / (2 * g.MeasureString("69", nucfont).Height)));
                        if (numLines > 0)
                        {
                            if (MeltingTemperatureGraph)
                            {
                                g.DrawString("Tm", nucfont, graphString, bgWidth / 2 + 4, 8);
                                if (TemplateSequence.Length > 0 && ampTm != 0)
                                {
                                    // The lowest tick sits where the scale puts zero above the
                                    // baseline. Each later tick is joined back to it by a vertical
                                    // axis line.
                                    float ypos = currentY - (float)(lowOffsetTm / ampTm) * GRAPH_HEIGHT;
                                    float ypos2 = ypos;
                                    g.DrawLine(graphBorder, bgWidth / 2, ypos, bgWidth / 2 + 2, ypos);
                                    // The tick step is the rounded range divided by the tick
                                    // count, and tick lyn + 1 is labelled minTm plus that many
                                    // steps. Example: min 50, max 70 and 4 ticks give step 5 and
                                    // labels 55, 60, 65 and 70.
                                    int line_step = (int)(Math.Round((maxTm - minTm) / numLines));
                                    for (int lyn = 0; lyn < numLines; lyn++)
                                    {
                                        ypos = currentY - (float)((line_step * (lyn + 1) + lowOffsetTm) / ampTm) * GRAPH_HEIGHT;
                                        // Ticks that would rise into the ruler or within 12 pixels
                                        // of its top are left out.
                                        if (ypos > RULER_HEIGHT + 12)
                                        {
                                            g.DrawString((minTm + line_step * (lyn + 1)).ToString("0"), nucfont, graphString,
                                            bgWidth / 2 + 2, ypos - 3);
                                            g.DrawLine(graphBorder, bgWidth / 2, ypos, bgWidth / 2 + 2, ypos);
                                            g.DrawLine(graphBorder, bgWidth / 2, ypos, bgWidth / 2, ypos2);
                                        }
                                    }
                                }
                            }
                            if (numLines > 0 && FreeEnergyGraph)
                            {
                                g.DrawString("ΔG", nucfont, graphString, 4, 8);
                                if (TemplateSequence.Length > 0 && ampDG != 0 && deltaG.Count != 0)
                                {
                                    CultureInfo culture = new CultureInfo("en-US", false);
                                    culture.NumberFormat.NumberDecimalDigits = 1;
                                    float ypos = currentY - (float)(lowOffsetDG / ampDG) * GRAPH_HEIGHT;
                                    float ypos2 = ypos;
                                    g.DrawLine(graphBorder, bgWidth / 2 - 2, ypos, bgWidth / 2, ypos);
                                    // The ΔG step is (minDG - maxDG) / numLines, rounded, so it is
                                    // negative when minDG is below maxDG. The labels then count
                                    // downward from maxDG.
                                    int line_step = (int)(Math.Round((minDG - maxDG) / numLines));
                                    for (int lyn = 0; lyn < numLines; lyn++)
                                    {
                                        ypos = currentY - (float)((line_step * (lyn + 1) + lowOffsetDG) / ampDG) * GRAPH_HEIGHT;
                                        if (ypos > RULER_HEIGHT + 12)
                                        {
                                            // The label divides the value by 1000 and shows one
                                            // decimal. Example: maxDG -1000, minDG -9000 and 2
                                            // ticks give a step of -4000 and labels -5.0 and -9.0.
                                            string strFG = String.Format("{0:0.0}", (maxDG + line_step * (lyn + 1)) / 1000.0);
                                            g.DrawString(strFG, nucfont, graphString,
                                            -3, ypos - 7);
                                            g.DrawLine(graphBorder, bgWidth / 2, ypos, bgWidth / 2 - 2, ypos);
                                            g.DrawLine(graphBorder, bgWidth / 2, ypos, bgWidth / 2, ypos2);
                                        }
                                    }
                                }
                            }
                        }
                    }

                    // Each row icon is centred horizontally in the panel and vertically in its
                    // primer row. This uses the image's own size, so icons of any size stay
                    // centred.
                    if (fwdImage != null)
                    {
                        g.DrawImage(fwdImage, (bgWidth - fwdImage.Width) / 2,
                            FORWARD_PRIMER_LOCATION.Y + (FORWARD_PRIMER_SIZE.Height - fwdImage.Height) / 2);
                    }
                    if (revImage != null)
                    {
                        g.DrawImage(revImage, (bgWidth - revImage.Width) / 2,
                            REVERSE_PRIMER_LOCATION.Y + (REVERSE_PRIMER_SIZE.Height - revImage.Height) / 2);
                    }
                    if (spImage != null)
                    {
                        g.DrawImage(spImage, (bgWidth - spImage.Width) / 2,
                            SEQUENCING_PRIMER_LOCATION.Y + (SEQUENCING_PRIMER_SIZE.Height - spImage.Height) / 2);
                    }
                    // These lines continue the guide below the forward primer across the panel
                    // when that guide belongs to the forward pair. The else branch further down
                    // draws the same line when there is no sequencing primer.
                    if (SequencingPrimer == null || !SequencingPrimer.Reverse)
                    {
                        g.DrawLine(System.Drawing.SystemPens.ControlDark,
                            1, FORWARD_PRIMER_LOCATION.Y + 1.5f * FORWARD_PRIMER_SIZE.Height,
                            stringWidth * 6, FORWARD_PRIMER_LOCATION.Y + 1.5f * FORWARD_PRIMER_SIZE.Height);
                        g.DrawLine(System.Drawing.SystemPens.ControlLightLight,
                            1, FORWARD_PRIMER_LOCATION.Y + 1.5f * FORWARD_PRIMER_SIZE.Height + 1,
                            stringWidth * 6, FORWARD_PRIMER_LOCATION.Y + 1.5f * FORWARD_PRIMER_SIZE.Height + 1);
                    }
                    // These lines continue the template top and complement bottom across the
                    // panel, so the row edges read the same on both sides of it.
                    g.DrawLine(System.Drawing.SystemPens.ControlDark,
                        1, TEMPLATE_LOCATION.Y, stringWidth * 6, TEMPLATE_LOCATION.Y);
                    g.DrawLine(System.Drawing.SystemPens.ControlLightLight,
                        1, TEMPLATE_LOCATION.Y + 1, stringWidth * 6, TEMPLATE_LOCATION.Y + 1);
                    g.DrawLine(System.Drawing.SystemPens.ControlDark,
                        1, REVERSE_TEMPLATE_LOCATION.Y + REVERSE_TEMPLATE_SIZE.Height,
                        stringWidth * 6, REVERSE_TEMPLATE_LOCATION.Y + REVERSE_TEMPLATE_SIZE.Height);
                    g.DrawLine(System.Drawing.SystemPens.ControlLightLight,
                        1, REVERSE_TEMPLATE_LOCATION.Y + REVERSE_TEMPLATE_SIZE.Height + 1,
                        stringWidth * 6, REVERSE_TEMPLATE_LOCATION.Y + REVERSE_TEMPLATE_SIZE.Height + 1);
                    if (SequencingPrimer != null)
                    {
                        if (SequencingPrimer.Reverse)
                        {
                            g.DrawLine(System.Drawing.SystemPens.ControlDark,
                                1, SEQUENCING_PRIMER_LOCATION.Y + 1.5f * SEQUENCING_PRIMER_SIZE.Height,
                                stringWidth * 6, SEQUENCING_PRIMER_LOCATION.Y + 1.5f * SEQUENCING_PRIMER_SIZE.Height);
                            g.DrawLine(System.Drawing.SystemPens.ControlLightLight,
                                1, SEQUENCING_PRIMER_LOCATION.Y + 1.5f * SEQUENCING_PRIMER_SIZE.Height + 1,
                                stringWidth * 6, SEQUENCING_PRIMER_LOCATION.Y + 1.5f * SEQUENCING_PRIMER_SIZE.Height + 1);
                        }
                    }
                    else
                    {
                        g.DrawLine(System.Drawing.SystemPens.ControlDark,
                            1, FORWARD_PRIMER_LOCATION.Y + 1.5f * FORWARD_PRIMER_SIZE.Height,
                            stringWidth * 6, FORWARD_PRIMER_LOCATION.Y + 1.5f * FORWARD_PRIMER_SIZE.Height);
                        g.DrawLine(System.Drawing.SystemPens.ControlLightLight,
                            1, FORWARD_PRIMER_LOCATION.Y + 1.5f * FORWARD_PRIMER_SIZE.Height + 1,
                            stringWidth * 6, FORWARD_PRIMER_LOCATION.Y + 1.5f * FORWARD_PRIMER_SIZE.Height + 1);
                    }
                    // A separator above the scrollbar is drawn only while the scrollbar is
                    // visible. It is measured from the bitmap bottom.
                    if (hScrollBar.Visible)
                    {
                        g.DrawLine(System.Drawing.SystemPens.ControlDark,
                            1, imageHeight - 1 - hScrollBar.Height, this.Width, imageHeight - 1 - hScrollBar.Height);
                        g.DrawLine(System.Drawing.SystemPens.ControlLightLight,
                            1, imageHeight - hScrollBar.Height, this.Width, imageHeight - hScrollBar.Height);
                    }
                    // The last lines close the frame along the bottom and the right edge.
                    g.DrawLine(System.Drawing.SystemPens.ControlDark, 1, imageHeight - 1, stringWidth * 6, imageHeight - 1);
                    g.DrawLine(System.Drawing.SystemPens.ControlLightLight, 1, imageHeight, stringWidth * 6, imageHeight);
                    g.DrawLine(System.Drawing.SystemPens.ControlLightLight, stringWidth * 6 + 1, imageHeight, this.Width, imageHeight);
                    g.DrawLine(System.Drawing.SystemPens.ControlLightLight, this.Width - 1, 1, this.Width - 1, imageHeight);

                    // When the reverse PCR region's bottom plus 4 pixels passes the control
                    // height, the scroll minimum height is raised to fit it. Example: a region at
                    // Y 380 with height 20 needs 404, so a 350-pixel control gets a minimum of
                    // 404. The next paint then makes a 404-pixel bitmap.
                    if (this.REVERSE_PCR_AREA_LOCATION.Y + REVERSE_PCR_AREA_SIZE.Height + 4 > this.Height)
                    {
                        this.AutoScrollMinSize = new Size(0,
                            (int)(this.REVERSE_PCR_AREA_LOCATION.Y + REVERSE_PCR_AREA_SIZE.Height) + 4);
                    }
                    else
                    {
                        // The minimum is reset to zero only when it is currently above zero, so a
                        // control that already fits leaves the value alone.
                        if (this.AutoScrollMinSize.Height > 0)
                        {
                            this.AutoScrollMinSize = new Size(0, 0);
                        }
                    }
                    // AutoScrollPosition.Y is zero or negative when scrolled, so the bitmap is
                    // drawn shifted up by the scrolled amount. This is the only call that puts
                    // anything on screen.
                    args.Graphics.DrawImage(b, 0, this.AutoScrollPosition.Y);
                }
                finally
                {
                    // The Graphics is disposed before the bitmap it draws on, and both are
                    // disposed on success and on failure.
                    if (g != null) g.Dispose();
                    if (b != null) b.Dispose();
                }
            }
            catch
            {
            }
        }
	}
}
