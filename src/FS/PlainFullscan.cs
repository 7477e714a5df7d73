/*
 * PlainFullscan is a canned experiment for a full MS or SIM scan without HCD. The constructor
 * marks which groups of Prometheus elements apply, creates the view the editor shows, and
 * subscribes to MassRange.Changed so the isolation range keeps following the mass range until
 * Dispose unsubscribes. New() writes the default settings inside a delayed-update scope and then
 * clears the modified state. Get() builds description texts that count this action plus its
 * compound children as scan ranges. PlainFullscan1 changes only the XML element name.
 */
using System;
using System.Linq;
using System.Text;
using Resources = Brimerel.Prometheus.Resources;
using Brimerel.MethodEditor.Generic;

namespace Brimerel.MethodEditor.HighRise.FS
{
    class PlainFullscan : CannedExperiment
    {
        private PlainFullscanView m_view;
        internal const String ExperimentName = "Full MS — SIM";
        internal const String Templates = "General";

        protected internal PlainFullscan(Link.Toolbox.IToolbox toolbox, InstrumentValues instrumentValues) :
            base(toolbox, instrumentValues, Resources.MethodFullMs)
        {
            // These flags choose which element groups apply to this experiment; Check removes
            // DualIsolationSettings from whatever Relevant holds.
            Relevant = PrometheusElements.Turbulent | PrometheusElements.UvPdCoordination | PrometheusElements.Runtime |
                    PrometheusElements.MassRange |
                    PrometheusElements.MsMsSettings | PrometheusElements.ScanSettings;
            m_view = new PlainFullscanView(this);
            // This keeps IsolationRange equal to MassRange after every change; Dispose removes the
            // handler so the action does not stay subscribed.
            MassRange.Changed += MassRange_Changed;
        }

        protected override void Dispose(bool disposeEvenManagedStuff)
        {
            if (disposeEvenManagedStuff)
            {
                // Any exception from removing the handler is swallowed, so base.Dispose always
                // runs.
                try
                {
                    MassRange.Changed -= MassRange_Changed;
                }
                catch { }
            }
            base.Dispose(disposeEvenManagedStuff);
        }

        private void MassRange_Changed(object sender, EventArgs e)
        {
            IsolationRange.Set(MassRange);
        }

        protected override string XmlName
        {
            // Same XML name rule applies to both classes: this one is stored as "Fullscan.2",
            // while the subclass overrides it as "Fullscan.1".
            get { return "Fullscan.2"; }
        }

        public override IPrometheusActionView CoreView
        {
            get { return m_view; }
        }

        protected override bool InheritParentsMasterId
        {
            get
            {
                return false;
            }
        }

        public override PrometheusElements Check
        {
            get
            {
                return Relevant & ~PrometheusElements.DualIsolationSettings;
            }
        }

        protected override PrometheusAction CreateNewInstance()
        {
            // The clone is built from the same toolbox and instrument values as this instance.
            return new PlainFullscan(Toolbox, InstrumentValues);
        }

        public override decimal MaxInjectTimeMinimum
        {
            get
            {
                // The minimum sits one epsilon below the instrument minimum. For example, a
                // minimum of 10 and an epsilon of 0.5 give 9.5.
                return InstrumentValues.MaxInjectTimeMinimum - InstrumentValues.MaxInjectTimeEpsilon;
            }
        }

        public override decimal MaxInjectTime
        {
            get
            {
                // MaxInjectTime is backed directly by MaxInjectTimeAuto in both directions.
                return MaxInjectTimeAuto;
            }
            set
            {
                MaxInjectTimeAuto = value;
            }
        }

        public override bool CanCollapse()
        {
            return true;
        }

        public override bool CanExpand()
        {
            return false;
        }

        public override bool AcceptsInCompound(Link.IAction orphan)
        {
            return false;
        }

        public override bool CanLinkTo(Link.IAction parentCandidate)
        {
            // This action can only be placed under a segment or a template.
            return parentCandidate is Link.ISegment || parentCandidate is Link.ITemplate;
        }

        public override bool Accepts(Link.INode orphan)
        {
            return false;
        }

        public override void New()
        {
            // Defaults are written inside the delayed-update scope. ResetModified runs last, so
            // the defaults do not count as user edits.
            using (GetDelayedUpdate())
            {
                base.New();
                // The energy list holds a single entry with the value 0.
                HcdEnergies = new Generic.CollisionEnergies(InstrumentValues, new decimal[1]);
                AgcTarget = 1000000;
                // This goes through the MaxInjectTime setter, so it stores the minimum in
                // MaxInjectTimeAuto.
                MaxInjectTime = MaxInjectTimeMinimum;
                MassRange.Set(InstrumentValues.MassRangeDefaultMinimum, InstrumentValues.MassRangeDefaultMaximum);
                // The isolation range copies the default mass range, the same step
                // MassRange_Changed performs.
                IsolationRange.Set(MassRange);
                ResetModified();
            }
        }

        public override string PublicName
        {
            get { return ExperimentName; }
        }

        public override string Get(Link.DescriptionType description)
        {
            switch (description)
            {
                case Link.DescriptionType.Pictogram:
                case Link.DescriptionType.Text:
                    StringBuilder sb = new StringBuilder();
                    sb.Append("Full MS or SIM scan without HCD");
                    String multi = "";
                    // Only the Text form gets the scan-range suffix, and only when there are
                    // compound children. The count adds one for this action itself, so two
                    // children give "Full MS or SIM scan without HCD in 3 scan ranges".
                    if (description == Link.DescriptionType.Text && CompoundChildren.Count > 0)
                    {
                        multi = String.Format(" in {0} scan ranges", CompoundChildren.Count + 1);
                    }
                    sb.Append(multi);
                    return sb.ToString();
                case Link.DescriptionType.Short:
                    // With no compound children, the Short form falls through to the base
                    // description.
                    if (CompoundChildren.Count > 0)
                    {
                        return String.Format("{0} in {1} scan ranges", ExperimentName, CompoundChildren.Count + 1);
                    }
                    break;
            }
            return base.Get(description);
	    }
    }

    /// <summary>
    /// Differs from PlainFullscan only in its XML element name.
    /// </summary>
    class PlainFullscan1 : PlainFullscan
    {
        internal PlainFullscan1(Link.Toolbox.IToolbox toolbox, InstrumentValues instrumentValues) :
            base(toolbox, instrumentValues)
        {
        }

        protected override string XmlName
        {
            get { return "Fullscan.1"; }
        }
    }
}
