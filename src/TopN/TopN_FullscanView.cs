/*
 * Presents a TopN_Fullscan action as a property grid and reads and writes every setting through to
 * that parent action. Mass and time ranges are wrapped in range presenters whose limits come from
 * the instrument values. Scan range 1 is stored on the parent itself, and ranges 2 to 8 are stored
 * on its compound children. Inform reports changes in a fixed order. It covers this action's
 * settings and, when the first child is a TopN_MsMs, that child's MS/MS and dd settings as well.
 */
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using Brimerel.MethodEditor.Generic;
using Brimerel.MethodEditor.Generic.Reporter;
using Brimerel.MethodEditor.Link;
using Brimerel.MethodEditor.Link.PropertyGrids;

namespace Brimerel.MethodEditor.HighRise.TopN {
    /// <summary>
    /// GEN is itself "General", so "General" appears twice in the sort string; after it the
    /// categories run Full MS, then MSMS, then DD.
    /// </summary>
    [CategorySortAttribute("General;" + GEN + ";" + FS + ";" + MSMS + ";" + DD)]
    internal class TopN_FullscanView : PrometheusActionView {

        internal const string TM = "General";
        /// <summary>
        /// These names serve both as Category attributes below and as group keys in Inform, so
        /// renaming one changes grid grouping and report grouping together.
        /// </summary>
        internal const string GEN = "General";
        internal const string FS = "Full MS";
        internal const string DD = "dd Settings";
        internal const string MSMS = "dd-MS² / dd-SIM";

        /// <summary>
        /// Every browsable property reads from or writes into this action; the view keeps no
        /// setting values of its own.
        /// </summary>
        private TopN_Fullscan m_parent;
        /// <summary>
        /// Created once in the constructor and reused by every scan range property to wrap a stored
        /// range for display.
        /// </summary>
        private IUiRange m_massFactory;
        private IUiRange m_timeFactory;
        /// <summary>
        /// Taken from the parent once at construction and used for all limits afterwards.
        /// </summary>
        private InstrumentValues m_instrumentValues;

        internal TopN_FullscanView(TopN_Fullscan parent) {
            m_parent = parent;
            m_instrumentValues = m_parent.InstrumentValues;
            // The limit helpers are passed as method groups, not called, so the presenter receives
            // delegates over m_instrumentValues instead of fixed numbers.
            m_massFactory = new MassRangePresenterWithLowerCutOff(MassRangeMinimum, MassRangeMaximum, IsolationRangeMinimumCutOff, MinimumRangeWidth, LowerStitchedScanMaximum, m_instrumentValues.MassRangeFractionsRange, m_instrumentValues.MassRangeRatioMaximum, true);
            // The runtime range starts at 0, is bounded above by MethodTimeMaximum and is shown in
            // "min".
            m_timeFactory = m_parent.Toolbox.CreateTimeRangePresenter(0, m_instrumentValues.MethodTimeMaximum, 2, m_instrumentValues.ScanEventTimeMinimumDuration, false, "min", null, null);
        }

        [Browsable(false)]
        decimal MassRangeMinimum() {
            return m_instrumentValues.MassRangeMinimum;
        }

        [Browsable(false)]
        decimal MassRangeMaximum() {
            return m_instrumentValues.MassRangeMaximum;
        }

        [Browsable(false)]
        decimal IsolationRangeMinimumCutOff() {
            return m_instrumentValues.IsolationRangeMinimumCutOff;
        }

        /// <summary>
        /// The smallest allowed range width is the switching span plus the epsilon; for example, a
        /// span of 10 and an epsilon of 0.5 give 10.5.
        /// </summary>
        [Browsable(false)]
        decimal MinimumRangeWidth() {
            return m_instrumentValues.IsolationRangeSwitchingSpan + m_instrumentValues.MassRangeEpsilonRange;
        }

        [Browsable(false)]
        decimal LowerStitchedScanMaximum() {
            return m_instrumentValues.MassRangeLowerStitchedScanMaximum;
        }

        /// <summary>
        /// Index is 1-based: Component(1) is CompoundChildren[0], which holds scan range 2. The
        /// explicit cast throws if that child is not a TopN_FullscanComponent.
        /// </summary>
        TopN_FullscanComponent Component(int index) {
            return (TopN_FullscanComponent)(m_parent.CompoundChildren[index - 1]);
        }

        #region General parameters

        [Category(GEN)]
        [DisplayName("Runtime")]
        [DescriptionName("Runtime", typeof(HighRiseDescriptions))]
        [Lend(typeof(TopN_FullscanView), ParentCollect = true)]
        public IUiRange TimeRange {
            // The get builds a fresh presenter each time, while the set copies the value into the
            // parent's existing Runtime object rather than replacing it.
            get { return m_timeFactory.CreateFrom(m_parent.Runtime); }
            set { m_parent.Runtime.Set(value); }
        }

        [Browsable(false)]
        internal int IonizationModeInt {
            // The toolbox instrument values must be HighRiseValues, or this cast throws. The two
            // Polarity rows below show on values "0" and "1" of this number.
            get { return (int)((HighRiseValues)m_parent.Toolbox.InstrumentValues).IonizationModeValue; }
        }

        [Category(GEN)]
        [DisplayName("Polarity")]
        [DescriptionName("Polarity", typeof(HighRiseDescriptions))]
        [Lend(typeof(TopN_FullscanView), ParentCollect = true)]
        [ShowIf("IonizationModeInt", ShowIfComparison.Equal, "0")]
        [ReadOnly(true)]
        public InstrumentPolarity PolarityPositive {
            // With mode 0 the polarity is fixed, so this read-only row always shows Positive and
            // is not backed by the parent.
            get { return InstrumentPolarity.Positive; }
        }

        [Category(GEN)]
        [DisplayName("Polarity")]
        [DescriptionName("Polarity", typeof(HighRiseDescriptions))]
        [Lend(typeof(TopN_FullscanView), ParentCollect = true)]
        [ShowIf("IonizationModeInt", ShowIfComparison.Equal, "1")]
        public InstrumentPolarity Polarity {
            get { return m_parent.Polarity; }
            set { m_parent.Polarity = value; }
        }

        #endregion General parameters

        #region Full MS

        [Browsable(false)]
        internal bool ShowMicroscans {
            // The row shows for any role once the value is above 1, for example 3; at 1 only
            // experts see it.
            get { return (Microscans > 1) || (m_parent.UserRole == UserRole.Expert); }
        }

        [Category(FS)]
        [DisplayName("Microscans")]
        [DescriptionName("Microscans", typeof(HighRiseDescriptions))]
        [NumericCheck("1", "10", 0)]
        [ShowIf("ShowMicroscans")]
        [Lend(typeof(TopN_FullscanView), ParentCollect = true)]
        public int Microscans {
            get { return m_parent.Microscans; }
            set { m_parent.Microscans = value; }
        }

        [Category(FS)]
        [DisplayName("Resolution")]
        [DescriptionName("Resolution", typeof(HighRiseDescriptions))]
        [NumericSelection(15000, "{0:N0}")]
        [NumericSelection(30000, "{0:N0}")]
        [NumericSelection(60000, "{0:N0}")]
        [NumericSelection(120000, "{0:N0}")]
        [NumericSelection(240000, "{0:N0}", If = "HasIncreasedResolution")]
        [Lend(typeof(TopN_FullscanView), ParentCollect = true)]
        public decimal Resolution {
            get { return m_parent.Resolution; }
            // The decimal selection is truncated to int on the way in, so 15000.7 would be stored
            // as 15000.
            set { m_parent.Resolution = (int)value; }
        }

        [Category(FS)]
        [DisplayName("AGC target")]
        [DescriptionName("AGC target", typeof(HighRiseDescriptions))]
        [NumericSelection(20000, "{0:0e0}")]
        [NumericSelection(50000, "{0:0e0}")]
        [NumericSelection(100000, "{0:0e0}")]
        [NumericSelection(200000, "{0:0e0}")]
        [NumericSelection(500000, "{0:0e0}")]
        [NumericSelection(1000000, "{0:0e0}")]
        [NumericSelection(3000000, "{0:0e0}")]
        [NumericSelection(5000000, "{0:0e0}")]
        [Lend(typeof(TopN_FullscanView), ParentCollect = true)]
        public int AgcTarget {
            get { return m_parent.AgcTarget; }
            set { m_parent.AgcTarget = value; }
        }

        /// <summary>
        /// NumericCheck on MaxInjectTime looks up this upper bound and MaxInjectTimeMinimum by
        /// name, so both must keep these names.
        /// </summary>
        [Browsable(false)]
        internal decimal MaxInjectTimeMaximum {
            get { return m_instrumentValues.MaxInjectTimeMaximum; }
        }

        [Browsable(false)]
        internal decimal MaxInjectTimeMinimum {
            get { return m_parent.MaxInjectTimeMinimum; }
        }

        [Category(FS)]
        [DisplayName("Maximum IT")]
        [DescriptionName("Maximum IT", typeof(HighRiseDescriptions))]
        [NumericSelection(0, "auto")]
        [NumericSelection(50, "{0:F0} {1}")]
        [NumericSelection(100, "{0:F0} {1}")]
        [NumericSelection(200, "{0:F0} {1}")]
        [NumericCheck("MaxInjectTimeMinimum", "MaxInjectTimeMaximum", 0, Units = "ms;s=1000", MinimumSubstitutes = "auto;")]
        [Lend(typeof(TopN_FullscanView), ParentCollect = true)]
        public decimal MaxInjectTime {
            get { return m_parent.MaxInjectTimeAutoGui; }
            set { m_parent.MaxInjectTimeAutoGui = value; }
        }

        [Browsable(false)]
        internal bool ShowRangeCount {
            // Same rule as ShowMicroscans: several ranges make the row visible to everyone, and a
            // single range shows it only to experts.
            get { return RangeCount > 1 || m_parent.UserRole == UserRole.Expert; }
        }

        [Category(FS)]
        [DisplayName("Number of scan ranges")]
        [DescriptionName("Number of scan ranges", typeof(HighRiseDescriptions))]
        [NumericCheck("1", "8", 0)]
        [ShowIf("ShowRangeCount")]
        [RefreshProperties(RefreshProperties.All)]
        public int RangeCount {
            // The parent holds range 1 and each compound child holds one more, so 3 children give
            // 4. Setting 1 asks SetCompoundChildren for 0 children.
            get { return m_parent.CompoundChildren.Count + 1; }
            set { m_parent.SetCompoundChildren(value - 1); }
        }

        /// <summary>
        /// MassRange and MassRange1 share the parent's range. Only one is visible at a time, so the
        /// label changes from "Scan range" to "Scan range 1" once a second range exists.
        /// </summary>
        [Category(FS)]
        [DisplayName("Scan range")]
        [DescriptionName("Scan range", typeof(HighRiseDescriptions))]
        [ShowIf("RangeCount", ShowIfComparison.LessThanOrEqual, "1")]
        [RefreshProperties(RefreshProperties.Repaint)]
        public IUiRange MassRange {
            get { return m_massFactory.CreateFrom(m_parent.MassRange); }
            set { m_parent.MassRange.Set(value); }
        }

        [Category(FS)]
        [DisplayName("Scan range 1")]
        [DescriptionName("Scan range 1", typeof(HighRiseDescriptions))]
        [ShowIf("RangeCount", ShowIfComparison.GreaterThan, "1")]
        [RefreshProperties(RefreshProperties.Repaint)]
        public IUiRange MassRange1 {
            get { return m_massFactory.CreateFrom(m_parent.MassRange); }
            set { m_parent.MassRange.Set(value); }
        }

        [Category(FS)]
        [DisplayName("Scan range 2")]
        [DescriptionName("Scan range 2", typeof(HighRiseDescriptions))]
        [ShowIf("RangeCount", ShowIfComparison.GreaterThanOrEqual, "2")]
        public IUiRange MassRange2 {
            get { return m_massFactory.CreateFrom(Component(1).MassRange); }
            set { Component(1).MassRange.Set(value); }
        }

        [Category(FS)]
        [DisplayName("Scan range 3")]
        [DescriptionName("Scan range 3", typeof(HighRiseDescriptions))]
        [ShowIf("RangeCount", ShowIfComparison.GreaterThanOrEqual, "3")]
        public IUiRange MassRange3 {
            get { return m_massFactory.CreateFrom(Component(2).MassRange); }
            set { Component(2).MassRange.Set(value); }
        }

        [Category(FS)]
        [DisplayName("Scan range 4")]
        [DescriptionName("Scan range 4", typeof(HighRiseDescriptions))]
        [ShowIf("RangeCount", ShowIfComparison.GreaterThanOrEqual, "4")]
        public IUiRange MassRange4 {
            get { return m_massFactory.CreateFrom(Component(3).MassRange); }
            set { Component(3).MassRange.Set(value); }
        }

        [Category(FS)]
        [DisplayName("Scan range 5")]
        [DescriptionName("Scan range 5", typeof(HighRiseDescriptions))]
        [ShowIf("RangeCount", ShowIfComparison.GreaterThanOrEqual, "5")]
        public IUiRange MassRange5 {
            get { return m_massFactory.CreateFrom(Component(4).MassRange); }
            set { Component(4).MassRange.Set(value); }
        }

        [Category(FS)]
        [DisplayName("Scan range 6")]
        [DescriptionName("Scan range 6", typeof(HighRiseDescriptions))]
        [ShowIf("RangeCount", ShowIfComparison.GreaterThanOrEqual, "6")]
        public IUiRange MassRange6 {
            get { return m_massFactory.CreateFrom(Component(5).MassRange); }
            set { Component(5).MassRange.Set(value); }
        }

        [Category(FS)]
        [DisplayName("Scan range 7")]
        [DescriptionName("Scan range 7", typeof(HighRiseDescriptions))]
        [ShowIf("RangeCount", ShowIfComparison.GreaterThanOrEqual, "7")]
        public IUiRange MassRange7 {
            get { return m_massFactory.CreateFrom(Component(6).MassRange); }
            set { Component(6).MassRange.Set(value); }
        }

        [Category(FS)]
        [DisplayName("Scan range 8")]
        [DescriptionName("Scan range 8", typeof(HighRiseDescriptions))]
        [ShowIf("RangeCount", ShowIfComparison.GreaterThanOrEqual, "8")]
        public IUiRange MassRange8 {
            get { return m_massFactory.CreateFrom(Component(7).MassRange); }
            set { Component(7).MassRange.Set(value); }
        }

        [Browsable(false)]
        internal bool ShowSpectrumDataType {
            // Non-experts see the row only while the value differs from the instrument default.
            get { return m_parent.UserRole == UserRole.Expert || SpectrumDataType != m_instrumentValues.SpectrumDataTypeDefault; }
        }

        [Category(FS)]
        [DisplayName("Spectrum data type")]
        [DescriptionName("Spectrum data type", typeof(HighRiseDescriptions))]
        [ShowIf("ShowSpectrumDataType")]
        public SpectrumDataType SpectrumDataType {
            get { return m_parent.SpectrumDataType; }
            set { m_parent.SpectrumDataType = value; }
        }

        #endregion Full MS

        #region Changes in report mode

        /// <summary>
        /// Compares the current compound child at index with the one at the same index in the
        /// backup list. Index 0 maps to the name "MassRange2" through index + 2.
        /// </summary>
        void CompoundChildrenModifications(Brimerel.MethodEditor.Generic.Reporter.Reporter reporter, int index) {
            var sourceRange = m_parent.CompoundChildren.ElementAtOrDefault(index) as HighRiseAction;
            var targetRange = m_parent.CompoundChildrenBackup.ElementAtOrDefault(index) as HighRiseAction;

            // Neither list has an entry at this index, so there is no range to report.
            if(sourceRange == null && targetRange == null) {
                return;
            }
            string rangeName = string.Format(System.Globalization.NumberFormatInfo.InvariantInfo, "MassRange{0}", index + 2);
            // When both exist, the current range is reported against the backup child's stored
            // MassRangeBackup.
            if(sourceRange != null && targetRange != null) {
                reporter.AddValue(this, rangeName, sourceRange.MassRange, targetRange.MassRangeBackup);
                return;
            }

            if(reporter.IsCfr21Reporter) {
                // The path is the parent's path, then "Full MS", then the display name the
                // reporter resolves for the range property.
                var path = m_parent.Get(DescriptionType.Path) + "." + FS + "." + reporter.GetDisplayName(this, rangeName);
#pragma warning disable 436
                var cfrList = ((Cfr21Reporter)reporter).CfrList;
#pragma warning restore 436
                // A range present only in the backup list is recorded as deleted. For example,
                // going from 3 children to 2 yields a deletion for MassRange4 at index 2.
                if(sourceRange == null) {
                    cfrList.Add(new Brimerel.MethodEditor.Link.Data.Cfr21Entry(Brimerel.MethodEditor.Link.Data.Cfr21Entry.CauseDeleted, path));
                    return;
                }

                if(targetRange == null) {
                    string unit;
                    // A range present only in the current list is recorded as added, with its text
                    // as the after value; the returned unit is not used.
                    string after = m_parent.SummaryHelperInvariant.GetCfr21Text(sourceRange.MassRange, this.MassRange, GetType(), rangeName, out unit);
                    cfrList.Add(new Brimerel.MethodEditor.Link.Data.Cfr21Entry(Brimerel.MethodEditor.Link.Data.Cfr21Entry.CauseAdded, path, after));
                }
                return;
            }

            // For reporters without CFR21, a range that exists only now is compared with its own
            // backup, and a range that exists only in the backup produces no entry.
            if(sourceRange != null) {
                reporter.AddValue(this, rangeName, sourceRange.MassRange, sourceRange.MassRangeBackup);
            }
        }

        public override void Inform(Brimerel.MethodEditor.Generic.Reporter.Reporter reporter) {
            // If the first child is not a TopN_MsMs, or its content is not a TopN_MsMsView,
            // msmsView stays null. Every MS/MS and dd entry is then skipped, including Inclusion,
            // Exclusion and Tags under General.
            var firstChild = m_parent.Children.FirstOrDefault() as TopN_MsMs;
            var msmsView = (firstChild != null) ? firstChild.PropertyContent as TopN_MsMsView : null;

            // The group calls sit between the entries in the same order as the grid categories, so
            // moving an entry past one of them changes where it lands relative to that call.
            reporter.StackNewGroups(GEN);
            reporter.AddValue("TimeRange", PrometheusElements.Runtime);
            reporter.PopStackNewGroups(GEN);
            // The row name matches whichever Polarity row the grid currently shows for the
            // ionization mode.
            reporter.AddValue(IonizationModeInt == (int)HighRiseValues.IonizationModeType.CI ? "Polarity" : "PolarityPositive", PrometheusElements.Polarity);
            if(msmsView != null) {
                reporter.AddValue(firstChild, "Inclusion", PrometheusElements.Inclusion);
                reporter.AddValue(firstChild, "Exclusion", PrometheusElements.Exclusion);
                reporter.AddValue(firstChild, "Tags", PrometheusElements.Tags);
            }
            reporter.PopStackNewGroups(FS);
            reporter.AddValue("Microscans", PrometheusElements.Microscans);
            reporter.AddValue("Resolution", PrometheusElements.Resolution);
            reporter.AddValue("AgcTarget", PrometheusElements.AgcTarget);
            reporter.AddValue("MaxInjectTime", PrometheusElements.MaxInjectTime, MaxInjectTimeMinimum, MaxInjectTimeMaximum);
            // The range count is reported from both child lists, each plus one, so it reflects the
            // backup count and not just the current one.
            reporter.AddValue(this, "RangeCount", m_parent.CompoundChildren.Count + 1, m_parent.CompoundChildrenBackup.Count + 1);
            // Range 1 is reported under the same row name the grid currently shows.
            reporter.AddValue(RangeCount <= 1 ? "MassRange" : "MassRange1", PrometheusElements.MassRange);
            // The 7 passes cover indices 0 to 6, that is MassRange2 through MassRange8, matching
            // the limit of 8 ranges.
            for(int i = 0; i < 7; i++) {
                CompoundChildrenModifications(reporter, i);
            }
            reporter.AddValue("SpectrumDataType", PrometheusElements.SpectrumDataType);
            if(msmsView != null) {
                reporter.PopStackNewGroups(MSMS);
                reporter.AddValue(firstChild, "MicroscansMsMs", PrometheusElements.Microscans);
                reporter.AddValue(firstChild, "ResolutionMsMs", PrometheusElements.Resolution);
                reporter.AddValue(firstChild, "AgcTargetMsMs", PrometheusElements.AgcTarget);
                reporter.AddValue(firstChild, "MaxInjectTimeMsMs", PrometheusElements.MaxInjectTime);
                reporter.AddValue(firstChild, "Loop_CountMsMs", PrometheusElements.Loop_Count);
                // The MSX count is reported with bounds 1 and the child view's maximum.
                reporter.AddValue(firstChild, "MsxCountMsMs", PrometheusElements.MsxCount, 1, msmsView.MsxCountMaximum);

                if(!reporter.SupportsCfr21) {
                    reporter.AddValue(msmsView, "TopN_CountMsMs", null, null);
                }
                // The isolation window is the end of the child's isolation range, compared with
                // the end of its backup range.
                reporter.AddValue(msmsView, "IsolationWindowMsMs", firstChild.IsolationRange.End, firstChild.IsolationRangeBackup.End, msmsView.IsolationWindowMinimum, msmsView.IsolationWindowMaximum);
                reporter.AddValue(firstChild, "IsolationOffsetMsMs", PrometheusElements.IsolationOffset, msmsView.IsolationOffsetMinimum, msmsView.IsolationOffsetMaximum);
                // Both branches report the same three entries; only the position of HcdEnergy
                // differs, first for CFR21 reporters and last otherwise.
                if(reporter.SupportsCfr21) {
                    reporter.AddValue(firstChild, "HcdEnergyMsMs", PrometheusElements.HcdEnergy);
                    reporter.AddValue(firstChild, "MassRangeMsMs", PrometheusElements.MassRange);
                    reporter.AddValue(firstChild, "DdFirstMassMsMs", PrometheusElements.DdFirstMass);
                } else {
                    reporter.AddValue(firstChild, "MassRangeMsMs", PrometheusElements.MassRange);
                    reporter.AddValue(firstChild, "DdFirstMassMsMs", PrometheusElements.DdFirstMass);
                    reporter.AddValue(firstChild, "HcdEnergyMsMs", PrometheusElements.HcdEnergy);
                }
                reporter.AddValue(firstChild, "SpectrumDataTypeMsMs", PrometheusElements.SpectrumDataType);
                reporter.PopStackNewGroups(DD);
                // Minimum AGC target is passed as the child's current and backup values directly
                // rather than through a PrometheusElements key.
                reporter.AddValue(msmsView, "MinimumAgcTarget", firstChild.MinimumAgcTarget, firstChild.MinimumAgcTargetBackup);
                if(!reporter.SupportsCfr21) {
                    reporter.AddValue(msmsView, "IntensityThreshold", null, null);
                }
                reporter.AddValue(firstChild, "LcHoldoff", PrometheusElements.LcHoldoff);
                reporter.AddValue(firstChild, "ExcludeIsotopes", PrometheusElements.ExcludeIsotopes);
                // Dynamic exclusion is reported with a lower bound of 0 and the child view's
                // maximum.
                reporter.AddValue(firstChild, "DynamicExclusion", PrometheusElements.DynamicExclusion, 0, msmsView.DynamicExclusionMaximum);
                reporter.AddValue(firstChild, "PickOtherIfIdle", PrometheusElements.PickOtherIfIdle);
            }
        }

        #endregion Changes in report mode

        [Browsable(false)]
        public override PrometheusAction Node {
            get { return m_parent; }
        }
    }
}
