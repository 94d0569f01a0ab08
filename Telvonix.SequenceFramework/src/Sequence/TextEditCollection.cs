/*
 * Records TextEdit entries over a sequence string so positions can be mapped through insertions
 * and deletions. Insert and Delete split the edits with SubCollections into those wholly before,
 * touching, and wholly after the changed range. They then update or merge the touching ones and
 * shift the later ones' bounds. The before edits' Diff values sum to the offset at a position. New
 * edits go right after the before edits, keeping position order.
 */
using System;
using System.Collections;

namespace Telvonix.SequenceFramework.Sequence {
  public class TextEditCollection : ArrayList {

		public TextEditCollection(ICollection c) : base(c) {}

		public TextEditCollection(int capacity) : base(capacity) {}

    public TextEditCollection() {}

    /// <summary>
    /// Text is uppercased. An insert inside or at the edge of an existing edit goes into the first
    /// such edit. Otherwise a new edit carrying the running offset is placed after the edits that
    /// end before it.
    /// </summary>
    public void Insert(int start, string repr) {
      repr = repr.ToUpper();
      int offset = 0;
      ArrayList subCols = SubCollections(start, 0);
      TextEditCollection tec = (TextEditCollection) subCols[0];
      foreach (TextEdit te in (TextEditCollection) subCols[0]) offset += te.Diff;
      tec = (TextEditCollection) subCols[1];
      if (tec.Count != 0) {
        tec[0].Insert(start, repr);
      } else Insert(((TextEditCollection)subCols[0]).Count, new TextEdit(repr, start, 0, offset));
      tec = (TextEditCollection) subCols[2];
      foreach (TextEdit te in tec) {
        // Later edits move right by the inserted length; inserting "AC" shifts an edit at 10–12 to
        // 12–14.
        te.EditStart += repr.Length;
        te.EditEnd += repr.Length;
      }
    }

    /// <summary>
    /// Every edit touching start through start+length is replaced by one merged edit. It starts at
    /// the lower of start and the first touching edit's start. Its length is the deleted span plus
    /// the kept remainder, minus the net text those edits had added.
    /// </summary>
    public void Delete(int start, int length) {
      string repr;
      int offset = 0, auxLength = 0;
      ArrayList subCols = SubCollections(start, length);
      TextEditCollection tec = (TextEditCollection) subCols[0];
      foreach (TextEdit te in tec) offset += te.Diff;
      tec = (TextEditCollection) subCols[1];
      repr = "";
      int editStart = tec.Count > 0 ? Math.Min(start, tec[0].EditStart) : start;
      foreach (TextEdit te in tec) {
        repr += te.Remainder(start, start + length);
        auxLength += te.Representation.Length - te.Length;
        Remove(te);
      }
      Insert(((TextEditCollection)subCols[0]).Count, new TextEdit(repr, editStart, length + repr.Length - auxLength, offset));
      tec = (TextEditCollection) subCols[2];
      foreach (TextEdit te in tec) {
        te.EditStart -= length;
        te.EditEnd -= length;
      }
    }

    /// <summary>
    /// Returns -1 when pos lies inside or on the edge of an edit, since no single offset applies
    /// there.
    /// </summary>
    public int GetOffSetAtPosition(int pos) {
      TextEditCollection tec;
      int offset = 0;
      ArrayList subCols = SubCollections(pos, 0);
      tec = (TextEditCollection) subCols[0];
      foreach (TextEdit te in tec) offset += te.Diff;
      tec = (TextEditCollection) subCols[1];
      if (tec.Count != 0) return -1;
      return offset;
    }

    /// <summary>
    /// Bounds are inclusive: an edit ending exactly at start, or starting exactly at start+length,
    /// counts as touching. The result holds before, touching and after, in that order.
    /// </summary>
    public ArrayList SubCollections(int start, int length) {
      TextEditCollection before = new TextEditCollection();
      TextEditCollection edits = new TextEditCollection();
      TextEditCollection after = new TextEditCollection();
      int epStart, epEnd;
      int end = start + length;
      foreach (TextEdit te in this) {
        epStart = te.EditStart;
        epEnd = te.EditEnd;
        if (epEnd < start) {
          before.Add(te);
        } else if (epStart > end) {
          after.Add(te);
        } else edits.Add(te);
      }
      return new ArrayList() {before, edits, after};
    }

    /// <summary>
    /// Rejects anything but TextEdit with a plain Exception; the typed Insert overload below skips
    /// this check.
    /// </summary>
    public override int Add(Object obj) {
      if (obj is TextEdit) {
        return base.Add(obj);
      } else throw new Exception("Cannot add " + obj.ToString() + " to a " + "TextEditCollection");
    }

    public override void Insert(int idx, Object obj) {
      if (obj is TextEdit) {
        base.Insert(idx, obj);
      } else throw new Exception("Cannot insert " + obj.ToString() + " to a " + "TextEditCollection");
    }

    public void Insert(int idx, TextEdit obj) { base.Insert(idx, obj); }

    /// <summary>
    /// Typed access; indices outside 0 to Count-1 throw a plain Exception.
    /// </summary>
    public TextEdit this[int idx] {
      get {
        if (idx >= 0 && idx < this.Count) return (TextEdit) base[idx]; else throw new Exception("Index out of range.");
      } set {
        if (idx >= 0 && idx < Count)  base[idx] = value; else throw new Exception("Index out of range.");
      }
    }
  }
}
