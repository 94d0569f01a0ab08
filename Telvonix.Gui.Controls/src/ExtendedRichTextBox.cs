/*
 * Keeps a plain sequence string apart from what the rich text box shows, and rebuilds the whole
 * displayed RTF from that string after each edit, font change, resize or region change. Typed
 * characters, Delete, Backspace and clipboard commands are intercepted and sent through RemoveText
 * and InsertText. These update the buffer and the collection of edits, then RefreshText lays the
 * buffer out either as fixed-width lines (AsTyped) or as space-separated blocks of SPACING
 * characters (PreferredAllele), with RTF tags for polymorphisms, primer, target and error regions
 * and CpG points. The selection members are hidden with new, so callers work in buffer positions
 * that are converted to and from displayed positions, which include the added spaces and line
 * breaks. Listeners can veto an edit by setting Handled on the FeedBackEventArgs passed to
 * TextChanging, and they learn of finished edits through TextUpdated.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Text;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Telvonix.SequenceFramework.Sequence;
using Telvonix.SequenceFramework.Exceptions;
using Telvonix.SequenceFramework.Analysis;
using Region = Telvonix.SequenceFramework.Analysis.Region;

namespace Telvonix.Gui.Controls
{
    /// <summary>
    /// A RichTextBox whose Text property returns the unformatted buffer, not the displayed
    /// characters; the displayed characters are only produced by assigning the Rtf generated from
    /// that buffer.
    /// </summary>
    public class ExtendedRichTextBox : RichTextBox
    {
        /// <summary>
        /// Indexes into the RTF color table built in SetFontProperties; index 0 is the default
        /// color created by the leading semicolon, so index k names REGIONS[k - 1].
        /// </summary>
        private const int TARGETCOLORIDX = 1;
        private const int FWDCOLORIDX = 2;
        private const int REVCOLORIDX = 3;
        private const int ERRORCOLORIDX = 4;
        /// <summary>
        /// Shares index 4 with ERRORCOLORIDX, so CpG points and the error region both use the
        /// fourth REGIONS entry.
        /// </summary>
        private const int PYROORANGECOLORIDX = 4;
        /// <summary>
        /// Number of characters per block in PreferredAllele layout; GetMaxLength also rounds the
        /// line length down to a multiple of it.
        /// </summary>
        private const int SPACING = 10;

        /// <summary>
        /// Win32 message numbers sent through SendMessage in RefreshText: WM_SETREDRAW stops and
        /// restarts painting, and the event mask is read before the RTF is replaced and written
        /// back afterwards.
        /// </summary>
        private const int WM_SETREDRAW = 0x000B;
        private const int WM_USER = 0x0400;
        private const int EM_GETEVENTMASK = (WM_USER + 59);
        private const int EM_SETEVENTMASK = (WM_USER + 69);

        /// <summary>
        /// Font-dependent RTF fragments, all rebuilt by SetFontProperties whenever the Font setter
        /// runs, and concatenated around the formatted body by SetAsTyped and SetAsPreferred.
        /// </summary>
        private String[] REGIONS;
        private String HEADER;  
        private String COLORTABLE;
        private String FONTTABLE;
        private String INITIALPROPERTIES;
        private String rtfBoldTag;
        private String rtfNormalTag;

        /// <summary>
        /// Highlighted ranges. The constructor sets them to Region.Empty and the edit handlers set
        /// errorRegion to null; FindRegions and isInRegion treat null and empty regions alike, so
        /// both mean no highlight.
        /// </summary>
        private Region forwardPCRPrimerRegion;
        private Region reversePCRPrimerRegion;
        private Region targetRegion;
        private Region errorRegion;

        /// <summary>
        /// NewSelection is raised after a mouse or Shift-key selection ends, and
        /// DisplayedTextChanged after each PreferredAllele redraw.
        /// </summary>
        internal event EventHandler NewSelection;
        internal event EventHandler DisplayedTextChanged;
        /// <summary>
        /// TextChanging is raised before an edit; a handler that sets Handled on the
        /// FeedBackEventArgs cancels the edit. TextUpdated follows each completed edit and also
        /// triggers a redraw of the line numbers once a PictureBox is attached.
        /// </summary>
        internal event EventHandler TextChanging;
        internal event EventHandler ReturnPressed;
        internal event EventHandler RevertPressed;
        internal event EventHandler InitialTextSet;
        internal event EventHandler TextUpdated;
        internal event MouseEventHandler MouseIdxChanged;
        /// <summary>
        /// Null until SetLinePictureBox is called; the parameterless DrawLineNumbers does nothing
        /// while it is null.
        /// </summary>
        private PictureBox tbLines;

        private Template template;
        /// <summary>
        /// RTFTag objects rebuilt and sorted by FindRegions on each refresh, then consumed chunk by
        /// chunk by SetRtfTags, with rtfStartIdx marking the first tag not yet inserted.
        /// </summary>
        private ArrayList RTFTags;
        private SequenceOutputNotation notation = SequenceOutputNotation.AsTyped;
        /// <summary>
        /// Displayed character index last reported through MouseIdxChanged; -1 until the pointer
        /// first rests over the text.
        /// </summary>
        private int currMouseIdx = -1;
        private Point lastMousePos = new Point();
        /// <summary>
        /// Set when a Shift-navigation key extends the selection, and cleared in OnKeyUp when Shift
        /// is released, which raises NewSelection.
        /// </summary>
        private bool selectionInProgress = false;

        /// <summary>
        /// Record of insertions and deletions made since the text was last assigned. MapPosition
        /// uses it for offsets, SetAsTyped uses the start of the first edit to decide which lines
        /// get numbers, and TransferPolymorphismInfo walks it to line up old and new subsequences.
        /// </summary>
        private TextEditCollection editedRegions;
        /// <summary>
        /// buffer holds the sequence exactly as edited, with no layout spaces or line breaks;
        /// original is the value last assigned through Text, which Revert copies back.
        /// </summary>
        private string buffer;
        private string original;
        /// <summary>
        /// While true, OnSelectionChanged is suppressed; it is set around each Rtf assignment and
        /// during left-button drags.
        /// </summary>
        private bool ignoreSelection = false;
        /// <summary>
        /// Added to every line annotation number, so numbering can start somewhere other than 1.
        /// </summary>
        private int sequenceOffset = 0;
        private bool isModified;
        /// <summary>
        /// Buffer or display positions that are colored orange one character at a time unless they
        /// fall inside another region.
        /// </summary>
        private List<int> cpgControlPoints;

        /// <summary>
        /// Typed-representation index of the first polymorphism, or the representation length when
        /// there is none; recomputed each time Template is set. MapPosition returns positions
        /// before it unchanged.
        /// </summary>
        private int firstPolyIdx = -1;
        /// <summary>
        /// Displayed selection as of the last OnSelectionChanged that was not suppressed, compared
        /// against the live selection by CaretPosition.
        /// </summary>
        private Region prevSelection = new Region();

        /// <summary>
        /// Starts with an empty buffer and empty regions. Resize and FontChanged both trigger
        /// RefreshText, because the number of characters per line depends on the control width and
        /// the character width.
        /// </summary>
        public ExtendedRichTextBox()
        {
            notation = SequenceOutputNotation.AsTyped;
            buffer = "";
            original = "";
            editedRegions = new TextEditCollection();
            RTFTags = new ArrayList();
            forwardPCRPrimerRegion = Telvonix.SequenceFramework.Analysis.Region.Empty;
            reversePCRPrimerRegion = Telvonix.SequenceFramework.Analysis.Region.Empty;
            targetRegion = Telvonix.SequenceFramework.Analysis.Region.Empty;
            errorRegion = Telvonix.SequenceFramework.Analysis.Region.Empty;

            this.GotFocus += new EventHandler(OnGotFocus);
            this.Resize += new EventHandler(OnMaxWidthChanged);
            this.FontChanged += new EventHandler(OnMaxWidthChanged);
            this.MouseUp += new MouseEventHandler(MouseUpHandler);
            this.MouseMove += new MouseEventHandler(MouseMoveHandler);

            // Runs last so the RTF header, font table and size tags match the font the control
            // starts with.
            SetFontProperties();
        }
        /// <summary>
        /// Builds the RTF fragments from the current Font. RTF sizes are in half-points: a 9 pt
        /// font gives fontsize 18, so the body uses \fs18, bold regions use (int)(18 * 0.9) = 16,
        /// and the normal tag returns to 18.
        /// </summary>
        private void SetFontProperties()
        {
            float scale = 1;
            int fontsize = (int)Math.Floor(scale * 2 * Font.SizeInPoints);

            // ANSI code page 1252 with font 0 as the default font.
            HEADER = "\\rtf1\\ansi\\ansicpg1252\\deff0\\deflang1053";
            // Both font entries name the current font; the body selects f0 only.
            FONTTABLE = "{\\fonttbl{\\f0\\fmodern\\fcharset0\\fprq1 " + Font.Name + ";}" +
                "{\\f1\\fmodern\\fcharset0\\fprq1\\bold " + Font.Name + ";}}";
            // \pard resets paragraph formatting and \f0\fs sets the font and size; the trailing
            // space ends the last control word so the first character of the sequence is not read
            // as part of it.
            INITIALPROPERTIES = "\\viewkind4\\uc1\\pard\\f0\\fs" + fontsize + " ";
            
            REGIONS = new String[4];
            REGIONS[0] = "\\red240\\green230\\blue140;"; // bones
            REGIONS[1] = "\\red0\\green0\\blue255;";     // blue
            REGIONS[2] = "\\red0\\green0\\blue255;";     // blue
            REGIONS[3] = "\\red255\\green102\\blue0;";   // Pyro orange (used for highlighting)

            StringBuilder ba = new StringBuilder();
            foreach(String r in REGIONS)
                ba.Append(r);
            // The leading semicolon makes color 0 the automatic color, so REGIONS[0] becomes the
            // \highlight1 target background, REGIONS[1] and REGIONS[2] the forward and reverse
            // primer colors, and REGIONS[3] color 4.
            COLORTABLE = "{\\colortbl ;" + ba.ToString() + "}";

            // Bold regions are also drawn at 90% of the normal size, and the closing tag restores
            // both weight and size.
            rtfBoldTag = String.Format("\\b\\fs{0} ", (int)(fontsize * 0.9));
            rtfNormalTag = String.Format("\\b0\\fs{0} ", fontsize);
        }

        /// <summary>
        /// After attaching, the box's Paint event, this control's Resize event and each TextUpdated
        /// redraw the annotations. Each call adds these handlers again.
        /// </summary>
        public void SetLinePictureBox(PictureBox lines)
        {
            tbLines = lines;
            tbLines.Paint += new PaintEventHandler(tbLines_Paint);
            this.Resize += new EventHandler(DrawLineNumberEventHandler);
            this.TextUpdated += new EventHandler(DrawLineNumberEventHandler);
        }
        #region Public Methods
        /// <summary>
        /// Assigning through the Template property recomputes firstPolyIdx before the
        /// representation is loaded. The Text setter then trims the representation, stores it as
        /// the original, clears the edits and refreshes the display. With a null template the
        /// displayed text is left as it was.
        /// </summary>
        public void SetSequence(Template t)
        {
            Template = t;
            isModified = false;
            if (t is Template)
                Text = template.Representation;
        }
        #endregion
        #region KeyControl
        /// <summary>
        /// Returning true marks a key as consumed, so the base RichTextBox never edits its own text
        /// for these keys. Each editing branch clears errorRegion so the error highlight disappears
        /// on the next refresh. A branch that throws returns false, which leaves the key
        /// unconsumed.
        /// </summary>
        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            // Do not process any command input if the txtEditor is disabled.
            if (!Enabled) 
                return true;

            FeedBackEventArgs evtArgs;
            if (keyData == (Keys.Control | Keys.V) || keyData ==
                (Keys.Shift | Keys.Insert))
            {
                try
                {
                    errorRegion = null;
                    Paste();
                    return true;
                }
                catch
                {
                    return false;
                }
            }
            else if (keyData == (Keys.Control | Keys.C))                   
            {
                try
                {
                    Copy();
                    return true;
                }
                catch
                {
                    return false;
                }
            }
            else if(keyData == (Keys.Control | Keys.Z))
            {
                try
                {
                    errorRegion = null;
                    Revert();
                    return true;
                }
                catch
                {
                    return false;
                }
            }
            else if(keyData == (Keys.Control | Keys.X))
            {
                try
                {
                    errorRegion = null;
                    Cut();
                    return true;
                }
                catch
                {
                    return false;
                }
            }
            else if(keyData == (Keys.Control | Keys.A))
            {
                try 
                {
                    SelectAll();
                    return true;
                }
                catch
                {
                    return false;
                }
            }
            else if (keyData == (Keys.Return | Keys.Control) ||
                keyData == (Keys.Return | Keys.Shift)||
                keyData == (Keys.Return | Keys.Control | Keys.Shift))
            {
                // inhibits the behaviour of shift+return and ctrl+return
                return true;
            }
            else if(keyData == Keys.Return)
            { 
                try
                {
                    errorRegion = null;
                    evtArgs = new FeedBackEventArgs();
                    if(ReturnPressed != null)
                    {
                        ReturnPressed(this, evtArgs);
                        if(evtArgs.Handled)
                            return true;                        
                    }
                    return true;
                }
                catch
                {
                    return false;
                }
            }
            else if(keyData == Keys.Delete)
            {
                try
                {
                    errorRegion = null;
                    if(SelectionLength > 0)
                    {
                        evtArgs = new FeedBackEventArgs();
                        if(TextChanging != null)
                        {
                            TextChanging(this, evtArgs);
                            if(evtArgs.Handled)
                                return true;
                        }
                        // The third argument is the displayed end of the selection;
                        // SetMarkerRemove walks back from it through the old layout to place the
                        // caret.
                        RemoveText(SelectionStart, SelectionLength,
                            base.SelectionStart + base.SelectedText.Length);                        
                        if(TextUpdated != null)
                            TextUpdated(this, EventArgs.Empty);
                    }
                    else if(SelectionStart < buffer.Length)
                    {
                        evtArgs = new FeedBackEventArgs();
                        if(TextChanging != null)
                        {
                            TextChanging(this, evtArgs);
                            if(evtArgs.Handled)
                                return true;
                        }
                        // The character after the caret ends one displayed position later; when
                        // that character is a layout space or line break, SetMarkerRemove's walk
                        // back absorbs the difference.
                        RemoveText(SelectionStart, 1, 
                            base.SelectionStart + 1);
                        if(TextUpdated != null)
                            TextUpdated(this, EventArgs.Empty);
                    }
                    return true;
                }
                catch
                {
                    return false;
                }
            }
            else if(keyData == Keys.Back)
            {
                try
                {
                    errorRegion = null;
                    if(SelectionLength > 0)
                    {
                        FeedBackEventArgs bkArgs = new FeedBackEventArgs();
                        if(TextChanging != null)
                        {
                            TextChanging(this, bkArgs);
                            if(bkArgs.Handled)
                                return true;
                        }
                        RemoveText(SelectionStart, SelectionLength, 
                            base.SelectionStart + base.SelectedText.Length);
                        
                        if(TextUpdated != null)
                            TextUpdated(this, EventArgs.Empty);
                    }
                    else if(SelectionStart > 0)
                    {
                            
                        FeedBackEventArgs bkArgs = new FeedBackEventArgs();
                        if(TextChanging != null)
                        {
                            TextChanging(this, bkArgs);
                            if(bkArgs.Handled)
                                return true;
                        }
                        // The displayed caret itself is the end of the removed character, so the
                        // walk back starts there.
                        RemoveText(SelectionStart-1, 1, 
                            base.SelectionStart);
                        
                        if(TextUpdated != null)
                            TextUpdated(this, EventArgs.Empty);
                    }
                    return true;
                }
                catch
                {
                    return false;
                }
            }
            else if(keyData == Keys.Space)
            {
                return true;
            }
            else if(keyData == (Keys.Home|Keys.Shift) ||
                keyData == (Keys.End|Keys.Shift)||
                keyData == (Keys.Left|Keys.Shift)||
                keyData == (Keys.Right|Keys.Shift)||
                keyData == (Keys.Up|Keys.Shift)||
                keyData == (Keys.Down|Keys.Shift) || 
                keyData == (Keys.PageUp|Keys.Shift)||
                keyData == (Keys.PageDown|Keys.Shift))
            {
                selectionInProgress = true;
            }

            return base.ProcessCmdKey(ref msg, keyData);
        }        
        /// <summary>
        /// Checks that the input character is valid before inserting. Any invalid input is
        /// not inserted, including tab, carriage return, new lines, spaces and backslashes.
        /// </summary>
        private bool ProcessInput(char input)
        {           
            bool handled = false;
            try 
            {
                // Control characters, space and backslash are refused. Braces are escaped when the
                // RTF is built but backslashes are not, so a backslash would start an RTF control
                // word inside the sequence.
                if(input > ' ' && input != '\\')
                {
                    errorRegion = null;
                    FeedBackEventArgs evtArgs = new FeedBackEventArgs();
                    if(TextChanging != null)
                    {
                        TextChanging(this, evtArgs);
                        if(evtArgs.Handled)
                            return true;
                    }
                    // Typing over a selection first removes it, then inserts the upper-case
                    // character at the same buffer position. Because the inserted string is never
                    // empty, InsertText returns true, so any accepted character is reported as
                    // handled.
                    handled = RemoveText(SelectionStart, SelectionLength, base.SelectionStart + base.SelectedText.Length);
                    handled =  InsertText(SelectionStart, (input.ToString().ToUpper())) ? true : handled;
                        
                    if(TextUpdated != null)
                        TextUpdated(this, EventArgs.Empty);
                }
                else
                    return true;
            }
            catch 
            {
                // On an exception the key press is left unhandled.
                return false;
            }
            return handled;
        }

        #endregion
        #region Public Methods

        /// <summary>
        /// Computes the position of the underlying sequence that 'pos'
        /// corresponds to. Return -1 if position is not within a subsequence.
        /// </summary>
        /// <param name="pos">The position of the current referenced in the formatted
        /// sequence.</param>
        /// <param name="notation">Wether the position is SequenceOutputNotation.PreferredAllele or
        /// SequenceOutputNotation.AsTyped</param>
        public int MapPosition(int pos, SequenceOutputNotation notation)
        {
            int res = 0;
            // A negative offset from the edit collection marks a position that has no counterpart
            // in the sequence, and yields -1.
            int offSet = editedRegions.GetOffSetAtPosition(pos);
            if (offSet < 0)
                return -1;

            switch (notation)
            {
                case SequenceOutputNotation.AsTyped:
                    // Positions before the first polymorphism are returned as given, with no edit
                    // offset applied. Later positions have the edit offset removed and are then
                    // mapped from typed to preferred-allele coordinates by the template; with no
                    // template the result stays 0.
                    if (pos < firstPolyIdx)
                        return pos;
                    else if (template != null)
                        res = template.PositionMapper(pos - offSet,
                            SequenceOutputNotation.AsTyped, SequenceOutputNotation.PreferredAllele);
                    break;
                default:
                    // For other notations only the edit offset is removed; for example position 40
                    // with an offset of 3 gives 37.
                    res = pos - offSet;
                    break;
            }
            return res;
        }

        /// <summary>
        /// Carries polymorphism names and selected alleles from the current template to
        /// newTemplate, then installs newTemplate. Edits split both sequences into unedited
        /// stretches; for each edit the subsequence indices around it are found in both templates,
        /// and the stretch between it and the previous edit is matched by SearchAndReplaceInfo.
        /// Subsequence indices are 1-based here, as SearchAndReplaceInfo reads Subsequences[i - 1].
        /// </summary>
        public void TransferPolymorphismInfo(Template newTemplate)
        {
            int seqPos, subseqIdx;
            int prevSeqPos = 0;

            int currentSubseqIdxOld = 0;
            if (template != null)
            {                                
                foreach (TextEdit te in editedRegions)
                {
                    // seqPos is the index in the new template where the edit starts, looking
                    // right; subseqIdx is the index where it ends, looking left, and becomes the
                    // lower bound of the next stretch.
                    newTemplate.SubsequenceAtPosition(te.EditStart, SequenceOutputNotation.AsTyped,
                        IncludeAdjacent.Right, out seqPos);
                    newTemplate.SubsequenceAtPosition(te.EditEnd, SequenceOutputNotation.AsTyped,
                        IncludeAdjacent.Left, out subseqIdx);

                    int startPos;
                    int endPos;
                    bool startBetweenBlocks;
                    SubsequencesAtPosition(template, te.Representation, te.Start, te.End,
                        out startPos, out endPos, out startBetweenBlocks);
                    // When the edit began between two blocks, the first old block after it is one
                    // index further on.
                    if (startBetweenBlocks)
                        startPos += 1;
                    SearchAndReplaceInfo(newTemplate, seqPos, prevSeqPos, startPos, currentSubseqIdxOld);
                    prevSeqPos = subseqIdx;
                    currentSubseqIdxOld = endPos;
                }
                // Count + 1 on each side is a bound past the last subsequence, so the stretch
                // after the last edit runs to the end of both templates.
                seqPos = newTemplate.Subsequences.Count + 1;
                subseqIdx = template.Subsequences.Count + 1;
                SearchAndReplaceInfo(newTemplate, seqPos, prevSeqPos, subseqIdx, currentSubseqIdxOld);
            }
            // Without a current template nothing is transferred and newTemplate is simply
            // installed.
            this.Template = newTemplate;
        }
        /// <summary>
        /// Walks the new subsequences after currentSubseqIdxNew up to startIdxNew, and the old ones
        /// after currentSubseqIdxOld up to startIdxOld. A match on representation advances both
        /// sides; a mismatch advances only the new side. For example new [A, B, X, C] against old
        /// [A, B, C] pairs A with A and B with B, skips X, then pairs C with C. A matched pair that
        /// is a polymorphism on both sides receives the old Name and SelectedAllele.
        /// </summary>
        private void SearchAndReplaceInfo(Template newTemplate, int startIdxNew, 
            int currentSubseqIdxNew, int startIdxOld, int currentSubseqIdxOld)
        {
            // Let's look for polymorphisms between these two edit points.
            if (startIdxNew > currentSubseqIdxNew + 1)
            {
                int i = currentSubseqIdxNew + 1;
                int j = currentSubseqIdxOld + 1;
                while (j < startIdxOld && i < startIdxNew)
                {
                    Subsequence newSubseq = newTemplate.Subsequences[i - 1];
                    Subsequence old = template.Subsequences[j - 1];
                    if (newSubseq.Representation == old.Representation)
                    {
                        if (newSubseq is Polymorphism && old is Polymorphism)
                        {
                            ((Polymorphism)newSubseq).Name = ((Polymorphism)template.Subsequences[j - 1]).Name;
                            ((Polymorphism)newSubseq).SelectedAllele = ((Polymorphism)old).SelectedAllele;
                        }
                        j++;
                    }
                    i++;
                }
            }
        }
        /// <summary>
        /// Finds the subsequence indices at the start and end of an edit's original range in seq.
        /// The first character of the replaced text picks whether the start looks left: any of ) ,
        /// / ] or a digit does. The last character picks whether the end looks right: any of ) , /
        /// or [ does. For a pure insertion, with no replaced text, a '/' right after the insertion
        /// point makes the start look left, and otherwise a '/' right before it makes the end look
        /// right.
        /// </summary>
        private void SubsequencesAtPosition(Sequence seq, string bases, int startInRepr, 
            int endInRepr, out int startPos, out int endPos,
            out bool startBetweenBlocks)
        {
            IncludeAdjacent includePolymorphismFlag;
            IncludeAdjacent includeNormalFlag;
            if (bases.Length > 0)
            {
                switch (bases[0])
                {
                    case ')':
                    case ',':
                    case '/':
                    case ']':
                    case '0':
                    case '1':
                    case '2':
                    case '3':
                    case '4':
                    case '5':
                    case '6':
                    case '7':
                    case '8':
                    case '9':
                        includePolymorphismFlag = IncludeAdjacent.Left;
                        break;
                    default:
                        includePolymorphismFlag = IncludeAdjacent.No;
                        break;
                }
                switch (bases[bases.Length - 1])
                {
                    case ')':
                    case ',':
                    case '/':
                    case '[':
                        includeNormalFlag = IncludeAdjacent.Right;
                        break;
                    default:
                        includeNormalFlag = IncludeAdjacent.No;
                        break;
                }
            }
            else
            {
                includePolymorphismFlag = IncludeAdjacent.No;
                includeNormalFlag = IncludeAdjacent.No;

                if (endInRepr < seq.Representation.Length &&
                    seq.Representation[endInRepr] == '/')
                {
                    includePolymorphismFlag = IncludeAdjacent.Left;
                }
                else if (startInRepr > 0 &&
                    seq.Representation[startInRepr - 1] == '/')
                {
                    includeNormalFlag = IncludeAdjacent.Right;
                }
            }

            // A null subsequence at the start means the edit began between blocks; the caller then
            // moves startPos on by one.
            startBetweenBlocks = (seq.SubsequenceAtPosition(startInRepr, SequenceOutputNotation.AsTyped,
                includePolymorphismFlag, out startPos) == null);
            seq.SubsequenceAtPosition(endInRepr, SequenceOutputNotation.AsTyped,
                includeNormalFlag, out endPos);
        }

        /// <summary>
        /// Takes a buffer start and length and selects the matching displayed range. In AsTyped
        /// with 50 characters per line, start 48 and length 5 map to displayed 48 and 55 (buffer 53
        /// plus one line break), so 7 displayed characters are selected. A negative start or length
        /// is ignored.
        /// </summary>
        public void Select(int start, int length)
        {
            if (start >= 0 && length >= 0)
            {
                int pos = BufferPosToDisplayedPos(start);
                int len = BufferPosToDisplayedPos(start + length) - pos;
                base.Select(pos, len);
            }
        }

        /// <summary>
        /// Used only by RefreshText to send the redraw and event-mask messages.
        /// </summary>
        [DllImport("user32", CharSet = CharSet.Auto)]
        private static extern IntPtr SendMessage(IntPtr hWnd, int msg, int wParam, IntPtr lParam);

        /// <summary>
        /// Cut the selection to the clipboard.
        /// </summary>
        public void Cut()
        {
            // The clipboard receives this control's SelectedText, which has the layout spaces and
            // line breaks stripped and is in upper case; the same buffer range is then removed.
            // Exceptions are swallowed, so a failed cut changes nothing that has not already
            // happened.
            try
            {
                if(TextChanging != null)
                {
                    FeedBackEventArgs evtArgs = new FeedBackEventArgs();
                    TextChanging(this, evtArgs);
                    if(evtArgs.Handled)
                        return;
                }
                Clipboard.SetDataObject(SelectedText, true);
                RemoveText(SelectionStart, SelectionLength, base.SelectionStart + base.SelectedText.Length);
		    
                if(TextUpdated != null)
                    TextUpdated(this, EventArgs.Empty);
            }
            catch
            {
            }
        }
        /// <summary>
        /// Copy the selection to the clipboard.
        /// </summary>
        public void Copy()
        {
            try
            {
                // The copied text carries no layout characters, so it can be pasted back as a
                // plain sequence.
                Clipboard.SetDataObject(Trim(SelectedText), true);
            }
            catch
            {
            }
        }
        /// <summary>
        /// Reset the line of text back to its original value.
        /// </summary>
        public void Revert()
        {
            // Restores the text last assigned through Text and drops every recorded edit. The
            // template is left unchanged.
            try
            {	
                buffer = original;
                editedRegions.Clear();
                RefreshText();
                isModified = false;
                if(RevertPressed != null)
                    RevertPressed(this, EventArgs.Empty);	 
            }		
            catch
            {				
            }
        }
        /// <summary>
        /// Paste the contents of the clipboard into this window.
        /// </summary>
        public void Paste()
        {
            try
            {                
                if(TextChanging != null)
                {
                    FeedBackEventArgs evtArgs = new FeedBackEventArgs();
                    TextChanging(this, evtArgs);
                    if(evtArgs.Handled)
                        return;
                }
		  
                // The selection is captured before any edit, because RemoveText refreshes the
                // display and moves the caret.
                int oldSelStart = SelectionStart;
                int oldSelLen = SelectionLength;
                int oldDispSelStart = base.SelectionStart;
                int oldDispSelLen = base.SelectedText.Length;

                DataFormats.Format unicodeFormat = DataFormats.GetFormat(DataFormats.UnicodeText);
                if (CanPaste(unicodeFormat))
                {
                    IDataObject iData = Clipboard.GetDataObject();
                    if( iData.GetDataPresent( DataFormats.UnicodeText ) )
                    {
                        // The clipboard text goes through Sequence.PreParseInput before insertion.
                        String pasteBuffer = Sequence.PreParseInput((string)iData.GetData( DataFormats.UnicodeText ));
                        // Text here is the buffer. Into an empty buffer the paste goes through
                        // SetInitialText, which clears the template sequence and raises
                        // InitialTextSet; otherwise it replaces the selection at the saved buffer
                        // position.
                        if(Text != String.Empty)
                        {
                            RemoveText(oldSelStart, oldSelLen, oldDispSelStart + oldDispSelLen); 
                            InsertText(oldSelStart, pasteBuffer);
                        }
                        else                        
                            SetInitialText(pasteBuffer);                        
                        
                        if(TextUpdated != null)
                            TextUpdated(this, EventArgs.Empty);
                    }
                }
                else
                    MessageBox.Show("The data format that you attempted to paste is not supported by this control.");			
                    

            }
            catch
            {
            }
        }       
        /// <summary>
        /// Set the initial text of this line.
        /// </summary>
        public void SetInitialText(String txt)
        {		
            // Only allowed in AsTyped notation; in any other notation it throws. Exceptions raised
            // inside the try block are swallowed, which covers the NullReferenceException that
            // Reset raises when no template is set, and then no text is inserted.
            if(notation == SequenceOutputNotation.AsTyped)
            {
                try 
                {		
                    Reset();
                    InsertText(0, txt);
                    if(InitialTextSet != null)
                        InitialTextSet(this, EventArgs.Empty);
                }
                catch
                {

                }   
            }
            else
            {
                throw new PyroException("Notation must be AsTyped");
            }
        }
        public void Reset()
        {
            // Requires a template. Setting Text to empty also clears the original, the edits and
            // isModified, and refreshes the display.
            template.SetSequence(""); 
            Text = String.Empty;
            editedRegions.Clear();
        }

        /// <summary>
        /// Computes how many characters fit on one displayed line. Each character is taken as two
        /// thirds of the measured width of "X", and 15 pixels are held back. Then one character per
        /// ten is set aside for block spaces and the result is rounded down to a multiple of
        /// SPACING. Example: width 615 and an "X" 15 px wide give charWidth 10 and maxLen 60, then
        /// floor((60 - 6 + 1) / 10) * 10 = 50. A result of zero or less becomes 1.
        /// </summary>
        private int GetMaxLength()
        {
            double charWidth = 2.0 / 3 * CreateGraphics().MeasureString("X", Font).Width;
            int maxLen = (int)System.Math.Floor((Size.Width - 15) / charWidth);
            int maxPreferredLength = (int)System.Math.Floor((maxLen -
                System.Math.Floor((decimal)maxLen / 10) + 1) / 10) * SPACING;
            if (maxPreferredLength <= 0)
                return 1;

            return maxPreferredLength;
        }
        /// <summary>
        /// Counts how many times token appears in text; an empty string gives 0.
        /// </summary>
        protected int Occurrences(string text, char token)
        {
            int occ = 0;
            foreach (char c in text)
            {
                occ = (c == token) ? occ + 1 : occ;
            }
            return occ;
        }

        #region Text insert/delete handling
        /// <summary>
        /// Place the caret at the proper location after a text insertion operation.
        /// </summary>
        private void SetMarkerInsert(int oldStart, int insertion_length, string displayed_text)
        {
            string str = displayed_text.Substring(oldStart);
            int endpos = 0;
            int adv = 0;
            if (str.Length >= insertion_length) //This is in case of tabs, line feed, or any other char > 32
            {
                while (adv < insertion_length)
                {
                    if (!Char.IsWhiteSpace(str[endpos]))
                    {
                        adv++;
                    }
                    endpos++;
                }
            }
            base.Select((oldStart + endpos), 0);
        }
        /// <summary>
        /// Place the caret at the proper location after a text deletion operation.
        /// </summary>
        private void SetMarkerRemove(int oldEnd, int length, String txt)
        {
            if (oldEnd > 0)
            {
                int curPos = oldEnd - 1;
                int retreat = 0;
                int back = 0;
                while (retreat < length)
                {
                    if (!Char.IsWhiteSpace(txt[curPos]))
                    {
                        retreat++;
                    }
                    back++;
                    curPos--;
                }
                if (curPos > 0)
                {
                    while (Char.IsWhiteSpace(txt[curPos]))
                    {
                        curPos--;
                        back++;
                    }
                }
                base.Select((oldEnd - back), 0);
            }
        }

        /// <summary>
        /// Insert text into the buffer at the start located in buffer space.
        /// </summary>
        /// <param name="start">Start location to insert this text.</param>
        /// <param name="text">String to insert into this text box.</param>
        private bool InsertText(int start, string text)
        {
            if (text.Length > 0)
            {
                editedRegions.Insert(start, text);
                buffer = buffer.Insert(start, text);
                RefreshText();
                SetMarkerInsert(BufferPosToDisplayedPos(start), text.Length, base.Text);
                isModified = true;
                return true;
            }
            else
                return false;
        }
        /// <summary>
        /// Remove "length" characters starting at position "start" from the buffer
        /// and refresh the displayed text.
        /// </summary>
        /// <param name="start">This is the character index from the start of the text.</param>
        /// <returns>True if any text was removed</returns>
        private bool RemoveText(int start, int length, int oldEnd)
        {
            if (length > 0)
            {
                editedRegions.Delete(start, length);
                String pre_Text = base.Text;
                buffer = buffer.Remove(start, length);
                RefreshText();
                SetMarkerRemove(oldEnd, length, pre_Text);
                isModified = true;
                return true;
            }
            else
                return false;
        }
        /// <summary>
        /// Update the Rich Text Buffer.
        /// </summary>
        public void RefreshText()
        {
            int selStart = SelectionStart;
            int selLen = SelectionLength;

            SelectionBullet = false;
            IntPtr ptrSave = (IntPtr)0;

            try
            {
                // Stop redrawing:
                SendMessage(Handle, WM_SETREDRAW, 0, (IntPtr)0);
                // Save the event mask:
                ptrSave = SendMessage(Handle, EM_GETEVENTMASK, 0, (IntPtr)0);
                // Stops line-number drawing, for example from scrolling, while the text is half
                // rebuilt; the finally block lifts it again.
                inhibitLineAnnotationRepaint = true;

                string paintSeq;
                switch (this.notation)
                {
                    case SequenceOutputNotation.PreferredAllele:
                        // In PreferredAllele notation the template's string is shown whenever the
                        // template has content, and the buffer only otherwise.
                        paintSeq = buffer;
                        if (template != null)
                            if (template.Length > 0)
                                paintSeq = template.ToString();
                        // Selection events caused by replacing the RTF are suppressed so listeners
                        // only see the restored selection.
                        ignoreSelection = true;
                        Rtf = SetAsPreferred(paintSeq, SPACING, GetMaxLength());
                        ignoreSelection = false;
                        Select(selStart, selLen);
                        if (DisplayedTextChanged != null)
                            DisplayedTextChanged(this, EventArgs.Empty);
                        break;
                    default:
                        ignoreSelection = true;
                        Rtf = SetAsTyped(buffer, GetMaxLength());
                        ignoreSelection = false;
                        Select(selStart, (selLen));
                        break;
                }
            }
            finally
            {
                // Restore state:
                SendMessage(Handle, EM_SETEVENTMASK, 0, ptrSave);
                // Redrawing is restored even when formatting throws. Because painting was off
                // while the RTF changed, the explicit Refresh is needed to show the result.
                SendMessage(Handle, WM_SETREDRAW, 1, (IntPtr)0);
                inhibitLineAnnotationRepaint = false;
            }
            Refresh();
            DrawLineNumbers();
        }

        #endregion



        #region Position mapping functions
        /// <summary>
        /// All methods in prgogram work on buffer position. This function
        /// sets the position on the UI taking into account white spaces.
        /// </summary>
        public int BufferPosToDisplayedPos(int pos)
        {
            // The characters per line are read again on each call, so positions follow the current
            // control width and font.
            int posToSet, numOfSpaces;
            int RETURNINTERVAL = GetMaxLength();
            switch (this.notation)
            {
                case SequenceOutputNotation.PreferredAllele:
                    // In PreferredAllele notation each display line holds RETURNINTERVAL bases in blocks of
                    // SPACING, so every completed line adds RETURNINTERVAL / SPACING separator
                    // characters (the block spaces plus the line break), and within the current
                    // line one space follows each completed block. Example with RETURNINTERVAL 60:
                    // pos 25 gives 25 + 0 + floor(24 / 10) = 27, and pos 65 gives 65 + 1 * 6 +
                    // floor(4 / 10) = 71.
                    posToSet =
                        pos + (int)(Math.Floor((double)(pos / RETURNINTERVAL)
                        ) * Math.Floor((double)(RETURNINTERVAL / SPACING)));
                    numOfSpaces = (int)Math.Floor((decimal)((pos % RETURNINTERVAL) - 1) / SPACING);
                    if (numOfSpaces < 0)
                        numOfSpaces = 0;
                    break;
                default:
                    // AsTyped adds one line break per completed line: with 50 characters per line,
                    // buffer position 120 maps to 120 + 2 = 122.
                    posToSet = pos + pos / RETURNINTERVAL;
                    numOfSpaces = 0;
                    break;
            }
            return posToSet + numOfSpaces;
        }

        /// <summary>
        /// All methods in program work on buffer position. This method finds the
        /// corresponding position in buffer. Use this to set the caret
        /// in ExtentedRichTextBox.
        /// </summary>
        public int DisplayedPosToBufferPos(int pos)
        {
            int bufferPos;
            int RETURNINTERVAL = GetMaxLength();
            switch (this.notation)
            {
                case SequenceOutputNotation.PreferredAllele:
                    bufferPos = pos - pos / (WM_SETREDRAW);
                    break;
                default:
                    // Each displayed AsTyped line takes the line width plus one line break, so
                    // with 50 characters per line displayed 122 maps back to 122 - 122 / 51 = 120.
                    bufferPos = pos - pos / (RETURNINTERVAL + 1);
                    break;
            }

            return bufferPos;
        }
        #endregion

        #region Buffer formatting
        /// <summary>
        /// Format the position displayed so that it is easy to add in 'Preferred' mode
        /// or to correct simple typos in 'AsTyped' mode.
        /// </summary>
        /// <param name="buf">The buffer to format</param>
        /// <param name="interval">The number of characters per line</param>
        private string SetAsTyped(string buf, int interval)
        {
            
            string strDisplayed = "";
            int numLines = 0;
            int rtfStartIdx = 0;
            lineAnnotations.Clear();

            if (buf != null)
            {
                string retDisplay = "";
                int i = 0;
                numLines++;

                int pos = buf.Length;                
                // Tagging stops at the first edit, so polymorphisms that end beyond it are not
                // bolded.
                if (this.editedRegions.Count > 0)
                    pos = this.editedRegions[0].EditStart;
                FindRegions(pos, SequenceOutputNotation.AsTyped);
                
                
                // The strict comparison leaves the last line, even a full one, for the code below,
                // so no trailing \par is written: a 100-character buffer gives exactly two lines
                // and two annotations.
                while (i + interval < buf.Length)
                {
                    string curr = buf.Substring(i, interval);
                    SetRtfTags(ref curr, ref rtfStartIdx, i);
                    int lineAnnt = this.MapPosition(i, SequenceOutputNotation.AsTyped) + 
                         sequenceOffset + 1;
                    string strLineAnnt = (i+1 < pos ? lineAnnt.ToString() : "-");
                    lineAnnotations.Add(strLineAnnt);
                    retDisplay = retDisplay + curr + "\\par ";
                    i += interval;
                    numLines++;
                }
                // An empty buffer gets no annotation, so no number is drawn.
                if (buf != "")
                {
                    int lineAnnt = this.MapPosition(i, SequenceOutputNotation.AsTyped) + sequenceOffset + 1;
                    string strLineAnnt = (i + 1 < pos) ? lineAnnt.ToString() : "-";
                    lineAnnotations.Add(strLineAnnt);
                }
                string str = buf.Substring(i, (buf.Length - i));
                SetRtfTags(ref str, ref rtfStartIdx, i);
                retDisplay += str;                
                // Braces are escaped after tag insertion; the tags contain none, so only sequence
                // characters are affected.
                retDisplay = retDisplay.Replace("{", "\\{");
                retDisplay = retDisplay.Replace("}", "\\}");
                strDisplayed = "{" + HEADER + FONTTABLE + COLORTABLE + INITIALPROPERTIES + retDisplay + "}";
            }
            return strDisplayed;
        }

        /// <summary>
        /// Format the position displayed so that it is easy to add in 'Preferred' mode
        /// or to correct simple typos in 'AsTyped' mode.
        /// </summary>
        /// <param name="buf">The buffer to format</param>
        private string SetAsPreferred(string buf, int spaceInterval, int returnInterval)
        {
            // Rounds the line width down to whole blocks; stop then advances by returnInterval at
            // each line break.
            int stop = (returnInterval - (returnInterval % spaceInterval));
            int numLines = 0;
            int rtfStartIdx = 0;
            int lineAnnt;
            string str;
            string strDisplayed = "";
            lineAnnotations.Clear();

            if (buf != null)
            {                
                string retDisplay = "";
                FindRegions(buf.Length, SequenceOutputNotation.PreferredAllele);
                int i = 0;
                if (buf != "")
                {
                    lineAnnt = 1 + sequenceOffset;
                    lineAnnotations.Add(lineAnnt.ToString());
                }
                while (i + spaceInterval < buf.Length)
                {
                    if ((i + (spaceInterval * 2)) > stop)
                    {
                        str = buf.Substring(i, spaceInterval);
                        SetRtfTags(ref str, ref rtfStartIdx, i);
                        retDisplay = retDisplay + str + "\\par ";
                        i = i + spaceInterval;
                        lineAnnt = i + sequenceOffset + 1;
                        lineAnnotations.Add(lineAnnt.ToString());
                        numLines++;
                        stop = stop + returnInterval;
                    }
                    else
                    {
                        str = buf.Substring(i, spaceInterval);
                        SetRtfTags(ref str, ref rtfStartIdx, i);
                        retDisplay = retDisplay + str + " ";
                        i = i + spaceInterval;
                    }
                }
                // The last block, full or partial, is appended without a separator.
                str = buf.Substring(i, (buf.Length - i));
                SetRtfTags(ref str, ref rtfStartIdx, i);
                retDisplay = retDisplay + str;

                retDisplay = retDisplay.Replace("{", "\\{");
                retDisplay = retDisplay.Replace("}", "\\}");
                strDisplayed = "{" + HEADER + FONTTABLE + COLORTABLE + INITIALPROPERTIES + retDisplay + "}";
            }
            return strDisplayed;
        }
        // insert formatting codes into the buffer, oldest codes first
        private void SetRtfTags(ref string buf, ref int rtfStartIdx, int startIdx)
        {
            int endIdx = startIdx + buf.Length;
            int strPosIdx = 0;    //holds pos in string buffer
            int consumedTagCount = 0;   //local copy of global rtfStartIdx
            for (int i = rtfStartIdx; i < RTFTags.Count; i++)
            {
                RTFTag r = (RTFTag)RTFTags[i];
                //if tag is within the current selection range, insert into our rtf string
                if (r.Position <= endIdx)
                {
                    // A tag at exactly endIdx lands at the very end of the chunk, before the \par
                    // or space the caller appends.
                    buf = buf.Insert(r.Position - startIdx + strPosIdx, r.Tag);
                    strPosIdx = strPosIdx + r.Tag.Length;
                    consumedTagCount++;
                }
            }
            rtfStartIdx = rtfStartIdx + consumedTagCount;
        }

        /// <summary>
        /// Bold tags also shrink the text to 90% of its size, and the closing tag restores it.
        /// </summary>
        private void AddBoldTags(int start, int end)
        {
            RTFTags.Add(new RTFTag(start, rtfBoldTag, RTFTag.TagType.Start));
            RTFTags.Add(new RTFTag(end, rtfNormalTag, RTFTag.TagType.End));
        }
        // create a sorted list of rtf tags to insert at given positions 
        /// <param name="stopPos">Position at which to stop processing</param>
        /// <param name="notation">Type of notation to use</param>
        private void FindRegions(int stopPos, SequenceOutputNotation notation)
        {
            if (template == null)
                return;

            List<Subsequence> subsequences = template.Subsequences;
            RTFTags.Clear();
            // handle polymorphisms
            foreach (Subsequence curr in subsequences)
            {
                if (curr is Polymorphism)
                {
                    switch (notation)
                    {
                        case SequenceOutputNotation.PreferredAllele:
                            // PreferredAllele notation uses positions in the full sequence, while other
                            // notations use positions in the typed representation. A polymorphism
                            // gets bold tags only if it ends at or before stopPos and is not
                            // empty.
                            if ((curr.Position + curr.ToString().Length <= stopPos) && curr.ToString().Length > 0)
                            {
                                AddBoldTags(curr.Position, curr.Position + curr.ToString().Length);
                            }
                            break;
                        default:
                            // Typed notation uses representation positions, so stopPos here is the
                            // start of the first edit, passed in by SetAsTyped.
                            if ((curr.PosInRepresentation + curr.Representation.Length <= stopPos) && curr.Representation.Length > 0)
                            {
                                AddBoldTags(curr.PosInRepresentation, curr.PosInRepresentation + curr.Representation.Length);
                            }
                            break;
                    }
                }
            }

            // CpG points are colored in both notations, but only outside the primer, target and
            // error regions, so those regions' formatting takes precedence for the character.
            if (cpgControlPoints != null)
            {
                foreach (int point in cpgControlPoints)
                {
                    if (!isInRegion(point, forwardPCRPrimerRegion) &&
                        !isInRegion(point, reversePCRPrimerRegion) &&
                        !isInRegion(point, targetRegion) && !isInRegion(point, errorRegion))
                    {
                        RTFTags.Add(new RTFTag(point, "\\cf" + PYROORANGECOLORIDX + " ", RTFTag.TagType.Start));
                        RTFTags.Add(new RTFTag(point + 1, "\\cf0 ", RTFTag.TagType.End));
                    }
                }
            }

            // Primer and target regions are only tagged in PreferredAllele notation; the target is
            // drawn as a background highlight from color 1, the primers as text colors.
            if (forwardPCRPrimerRegion != null && forwardPCRPrimerRegion.Length > 0 &&
                this.notation == SequenceOutputNotation.PreferredAllele)
            {
                RTFTags.Add(new RTFTag(forwardPCRPrimerRegion.Start, "\\cf" + FWDCOLORIDX + " ", RTFTag.TagType.Start));
                RTFTags.Add(new RTFTag(forwardPCRPrimerRegion.End, "\\cf0 ", RTFTag.TagType.End));
            }

            if (targetRegion != null && targetRegion.Length > 0 && this.notation == SequenceOutputNotation.PreferredAllele)
            {
                RTFTags.Add(new RTFTag(targetRegion.Start, "\\highlight" + TARGETCOLORIDX + " ", RTFTag.TagType.Start));
                RTFTags.Add(new RTFTag(targetRegion.End, "\\highlight0 ", RTFTag.TagType.End));
            }
            if (reversePCRPrimerRegion != null && reversePCRPrimerRegion.Length > 0 &&
                this.notation == SequenceOutputNotation.PreferredAllele)
            {
                RTFTags.Add(new RTFTag(reversePCRPrimerRegion.Start, "\\cf" + REVCOLORIDX + " ", RTFTag.TagType.Start));
                RTFTags.Add(new RTFTag(reversePCRPrimerRegion.End, "\\cf0 ", RTFTag.TagType.End));
            }
            // The error region is only highlighted in AsTyped notation.
            if (errorRegion != null && errorRegion.Length > 0 && this.notation == SequenceOutputNotation.AsTyped)
            {
                // The error region gets both bold and the color at index 4.
                AddBoldTags(errorRegion.Start, errorRegion.End);
                RTFTags.Add(new RTFTag(errorRegion.Start, "\\cf" + ERRORCOLORIDX + " ", RTFTag.TagType.Start));
                RTFTags.Add(new RTFTag(errorRegion.End, "\\cf0 ", RTFTag.TagType.End));
            }

            // sort the rtf tags
            RTFTags.Sort(new RTFTagComparer());
        }
        /// <summary>
        /// Half-open test: a region starting at 10 with end 15 contains 10 through 14. Null or
        /// empty regions contain nothing.
        /// </summary>
        private bool isInRegion(int pos, Region region)
        {
            if (region == null || region.IsEmpty)
                return false;

            return (region.Start <= pos && region.End > pos);
        }
        private void FindFirstPolymorphism()
        {
            if (template != null)
            {
                firstPolyIdx = this.template.Representation.Length;
                foreach (Subsequence curr in this.template.Subsequences)
                {
                    if (curr is Polymorphism)
                    {
                        firstPolyIdx = curr.PosInRepresentation;
                        break;
                    }
                }
            }
        }
        #endregion

        /// <summary>
        /// Removes tabs, line feeds, carriage returns and spaces, then upper-cases; other
        /// characters pass through unchanged.
        /// </summary>
        private string Trim(string str)
        {
            str = str.Replace("\t", "");
            str = str.Replace("\n", "");
            str = str.Replace("\r", "");
            str = str.Replace(" ", "");
            return str.ToUpper();
        }
        #endregion
        /// <summary>
        /// Only the setter is overridden; it rebuilds the RTF fragments so the next RefreshText
        /// uses the new font name and size.
        /// </summary>
        public override Font Font
        {
            set
            {
                base.Font = value;
                SetFontProperties();
            }
        }

        /// <summary>
        /// Each region setter redraws right away. Positions are in the same coordinates as the
        /// string being formatted.
        /// </summary>
        public Region ForwardPCRPrimerRegion
        {
            get
            {
                return forwardPCRPrimerRegion;
            }
            set
            {
                forwardPCRPrimerRegion = value;
                RefreshText();
            }
        }

        public Region ReversePCRPrimerRegion
        {
            get
            {
                return reversePCRPrimerRegion;
            }
            set
            {
                reversePCRPrimerRegion = value;
                RefreshText();
            }
        }
        public Region TargetRegion
        {
            get
            {
                return targetRegion;
            }
            set
            {
                targetRegion = value;
                RefreshText();
            }
        }
        public Region ErrorRegion
        {
            get
            {
                return errorRegion;
            }
            set
            {
                errorRegion = value;
                RefreshText();
            }
        }

        /// <summary>
        /// Hides the base property so that callers read and write buffer positions. Negative base
        /// values are returned as they are, and negative values are ignored on set.
        /// </summary>
        public new int SelectionStart
        {
            get
            {
                if (base.SelectionStart >= 0)
                    return DisplayedPosToBufferPos(base.SelectionStart);
                else
                    return base.SelectionStart;
            }
            set
            {
                if (value >= 0)
                    base.SelectionStart = BufferPosToDisplayedPos(value);
            }
        }
        public new int SelectionLength
        {
            get
            {
                // The displayed length is taken from the selected text: Mono's RichTextBox counts
                // each line break inside a selection twice in base.SelectionLength.
                if (base.SelectionLength >= 0)
                    return DisplayedPosToBufferPos(base.SelectionStart + base.SelectedText.Length) -
                        DisplayedPosToBufferPos(base.SelectionStart);
                else
                    return base.SelectionLength;
            }
            // The displayed length is computed from this.SelectionStart, so the start must already
            // be in place when the length is set.
            set
            {
                if (value >= 0)
                    base.SelectionLength = BufferPosToDisplayedPos(SelectionStart + value) -
                        BufferPosToDisplayedPos(SelectionStart);
            }
        }
        /// <summary>
        /// Reads return the buffer, not the displayed text with its layout spaces and line breaks.
        /// </summary>
        public new string Text
        {
            get
            {
                return buffer;
            }
            set
            {	
                buffer = Trim(value);
                original = buffer;
                // Edits are cleared before RefreshText.
                editedRegions.Clear();

                // SetAsTyped reads the first edit's start while building the annotations, so old
                // edits would otherwise affect the new numbering.
                RefreshText();

                isModified = false;
            }
        }
        /// <summary>
        /// Set by InsertText and RemoveText; cleared when Text is assigned, by SetSequence and by
        /// Revert.
        /// </summary>
        public bool IsModified
        {
            get
            {
                return isModified;
            }
        }
        public SequenceOutputNotation Notation
        {
            get
            {
                return notation;
            }
            set
            {
                if(notation != value)
                {                    
                    // The buffer selection is read while the old notation is still in effect,
                    // because the position conversion depends on the notation; it is reapplied in
                    // the new layout after the redraw.
                    int selStart = SelectionStart;
                    int selLen = SelectionLength;
                    notation = value;

                    RefreshText();
                    Select(selStart, selLen);    
                }
            }
        }

        /// <summary>
        /// Returns the live collection, not a copy.
        /// </summary>
        public TextEditCollection EditedRegions
        {
            get
            {
                return editedRegions;
            }
        }

        public Template Template
        {
            get
            {
                return template;
            }
            // Only firstPolyIdx is recomputed; the display is not refreshed until something else
            // calls RefreshText.
            set
            {
                template = value;
                FindFirstPolymorphism();
            }
        }

        public int SequenceOffset
        {
            get
            {
                return sequenceOffset;
            }
            set
            {
                sequenceOffset = value;
                RefreshText();
            }
        }
        #region LineNumbers
        /// <summary>
        /// Draws the annotations into a bitmap the size of the visible clip, then copies it to dest
        /// in one step. Each annotation i is placed at the screen position of the first character
        /// of displayed line i, shifted by the clip origin. A clip of zero width or height draws
        /// nothing. Needs tbLines to be set, for its background color.
        /// </summary>
        public void DrawLineNumbers(Graphics dest)
        {
            RectangleF rect = dest.VisibleClipBounds;
            if ((int)rect.Width == 0 || (int)rect.Height == 0)
                return;
            using (Bitmap b = new Bitmap((int)rect.Width, (int)rect.Height, dest))
            {
                using (Graphics graph = Graphics.FromImage(b))
                {
                    graph.Clear(tbLines.BackColor);
                    for (int i = 0; i < lineAnnotations.Count; i++)
                    {
                        int startIdx = GetFirstCharIndexFromLine(i);
                        Point anchorPt = GetPositionFromCharIndex(startIdx);
                        PointF pt = new PointF(anchorPt.X, anchorPt.Y);                        
                        pt.X = pt.X - rect.Left;
                        pt.Y = pt.Y - rect.Top;
                        graph.DrawString(lineAnnotations[i],
                            this.Font,
                            Brushes.DarkGray,
                            pt);
                    }
                }
                dest.DrawImage(b, rect);
            }
            
        }
        /// <summary>
        /// True only while RefreshText is replacing the RTF.
        /// </summary>
        private bool inhibitLineAnnotationRepaint = false;
        /// <summary>
        /// Paints straight onto the attached box outside its Paint event, so the numbers follow
        /// edits and scrolling without waiting for a repaint.
        /// </summary>
        private void DrawLineNumbers()
        {
            if (!inhibitLineAnnotationRepaint && tbLines != null)
            {
                using (Graphics graph = this.tbLines.CreateGraphics())
                {
                    DrawLineNumbers(graph);
                }
            }
        }
        void tbLines_Paint(object sender, EventArgs e)
        {
            PaintEventArgs pe = (PaintEventArgs)e;
            DrawLineNumbers(pe.Graphics);            
        }
        void DrawLineNumberEventHandler(object sender, EventArgs e)
        {
            DrawLineNumbers();
        }
        #endregion

        /// <summary>
        /// Every typed character goes through ProcessInput, and Handled stops the base control from
        /// inserting it. base.OnKeyPress is not called, so KeyPress subscribers are not notified.
        /// </summary>
        protected override void OnKeyPress(KeyPressEventArgs e)
        {
            char ch = e.KeyChar;
            e.Handled = ProcessInput(ch);
        }

        #region EventHandlers

        private void OnGotFocus(object o, EventArgs e)
        {
            RefreshText();
        }
        private void OnLayout(object sender, EventArgs ea)
        {
            RefreshText();
        }
        private void OnMaxWidthChanged(object o, EventArgs e)
        {
            RefreshText();
        }
        /// <summary>
        /// Releasing the button ends the drag that MouseMoveHandler started, and a left-button
        /// release with a non-empty selection reports it through NewSelection.
        /// </summary>
        private void MouseUpHandler(object o, MouseEventArgs e)
        {
            ignoreSelection = false;
            if (e.Button == MouseButtons.Left && NewSelection != null && SelectionLength > 0)
                NewSelection(this, EventArgs.Empty);
        }
        /// <summary>
        /// When Shift is released after a Shift-navigation key, NewSelection is raised and
        /// base.OnKeyUp is skipped, so KeyUp subscribers do not see that release.
        /// </summary>
        protected override void OnKeyUp(KeyEventArgs e)
        {
            if (e.KeyData == Keys.ShiftKey &&
                selectionInProgress)
            {
                selectionInProgress = false;
                if (NewSelection != null)
                {
                    NewSelection(this, EventArgs.Empty);
                    return;
                }
            }
            else
                base.OnKeyUp(e);
        }
        /// <summary>
        /// Left-button movement sets ignoreSelection until the button is released, so
        /// OnSelectionChanged keeps the selection from before the drag. The pointer counts as
        /// outside the text when it is below the last line, right of the last character on the last
        /// line, or right of the end of the first line, whose width stands for every full line;
        /// MouseIdxChanged then gets null arguments.
        /// </summary>
        private void MouseMoveHandler(object o, MouseEventArgs e)
        {
            // Do not check this function if sequence is empty            
            if (Text.Length > 0 && Lines.Length > 0)
            {
                // Find the coordinates of the last character
                int lastCharY = GetPositionFromCharIndex(base.Text.Length - 1).Y;
                int lastCharX = GetPositionFromCharIndex(base.Text.Length - 1).X;
                int lineHeight = (int)CreateGraphics().MeasureString("X", Font).Height;
                int firstLineWidth = GetPositionFromCharIndex(Lines[0].Length - 1).X;
                Point curr = new Point(e.X, e.Y);
                if (curr.X != lastMousePos.X || curr.Y != lastMousePos.Y)
                {
                    if (e.Button == MouseButtons.Left)
                    {
                        ignoreSelection = true;
                    }
                }
                lastMousePos = curr;

                if (e.Y > lastCharY + lineHeight ||
                    (e.Y > lastCharY && e.X > lastCharX) ||
                    e.X > firstLineWidth)
                {
                    if (MouseIdxChanged != null)
                        MouseIdxChanged(this, null);
                    return;
                }

                // Only a change of character index is reported. Spaces and line breaks are
                // recorded but not reported, and a reported index is converted to a buffer
                // position.
                int idx = GetCharIndexFromPosition(new Point(e.X, e.Y));
                if (idx < base.Text.Length && currMouseIdx != idx)
                {
                    currMouseIdx = idx;
                    if (MouseIdxChanged != null)
                    {
                        char curr_char = base.Text[idx];
                        if (curr_char != '\r' && curr_char != '\n'
                            && curr_char != ' ')
                        {
                            MouseEventArgs pos = new MouseIdxEventArgs(
                                e, DisplayedPosToBufferPos(idx));
                            MouseIdxChanged(this, pos);
                        }
                    }
                }
            }
        }
        #endregion

        /// <summary>
        /// Records the displayed selection unless changes are being suppressed, in which case the
        /// base event is not raised either.
        /// </summary>
        protected override void OnSelectionChanged(EventArgs e)
        {
            if (!ignoreSelection)
            { 
                base.OnSelectionChanged(e);        
                prevSelection.Start = base.SelectionStart;
                prevSelection.Length = base.SelectionLength;
            }
        }

        /// <summary>
        /// Returns the end of the selection that has moved since the last recorded selection, in
        /// displayed positions. With a recorded start of 10 and length 0, dragging right to 15
        /// leaves the start at 10 and returns the end, 15; dragging left to 5 returns 5.
        /// </summary>
        public int CaretPosition
        {
            get
            {
                if (prevSelection.Start != base.SelectionStart)
                {
                    return base.SelectionStart;
                }

                if (prevSelection.End != base.SelectionStart + base.SelectionLength)
                {
                    return base.SelectionStart + base.SelectionLength;
                }

                return base.SelectionStart;
            }
        }

        /// <summary>
        /// The selected displayed text with layout whitespace removed and in upper case.
        /// </summary>
        public string SelectedText
        {
            get
            {
                return Trim(base.SelectedText);
            }
        }

        /// <summary>
        /// Keeps a reference to the caller's list, so later changes to that list show up at the
        /// next refresh.
        /// </summary>
        internal void SetCpGControlPoints(List<int> pointPosList)
        {
            cpgControlPoints = pointPosList;
            RefreshText();
        }

        /// <summary>
        /// One entry per displayed line, rebuilt by SetAsTyped or SetAsPreferred and drawn by
        /// DrawLineNumbers.
        /// </summary>
        private List<string> lineAnnotations = new List<string>();
        /// <summary>
        /// Scrolling moves the text lines, so the annotations are redrawn to stay beside them.
        /// </summary>
        protected override void OnVScroll(EventArgs e)
        {
            DrawLineNumbers();
            base.OnVScroll(e);
        }
    }
}
