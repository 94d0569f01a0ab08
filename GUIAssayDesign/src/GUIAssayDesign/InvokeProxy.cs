/*
 * Wraps event-handler delegates so that, when raised from another thread, they run on the thread
 * that owns a given ISynchronizeInvoke target. Each Proxy overload builds a Helper holding the
 * target and destination, then returns a delegate of the same type bound to a generic DoIt
 * overload. DoIt packs the arguments into an array, and CallIt either marshals the call or runs it
 * directly.
 */
using System;
using FrameworkAssayDesign;
using Telvonix.SequenceFramework.Sequence;
using Telvonix.SequenceFramework.Analysis;
using System.ComponentModel;

namespace GUIAssayDesign
{
    public class InvokeProxy
    {
        private class Helper
        {
            public Helper(ISynchronizeInvoke ctrl, Delegate dest)
            {
                this._dest = dest;
                this._control = ctrl;
            }

            public void CallIt(object[] args)
            {
                if (_control.InvokeRequired)
                {
                    // Invoke is synchronous, so the raising thread waits until the handler has
                    // finished on the owning thread.
                    _control.Invoke((System.Windows.Forms.MethodInvoker)delegate
                    {
                        _dest.DynamicInvoke(args);
                    }, null);
                }
                else
                {
                    // Already on the owning thread, so the handler runs at once without
                    // marshalling.
                    _dest.DynamicInvoke(args);
                }
            }

            /// <summary>
            /// The type arguments chosen in each Proxy overload must match the delegate's
            /// parameters for the method group conversion to compile.
            /// </summary>
            public void DoIt<A1>(A1 a1)
            {
                object[] args = { a1 };
                CallIt(args);
            }
            public void DoIt<A1, A2>(A1 a1, A2 a2)
            {
                object[] args = { a1, a2 };
                CallIt(args);
            }
            public void DoIt<A1, A2, A3, A4>(A1 a1, A2 a2, A3 a3, A4 a4)
            {
                object[] args = {a1,a2,a3,a4};
                CallIt(args);

            }
           
            private System.Delegate _dest;
            private System.ComponentModel.ISynchronizeInvoke _control;
        }

        public static AssayHandler Proxy(ISynchronizeInvoke c, AssayHandler dest)
        {
            // Each call creates a new Helper, so to unsubscribe later, callers must keep the
            // returned delegate.
            return new AssayHandler(new Helper(c,dest).DoIt<CAssay,EventArgs>);
        }
        public static ResultHandler Proxy(ISynchronizeInvoke c, ResultHandler dest)
        {
            return new ResultHandler(new Helper(c, dest).DoIt<CResults, EventArgs>);
        }
        public static CAssay.AnalysisProgress_ Proxy(ISynchronizeInvoke c, CAssay.AnalysisProgress_ dest)
        {
            return new CAssay.AnalysisProgress_(new Helper(c, dest).DoIt<CAssay, ProgressObject, string, EventArgs>);
        }
        public static SequenceHandler Proxy(ISynchronizeInvoke c, SequenceHandler dest)
        {
            return new SequenceHandler(new Helper(c, dest).DoIt<CSequence, EventArgs>);
        }
        public static AnalysisProgressResultsEventHandler Proxy(ISynchronizeInvoke c, AnalysisProgressResultsEventHandler dest)
        {
            return new AnalysisProgressResultsEventHandler(new Helper(c, dest).DoIt<PrimerCollection>);
        }
    }
}
