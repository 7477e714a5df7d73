/*
 * Defines a canned experiment node for a targeted SIM scan with data dependent MS/MS, and keeps
 * its view in step with the node's mass and isolation ranges. The constructor subscribes
 * Range_Changed to both range Changed events, and that handler asks the view to recheck limits
 * unless deserialization is running. FinishDeserialization then runs that recheck once, after all
 * values are loaded. New seeds default values inside a delayed update. The node accepts one child
 * only, a QuanQualMsMs, whose MSX count and loop count decide which icon is shown;
 * QuanQualFullscan1 changes only the XML element name.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using Brimerel.MethodEditor.Generic;
using Brimerel.MethodEditor.Link;
using Brimerel.MethodEditor.Link.Data;
using Brimerel.MethodEditor.Link.Toolbox;
using Brimerel.MethodEditor.Link.Toolbox.Serialization;

namespace Brimerel.MethodEditor.HighRise.QuanQual
{
    internal class QuanQualFullscan : CannedExperiment
    {
        QuanQualFullscanView m_view;
        internal const string ExperimentName = "Targeted-SIM / dd-MS²";
        internal const string Templates = "General";
        System.Drawing.Image m_standardImage;
        System.Drawing.Image m_multipleInstancesImage;

        internal QuanQualFullscan(IToolbox toolbox, InstrumentValues instrumentValues)
            : base(toolbox, instrumentValues, null)
        {
            // Check is derived from Relevant by removing the target table bit.
            Relevant = PrometheusElements.Quanquals;
            m_view = new QuanQualFullscanView(this);
            // Both subscriptions are removed again in Dispose.
            MassRange.Changed += Range_Changed;
            IsolationRange.Changed += Range_Changed;
        }

        /// <summary>
        /// Each cleanup step has its own try block, so a failure in one still lets the others and
        /// base.Dispose run. Each image field is cleared before its image is disposed, so a later
        /// Image call loads the resource again instead of returning a disposed image.
        /// </summary>
        protected override void Dispose(bool disposeEvenManagedStuff)
        {
            if (disposeEvenManagedStuff)
            {
                try
                {
                    MassRange.Changed -= Range_Changed;
                    IsolationRange.Changed -= Range_Changed;
                }
                catch { }
                try
                {
                    var img = m_standardImage;
                    m_standardImage = null;
                    if (img != null)
                        img.Dispose();
                }
                catch { }
                try
                {
                    var img = m_multipleInstancesImage;
                    m_multipleInstancesImage = null;
                    if (img != null)
                        img.Dispose();
                }
                catch { }
            }
            base.Dispose(disposeEvenManagedStuff);
        }

        void Range_Changed(object sender, EventArgs e)
        {
            // Skipped while values are still being loaded; FinishDeserialization calls Recheck
            // once loading is complete.
            if (InDeserialization)
                return;
            m_view.Recheck();
        }

        /// <summary>
        /// Returns the first child cast to QuanQualMsMs, or null when there are no children.
        /// </summary>
        internal QuanQualMsMs MsMs
        {
            get
            {
                if (Children.Count == 0)
                    return null;
                return ((QuanQualMsMs)Children[0]);
            }
        }

        public override System.Drawing.Image Image
        {
            get
            {
                var msms = this.MsMs;
                // Example: MsxCount 2 with Loop_Count 1 gives 2, so the multiple-instances icon is
                // used, while 1 × 1 keeps the standard icon. Each image is loaded on first use and
                // cached until Dispose.
                if (msms != null && ((msms.MsxCount * msms.Loop_Count) > 1))
                {
                    if (m_multipleInstancesImage == null)
                        m_multipleInstancesImage = Brimerel.Prometheus.Resources.MethodQuanQuals;
                    return m_multipleInstancesImage;
                }
                if (m_standardImage == null)
                    m_standardImage = Brimerel.Prometheus.Resources.MethodQuanQual;
                return m_standardImage;
            }
        }

        /// <summary>
        /// Element name used for serialization; QuanQualFullscan1 overrides it with the ".1" name.
        /// </summary>
        protected override string XmlName { get { return "QuanQualFullscan.2"; } }

        public override IPrometheusActionView CoreView { get { return m_view; } }

        protected override bool InheritParentsMasterId { get { return false; } }

        public override PrometheusElements Check { get { return base.Relevant & ~PrometheusElements.TargetTable; } }

        protected override PrometheusAction CreateNewInstance()
        {
            return new QuanQualFullscan(Toolbox, InstrumentValues);
        }

        /// <summary>
        /// Sits one epsilon below the instrument minimum, so a value equal to that minimum stays
        /// above this lower limit.
        /// </summary>
        public override decimal MaxInjectTimeMinimum { get { return InstrumentValues.MaxInjectTimeMinimum - InstrumentValues.MaxInjectTimeEpsilon; } }

        /// <summary>
        /// Reads and writes MaxInjectTimeAuto rather than a separate value.
        /// </summary>
        public override decimal MaxInjectTime
        {
            get { return MaxInjectTimeAuto; }
            set { MaxInjectTimeAuto = value; }
        }

        protected override void DeserializeValues(ISerializationDictionary values)
        {
            base.DeserializeValues(values);
            // Start is not read from storage but reset to the instrument's dummy width. Only the
            // upper value comes from the Isolation_high entry, read in m/z units.
            IsolationRange.Start = InstrumentValues.IsolationWidthDummy;
            ISerializationAttributes formats;
            IsolationRange.End = values.RetrieveDecimal("Isolation_high", out formats, UnitsMz);
        }

        public override bool FinishDeserialization()
        {
            // The recheck is needed here because Range_Changed ignores changes made during
            // deserialization. The method returns true whatever the base call returned.
            base.FinishDeserialization();
            m_view.Recheck();
            return true;
        }

        public override void GetStorageState(Cfr21Entry.Type desired, IList<Cfr21Entry> items, Cfr21Entry.Type reset)
        {
            // Applies only when full-storage checks are requested. An empty inclusion table in the
            // enclosing method then adds an entry whose path points at the view's Inclusion
            // property. The base checks are appended after it.
            if ((desired & Cfr21Entry.Type.StorageFull) != 0)
            {
                var inclusion = NodeTools.FindLeaf<ITableInclusion>(Toolbox.FindUp<IMethod>(this));
                // When no table inclusion leaf is found, no entry is added.
                if (inclusion != null && inclusion.DataRows < 1)
                {
                    var path = Get( DescriptionType.Trace ) + ".General." + SummaryHelperInvariant.GetName(typeof(QuanQualFullscanView), "Inclusion");
                    items.Add(new Cfr21Entry(Cfr21Entry.Type.StorageFull, "Inclusion list is empty", path));
                }
            }

            base.GetStorageState(desired, items, reset);
        }

        public override bool CanCollapse() { return true; }

        public override bool CanExpand() { return false; }

        public override bool AcceptsInCompound(IAction orphan)
        { return false; }

        public override bool CanLinkTo(IAction parentCandidate)
        {
            return base.CanLinkTo(parentCandidate);
        }

        /// <summary>
        /// Accepts a QuanQualMsMs only while there are no children yet, so the MsMs getter's cast
        /// of Children[0] holds for children added through this check.
        /// </summary>
        public override bool Accepts(INode orphan)
        {
            if (orphan == null)
            { return false; }
            if (Children.Count > 0)
            {
                return false;
            }
            if (orphan is QuanQualMsMs) // can only have QuanQual
            {
                return true;
            }
            return false;
        }

        public override void New()
        {
            // Defaults are set inside GetDelayedUpdate, and ResetModified runs last so that
            // setting them does not leave the new node flagged as modified.
            using (GetDelayedUpdate())
            {
                base.New();
                // Mass range starts at 50 and ends at the instrument's default maximum.
                MassRange.Set(50, InstrumentValues.MassRangeDefaultMaximum);
                AgcTarget = 50000;
                Loop_Count = 5;
                Inclusion = 1;
                MaxInjectTime = 100;
                DdMasterId = 0;
                // A single collision energy of 0.
                HcdEnergies = new CollisionEnergies(InstrumentValues, new decimal[] { 0 });
                // Uses the same dummy start as DeserializeValues, with the default isolation width
                // as End.
                IsolationRange.Start = InstrumentValues.IsolationWidthDummy;
                IsolationRange.End = InstrumentValues.IsolationWidthDefault;
                TargetSorting = 0;
                AutoMsxDetectMassRange = 0.0m;
                ResetModified();
            }
        }

        public override string PublicName { get { return ExperimentName; } }

        public override string Get(DescriptionType description)
        {
            // Overview and tooltip share one fixed text; all other description types go to the
            // base class.
            if (description == DescriptionType.Overview || description == DescriptionType.Tooltip)
                return "Targeted-SIM scan followed by data dependent MS/MS scans";

            return base.Get(description);
        }
    }

    internal class QuanQualFullscan1 : QuanQualFullscan
    {
        internal QuanQualFullscan1(IToolbox toolbox, InstrumentValues instrumentValues)
            : base(toolbox, instrumentValues)
        {
        }

        protected override string XmlName { get { return "QuanQualFullscan.1"; } }
    }
}
