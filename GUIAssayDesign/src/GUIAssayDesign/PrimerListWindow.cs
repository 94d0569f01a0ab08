/*
 * Declares a handler signature whose first argument is a PrimerSet, not a window.
 */
using System;
using Telvonix.SequenceFramework.Sequence;

namespace GUIAssayDesign
{
    public delegate void PrimerListHandler(PrimerSet ps, EventArgs e);
}
