/*
 * Presents one TopN_MsMs node's settings in a property grid. Most public properties read and write
 * straight through to the parent node. Their attributes set the grid category, the label, the
 * choice lists, when a row is visible, and the numeric bounds, which are named after sibling
 * members such as IsolationWindowMinimum. The constructor builds range presenters once; the range
 * properties then wrap the parent's stored range objects on each read and copy edits back on
 * write. Several bounds depend on the parent's current mass range or AGC target, so they move as
 * other rows are edited, and Recheck pulls the dependent values back inside them.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Brimerel.MethodEditor.Generic;
using Brimerel.MethodEditor.Generic.Editors;
using Brimerel.MethodEditor.Generic.Reporter;
using Brimerel.MethodEditor.HighRise.Editors;
using Brimerel.MethodEditor.Link.PropertyGrids;
using Brimerel.MethodEditor.Link.Toolbox.Serialization;

namespace Brimerel.MethodEditor.HighRise.TopN
{
    /// <summary>
    /// Grid-facing wrapper that holds no setting values itself; apart from presenters and derived
    /// numbers, state lives in the parent node returned by Node.
    /// </summary>
    internal class TopN_MsMsView : PrometheusActionView
    {
        #region Private members.

        /// <summary>
        /// Owning node, fixed at construction; every setting property reads and writes through it.
        /// </summary>
        private TopN_MsMs m_parent;
        /// <summary>
        /// Presenter for Runtime, spanning zero to the method time maximum, shown in minutes with
        /// two decimals.
        /// </summary>
        private IUiRange m_timeFactory;
        /// <summary>
        /// Presenter for the apex-trigger range, with seconds as its base unit and a dash standing
        /// for zero.
        /// </summary>
        private IUiRange m_lcHoldoffTimeFactory;
        /// <summary>
        /// Instrument limits taken from the parent once in the constructor and used for most of the
        /// bounds below.
        /// </summary>
        private InstrumentValues m_instrumentValues;
        /// <summary>
        /// Scan-range presenter with a lower cut-off, built from live bound readers rather than
        /// fixed numbers.
        /// </summary>
        private IUiRange m_massFactory;

        #endregion
        #region Constructor.

        /// <summary>
        /// The parent must already expose InstrumentValues and Toolbox, since every presenter is
        /// built from them here.
        /// </summary>
        internal TopN_MsMsView(TopN_MsMs parent) {

            m_parent = parent;
            m_instrumentValues = m_parent.InstrumentValues;

            // Number presenters.
            //
            m_timeFactory = m_parent.Toolbox.CreateTimeRangePresenter(Decimal.Zero, m_instrumentValues.MethodTimeMaximum, 2, m_instrumentValues.ScanEventTimeMinimumDuration, false, "min", null, null);
            // Seconds are the base unit; each other unit carries its factor to seconds, so 2 min
            // is read as 120 s.
            IList<IUnit> units = m_parent.Toolbox.CreateUnitList("s;ms=0.001;min=60;h=3600");
            // The same replacement list is passed in both replacement slots, so a dash maps to
            // zero whichever way the presenter applies it.
            var replacementsLc = new List<IValueReplacement> { new ValueReplacement("―", Decimal.Zero) };
            m_lcHoldoffTimeFactory = m_parent.Toolbox.CreateRangePresenter(m_instrumentValues.LcHoldoffRangeMinimum, m_instrumentValues.LcHoldoffRangeMaximum, m_instrumentValues.LcHoldoffRangeFractionsRange, Decimal.Zero, false, units, replacementsLc, replacementsLc, null, null);
            // Typing the dash for the range as a whole, in any letter case, gives a 0 to 0 range.
            m_lcHoldoffTimeFactory.GetRangeNames().Add(new RangeReplacement("―", StringComparison.CurrentCultureIgnoreCase, Decimal.Zero, Decimal.Zero, false));
            // Clearing the field also gives a 0 to 0 range rather than leaving empty text.
            m_lcHoldoffTimeFactory.GetRangeNames().Add(new RangeReplacement("", StringComparison.CurrentCultureIgnoreCase, Decimal.Zero, Decimal.Zero, false));

            // The bound methods are passed as delegates inside ValueProxy rather than as their
            // values, so the presenter reads the instrument limits each time it asks for them.
            m_massFactory = new MassRangePresenterWithLowerCutOff(new ValueProxy(this.MassRangeMinimumMsMs), new ValueProxy(this.MassRangeMaximumMsMs), new ValueProxy(this.IsolationRangeMinimumCutOff), new ValueProxy(this.MinimumRangeWidth), new ValueProxy(this.LowerStitchedScanMaximum), m_instrumentValues.MassRangeFractionsRange, m_instrumentValues.MassRangeRatioMaximum, true);
        }

        /// <summary>
        /// These private readers feed the mass presenter and are hidden from the grid.
        /// </summary>
        [Browsable(false)]
        private Decimal MassRangeMinimumMsMs() { return m_instrumentValues.MassRangeMinimum; }
        [Browsable(false)]
        private Decimal MassRangeMaximumMsMs() { return m_instrumentValues.MassRangeMaximum; }
        [Browsable(false)]
        private Decimal IsolationRangeMinimumCutOff() { return m_instrumentValues.IsolationRangeMinimumCutOff; }
        /// <summary>
        /// Supplies the isolation switching span in the presenter's minimum-width slot.
        /// </summary>
        [Browsable(false)]
        private Decimal MinimumRangeWidth() { return m_instrumentValues.IsolationRangeSwitchingSpan; }
        [Browsable(false)]
        private Decimal LowerStitchedScanMaximum() { return m_instrumentValues.MassRangeLowerStitchedScanMaximum; }

        #endregion
        #region Methods.

        /// <summary>
        /// Re-clamps values whose bounds depend on other settings; it acts only when the parent
        /// node sits under a TopN_Fullscan.
        /// </summary>
        internal void Recheck() {

            if (m_parent.Parent is TopN_Fullscan) {
                // Clamp as Min(Max(v, lo), hi), so hi wins if the bounds cross; for example a
                // window of 5 with bounds 0.4 and 4 becomes 4, and a mass range width of 2 would
                // lower hi to 2.
                m_parent.IsolationRange.End = Math.Min(Math.Max(m_parent.IsolationRange.End, IsolationWindowMinimum), IsolationWindowMaximum);
                // The off sentinel is kept as it is and never clamped; any other first mass is
                // clamped, and its upper bound falls with the end of the scan range.
                m_parent.DdFirstMass = (m_parent.DdFirstMass == m_instrumentValues.DdFirstMassOff) ? m_instrumentValues.DdFirstMassOff : Math.Min(Math.Max(m_parent.DdFirstMass, DdFirstMassMinimum), DdFirstMassMaximum);
                // The nesting here is the reverse of the lines above, so the lower bound wins if
                // the two bounds ever cross.
                m_parent.IsolationOffset = Math.Max(Math.Min(m_parent.IsolationOffset, IsolationOffsetMaximum), IsolationOffsetMinimum);
            }
        }

        #endregion
        #region Properties.

        /// <summary>
        /// Each read builds a new UI range from the parent's Runtime; a write copies values into
        /// the existing Runtime object instead of replacing it.
        /// </summary>
        [Category("General"), DisplayName("Runtime"),DescriptionName("Runtime", typeof(HighRiseDescriptions)), Lend(typeof(TopN_FullscanView), ParentCollect = true)]
        public IUiRange TimeRange {
            get {
                return m_timeFactory.CreateFrom(m_parent.Runtime);
            }
            set {
                m_parent.Runtime.Set(value);
            }
        }

        [Browsable(false)]
        internal int IonizationModeInt {
            // Reads the toolbox's instrument values, not m_instrumentValues; the cast throws
            // InvalidCastException if they are not HighRiseValues.
            get { return (int) ((HighRiseValues) m_parent.Toolbox.InstrumentValues).IonizationModeValue; }
        }

        /// <summary>
        /// This row and the next share the label Polarity, and the ShowIf conditions pick one of
        /// them: mode 0 shows a fixed read-only Positive, and mode 1 shows the editable value.
        /// </summary>
        [Category("General"), DisplayName("Polarity"), DescriptionName("Polarity", typeof(HighRiseDescriptions)), Lend(typeof(TopN_MsMsView), ParentCollect = true), ShowIf("IonizationModeInt", ShowIfComparison.EqualsTo, "0"), ReadOnly(true)]
        public InstrumentPolarity PolarityPositive {
            get { return InstrumentPolarity.Positive; }
        }

        [Category("General"), DisplayName("Polarity"), DescriptionName("Polarity", typeof(HighRiseDescriptions)), Lend(typeof(TopN_MsMsView), ParentCollect = true), ShowIf("IonizationModeInt", ShowIfComparison.EqualsTo, "1")]
        public InstrumentPolarity Polarity {
            get { return m_parent.Polarity; }
            set { m_parent.Polarity = value; }
        }

        /// <summary>
        /// 0 is shown as a dash and 1 as on; the full refresh matters because ShowPickOtherIfIdle
        /// depends on this value.
        /// </summary>
        [Category("General"), DisplayName("Inclusion"), DescriptionName("Inclusion", typeof(HighRiseDescriptions)), Lend(typeof(TopN_FullscanView), ParentCollect = true), NumericSelection("0", "―"), NumericSelection("1", "on"), RefreshProperties(RefreshProperties.All)]
        public int Inclusion {
            get { return m_parent.Inclusion; }
            set { m_parent.Inclusion = value;}
        }

        [Category("General"), DisplayName("Exclusion"), DescriptionName("Exclusion", typeof(HighRiseDescriptions)), Lend(typeof(TopN_FullscanView), ParentCollect = true), NumericSelection("0", "―"), NumericSelection("1", "on")]
        public int Exclusion {
            get { return m_parent.Exclusion; }
            set { m_parent.Exclusion = value;}
        }
        /// <summary>
        /// Also drives ShowPickOtherIfIdle, hence the full refresh.
        /// </summary>
        [Category("General"), DisplayName("Tags"), DescriptionName("Tags", typeof(HighRiseDescriptions)), Lend(typeof(TopN_FullscanView), ParentCollect = true), NumericSelection("0", "―"), NumericSelection("1", "on"), RefreshProperties(RefreshProperties.All)]
        public int Tags {
            get { return m_parent.Tags; }
            set { m_parent.Tags = value; }
        }

        [Browsable(false)]
        internal bool ShowMicroscansMsMs {
            // A value other than 1 stays visible to users who are not experienced, so a
            // non-default setting is never hidden.
            get { return (MicroscansMsMs > 1) || (m_parent.UserRole == UserRole.Experienced); }
        }
        [Category("dd-MS² / dd-SIM"), DisplayName("Microscans"), DescriptionName("Microscans", typeof(HighRiseDescriptions)), NumericCheck("1", "10", 0), Lend(typeof(TopN_FullscanView), ParentCollect = true), ShowIf("ShowMicroscansMsMs")]
        public int MicroscansMsMs {
            get { return m_parent.Microscans; }
            set { m_parent.Microscans = value; }
        }

        /// <summary>
        /// The grid edits a decimal, but the parent stores an int, so any fraction is truncated;
        /// the 240,000 choice appears only when HasIncreasedResolution holds.
        /// </summary>
        [Category("dd-MS² / dd-SIM"), DisplayName("Resolution"), DescriptionName("Resolution", typeof(HighRiseDescriptions)), NumericSelection(15000, "{0:N0}"), NumericSelection(30000, "{0:N0}"), NumericSelection(60000, "{0:N0}"), NumericSelection(120000, "{0:N0}"), NumericSelection(240000, "{0:N0}", If = "HasIncreasedResolution"), Lend(typeof(TopN_FullscanView), ParentCollect = true)]
        public Decimal ResolutionMsMs {
            get { return m_parent.Resolution; }
            set { m_parent.Resolution = (int) value; }
        }

        /// <summary>
        /// A repaint follows because MinimumAgcTargetMaximum and IntensityThreshold are derived
        /// from this value.
        /// </summary>
        [Category("dd-MS² / dd-SIM"), DisplayName("AGC target"), DescriptionName("AGC target", typeof(HighRiseDescriptions)), NumericSelection(20000, "{0:0e0}"), NumericSelection(50000, "{0:0e0}"), NumericSelection(100000, "{0:0e0}"), NumericSelection(200000, "{0:0e0}"), NumericSelection(500000, "{0:0e0}"), NumericSelection(1000000, "{0:0e0}"), NumericSelection(3000000, "{0:0e0}"), NumericSelection(5000000, "{0:0e0}"), Lend(typeof(TopN_FullscanView), ParentCollect = true), RefreshProperties(RefreshProperties.Repaint)]
        public int AgcTargetMsMs {
            get { return m_parent.AgcTarget; }
            set { m_parent.AgcTarget = value; }
        }

        [Browsable(false)]
        internal Decimal MaxInjectTimeMaximum {
            get { return m_instrumentValues.MaxInjectTimeMaximum; }
        }

        [Browsable(false)]
        internal Decimal MaxInjectTimeMinimum {
            get { return m_parent.MaxInjectTimeMinimum; }
        }

        /// <summary>
        /// 0 means auto; typed values are checked against the parent minimum and the instrument
        /// maximum in ms, with s accepted at a factor of 1000.
        /// </summary>
        [Category("dd-MS² / dd-SIM"), DisplayName("Maximum IT"), DescriptionName("Maximum IT", typeof(HighRiseDescriptions)), NumericSelection(0, "auto"), NumericSelection(50, @"{0:F0} {1}"), NumericSelection(100, @"{0:F0} {1}"), NumericSelection(200, @"{0:F0} {1}"), NumericCheck("MaxInjectTimeMinimum", "MaxInjectTimeMaximum", 0, Units = "ms;s=1000", MinimumSubstitutes = "auto;"), Lend(typeof(TopN_FullscanView), ParentCollect = true)]
        public Decimal MaxInjectTimeMsMs {
            get {
                return m_parent.MaxInjectTimeAutoGui;
            }
            set {
                m_parent.MaxInjectTimeAutoGui = value;
            }
        }

        /// <summary>
        /// A repaint follows because the read-only TopN count is derived from this value.
        /// </summary>
        [Category("dd-MS² / dd-SIM"), DisplayName("Loop count"), DescriptionName("Loop count", typeof(HighRiseDescriptions)), NumericCheck("1", "100", 0), Lend(typeof(TopN_FullscanView), ParentCollect = true), RefreshProperties(RefreshProperties.Repaint)]
        public int Loop_CountMsMs {
            get { return m_parent.Loop_Count; }
            set { m_parent.Loop_Count = value; }
        }

        [Browsable(false)]
        internal bool ShowMsxCount {
            // As with microscans, a count above 1 stays visible to any user.
            get { return (MsxCountMsMs > 1) || m_parent.UserRole == UserRole.Experienced; }
        }
        [Browsable(false)]
        internal Decimal MsxCountMaximum {
            get { return m_instrumentValues.MsxCountMaximum; }
        }
        /// <summary>
        /// The full refresh matters because the visibility of this row and of Scan range, and the
        /// TopN count, all depend on it.
        /// </summary>
        [Category("dd-MS² / dd-SIM"), DisplayName("MSX count"), DescriptionName("MSX count", typeof(HighRiseDescriptions)), NumericCheck("1", "MsxCountMaximum", 0), ShowIf("ShowMsxCount"), Lend(typeof(TopN_FullscanView), ParentCollect = true), RefreshProperties(RefreshProperties.All)]
        public int MsxCountMsMs {
            get { return m_parent.MsxCount; }
            set { m_parent.MsxCount = value; }
        }

        [Category("dd-MS² / dd-SIM"), DisplayName("TopN"), DescriptionName("TopN", typeof(HighRiseDescriptions)), Lend(typeof(TopN_FullscanView), ParentCollect = true), NumericCheck("0", "2000000000", 0), ReadOnly(true)]
        public int TopN_CountMsMs {
            // TopN is MSX count times loop count; for example 2 and 10 give 20. The empty setter
            // lets the grid write back without changing anything.
            get { return m_parent.MsxCount * m_parent.Loop_Count; }
            set { }
        }

        [Browsable(false)]
        public Decimal IsolationWindowMinimum {
            // The floor can drop below the instrument minimum span when the scan range is
            // narrower; a width of 0.3 against a span of 0.4 gives 0.3.
            get { return Math.Min(m_parent.MassRange.Width, m_instrumentValues.IsolationRangeMinimumSpan); }
        }
        [Browsable(false)]
        public Decimal IsolationWindowMaximum {
            // The scan range width also caps the window; Recheck uses the same pair of bounds.
            get { return Math.Min(m_parent.MassRange.Width, m_instrumentValues.IsolationRangeSwitchingSpan); }
        }
        /// <summary>
        /// The edited window width is stored as the End of the parent's isolation range, with one
        /// decimal.
        /// </summary>
        [Category("dd-MS² / dd-SIM"), DisplayName("Isolation window"), DescriptionName("Isolation window", typeof(HighRiseDescriptions)), NumericCheck("IsolationWindowMinimum", "IsolationWindowMaximum", 1, Units = "m/z"), Lend(typeof(TopN_FullscanView), ParentCollect = true), RefreshProperties(RefreshProperties.Repaint)]
        public Decimal IsolationWindowMsMs {
            get { return m_parent.IsolationRange.End; }
            set { m_parent.IsolationRange.End = value; }
        }

        [Browsable(false)]
        public Decimal IsolationOffsetMinimum {
            // The offset bounds are symmetric around zero.
            get { return -m_instrumentValues.IsolationOffsetMaximum; }
        }
        [Browsable(false)]
        public Decimal IsolationOffsetMaximum {
            get { return m_instrumentValues.IsolationOffsetMaximum; }
        }
        [Browsable(false)]
        private Boolean ShowIsolationOffset {
            // Hidden for users who are not experienced unless the offset is non-zero, so a set
            // offset never disappears.
            get { return (IsolationOffsetMsMs != Decimal.Zero) || (m_parent.UserRole == UserRole.Experienced); }
        }
        [Category("dd-MS² / dd-SIM"), DisplayName("Isolation offset"), DescriptionName("Isolation offset", typeof(HighRiseDescriptions)), Lend(typeof(TopN_FullscanView), ParentCollect = true), NumericCheck("IsolationOffsetMinimum", "IsolationOffsetMaximum", 1, Units = "m/z"), ShowIf("ShowIsolationOffset")]
        public Decimal IsolationOffsetMsMs {
            get { return m_parent.IsolationOffset; }
            set { m_parent.IsolationOffset = value; }
        }

        [Browsable(false)]
        internal bool ShowMassRangeMsms {
            // Scan range is editable only when no collision energies are set and more than one MSX
            // precursor is used.
            get { return (m_parent.HcdEnergies.Count <= 0) && (MsxCountMsMs > 1); }
        }
        [Category("dd-MS² / dd-SIM"), DisplayName("Scan range"), DescriptionName("Scan range", typeof(HighRiseDescriptions)), ShowIf("ShowMassRangeMsms"), Lend(typeof(TopN_FullscanView), ParentCollect = true)]
        public IUiRange MassRangeMsMs {
            get {
                return m_massFactory.CreateFrom(m_parent.MassRange);
                }
            // Copies the edited bounds into the parent's existing mass range.
            set {
                m_parent.MassRange.Set(value);
            }
        }

        [Browsable(false)]
        public Decimal DdFirstMassMinimum {
            get { return m_instrumentValues.DdFirstMassMinimum; }
        }
        [Browsable(false)]
        public Decimal DdFirstMassMaximum {
            // The first mass may not exceed the end of the current scan range.
            get { return Math.Min(m_parent.MassRange.End, m_instrumentValues.DdFirstMassMaximum); }
        }
        /// <summary>
        /// A dash, empty text or the dynamic wording are all read as 0.
        /// </summary>
        [Category("dd-MS² / dd-SIM"), DisplayName("Fixed first mass"), DescriptionName("Fixed first mass", typeof(HighRiseDescriptions)), NumericCheck("DdFirstMassMinimum", "DdFirstMassMaximum", 1, Substitutes = "―=0;=0;dynamic first mass=0", Units = "m/z"), Lend(typeof(TopN_FullscanView), ParentCollect = true)]
        public Decimal DdFirstMassMsMs {
            get { return m_parent.DdFirstMass; }
            set { m_parent.DdFirstMass = value; }
        }

        [Browsable(false)]
        internal Decimal DefaultValueHcd {
            // Default used when a new collision energy entry is created, resolved indirectly
            // through this member's name.
            get { return TopN_MsMs.DefaultNce; }
        }

        /// <summary>
        /// The full refresh matters because the number of energies decides whether Scan range is
        /// shown.
        /// </summary>
        [Category("dd-MS² / dd-SIM"), DisplayName("(N)CE / stepped (N)CE"), DescriptionName("(N)CE / stepped (N)CE_MsMs", typeof (HighRiseDescriptions)), Lend(typeof(TopN_FullscanView), ParentCollect = true),RefreshProperties(RefreshProperties.All), DefaultValueFor(typeof(decimal), "DefaultValueHcd", Indirect = true), Editor(typeof(CollisionEnergyEditor), typeof(System.Drawing.Design.UITypeEditor)), Editor(typeof(CollisionEnergyConverter0), typeof(TypeConverter))]
        public CollisionEnergies HcdEnergyMsMs {
            get { return m_parent.HcdEnergies; }
            set { m_parent.HcdEnergies = value; }
        }

        [Browsable(false)]
        internal bool ShowSpectrumDataType {
            // Visible to any user whenever the type differs from the instrument default.
            get { return (m_parent.UserRole == UserRole.Experienced) || (SpectrumDataTypeMsMs != m_instrumentValues.SpectrumDataTypeDefault); }
        }
        [Category("dd-MS² / dd-SIM"), DisplayName("Spectrum data type"), DescriptionName("Spectrum data type", typeof(HighRiseDescriptions)), ShowIf("ShowSpectrumDataType"), Lend(typeof(TopN_FullscanView), ParentCollect = true)]
        public SpectrumDataType SpectrumDataTypeMsMs {
            get { return m_parent.SpectrumDataType; }
            set { m_parent.SpectrumDataType = value; }
        }

        [Browsable(false)]
        public Int32 MinimumAgcTargetMinimum {
            get { return m_instrumentValues.MinimumAgcTargetMinimum; }
        }
        [Browsable(false)]
        public Int32 MinimumAgcTargetMaximum {
            // The minimum AGC target is capped by the current AGC target, so lowering the target
            // also lowers this bound.
            get { return m_parent.AgcTarget; }
        }

        [Category("dd Settings"), DisplayName("Minimum AGC target"), DescriptionName("Minimum AGC target", typeof(HighRiseDescriptions)), Lend(typeof(TopN_FullscanView), ParentCollect = true), NumericCheck("MinimumAgcTargetMinimum", "MinimumAgcTargetMaximum", 2, Format = "e+"), RefreshProperties(RefreshProperties.Repaint)]
        public Int32 MinimumAgcTarget {
            get { return m_parent.MinimumAgcTarget; }
            set { m_parent.MinimumAgcTarget = value; }
        }

        [Browsable(false)]
        public Decimal IntensityThresholdMaximum {
            get { return Decimal.MaxValue; }
        }
        /// <summary>
        /// Read-only value derived from the underfill ratio, the AGC target and the maximum inject
        /// time.
        /// </summary>
        [Category("dd Settings"), DisplayName("Intensity threshold"), DescriptionName("Intensity threshold", typeof(HighRiseDescriptions)), Lend(typeof(TopN_FullscanView), ParentCollect = true), NumericCheck("-1", "IntensityThresholdMaximum", 1, Format = "e+", MinimumSubstitutes = "auto"), ReadOnly(true)]
        public Decimal IntensityThreshold {
            get {
                Decimal ratio = m_parent.UnderfillRatio;
                Decimal agc  = AgcTargetMsMs;
                Decimal it   = MaxInjectTimeMsMs;
                // A zero ratio gives 0; a negative ratio, or an inject time of 0 (auto) or below,
                // gives -1, the lower bound, which is shown as auto.
                if (ratio <= Decimal.Zero || it <= Decimal.Zero) {
                    return ratio == Decimal.Zero ? Decimal.Zero : -Decimal.One;
                }
                // Ratio as a percent of the AGC target divided by the inject time in ms, scaled to
                // per second; a ratio of 1, a target of 100,000 and 50 ms give 0.01 × 100,000 / 50
                // × 1000 = 20,000.
                return ratio / 100m * agc / it * 1000m;
            }
        }
        [Category("dd Settings"), DisplayName("Apex trigger"), DescriptionName("Apex trigger", typeof(HighRiseDescriptions)), Lend(typeof(TopN_FullscanView), ParentCollect = true)]
        public IUiRange LcHoldoff {
            // Same pattern as TimeRange: wrap on read and copy into the parent's existing
            // LcHoldoff on write.
            get { return m_lcHoldoffTimeFactory.CreateFrom(m_parent.LcHoldoff); }
            set { m_parent.LcHoldoff.Set(value); }
        }

        [Category("dd Settings"), DisplayName("Exclude isotopes"), DescriptionName("Exclude isotopes", typeof(HighRiseDescriptions)), Lend(typeof(TopN_FullscanView), ParentCollect = true), NumericSelection("0", "―"), NumericSelection("1", "on")]
        public int ExcludeIsotopes {
            get { return m_parent.ExcludeIsotopes; }
            set { m_parent.ExcludeIsotopes = value; }
        }

        [Browsable(false)]
        public Decimal DynamicExclusionMaximum {
            get { return m_instrumentValues.DynamicExclusionMaximum; }
        }
        [Browsable(false)]
        public Decimal DynamicExclusionMinimum {
            // The lower bound comes from the parent node, while the upper bound and step come from
            // the instrument values.
            get { return m_parent.DynamicExclusionMinimum; }
        }
        [Browsable(false)]
        public Decimal DynamicExclusionMinimumIncrement {
            get { return m_instrumentValues.DynamicExclusionEpsilon; }
        }
        /// <summary>
        /// Values are in seconds; a dash or empty text is read as 0.
        /// </summary>
        [Category("dd Settings"), DisplayName("Dynamic exclusion"), DescriptionName("Dynamic exclusion", typeof(HighRiseDescriptions)), Lend(typeof(TopN_FullscanView), ParentCollect = true), NumericCheck("DynamicExclusionMinimum", "DynamicExclusionMaximum", 1, "1", "DynamicExclusionMinimumIncrement", Units = "s", Substitutes = "―=0;=0")]
        public Decimal DynamicExclusion {
            get { return m_parent.DynamicExclusion; }
            set { m_parent.DynamicExclusion = value; }
        }

        [Browsable(false)]
        internal bool ShowPickOtherIfIdle {
            // Shown only while inclusion or tags is on; the full refresh on both keeps this row in
            // step.
            get { return Inclusion == 1 || Tags == 1; }
        }
        [Category("dd Settings"), DisplayName("If idle .."), DescriptionName("If idle ..", typeof(HighRiseDescriptions)), Lend(typeof(TopN_FullscanView), ParentCollect = true), NumericSelection("0", "do not pick others"), NumericSelection("1", "pick others"), ShowIf("ShowPickOtherIfIdle")]
        public int PickOtherIfIdle {
            get { return m_parent.PickOtherIfIdle; }
            set { m_parent.PickOtherIfIdle = value; }
        }

        #endregion
        #region Interface.

        /// <summary>
        /// Throws on every call, so callers must not route reporting through this view.
        /// </summary>
        public override void Inform(Reporter reporter) {
            throw new NotImplementedException("This class should not have the need to implement this functionality.");
        }

        [Browsable(false)]
        public override PrometheusAction Node {
            // Returns the wrapped parent node that this view edits.
            get { return m_parent; }
        }

        #endregion
    }
}
