/*
 * QuanQualMsMsView exposes the dd-MS² and data-dependent settings of a QuanQualMsMs action in a
 * property grid. Nearly every property reads and writes straight through to the parent action.
 * Attributes set each property's category, its allowed range or choices (often through bound
 * properties named as strings), when it is shown, and its lending to QuanQualFullscanView with
 * ParentCollect. The constructor builds two range presenters: one for the runtime and one for the
 * apex trigger. Recheck clamps values whose bounds depend on the parent's mass range. TopN and the
 * intensity threshold are computed, read-only values.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing.Design;
using Brimerel.MethodEditor.Generic;
using Brimerel.MethodEditor.Generic.Editors;
using Brimerel.MethodEditor.HighRise.Editors;

namespace Brimerel.MethodEditor.HighRise.QuanQual
{
    internal class QuanQualMsMsView : PrometheusActionView
    {
        /// <summary>
        /// The action being edited. All grid properties read from and write to it.
        /// </summary>
        private QuanQualMsMs m_parent;
        private readonly Link.PropertyGrids.IUiRange m_timeFactory;
        private readonly Link.PropertyGrids.IUiRange m_lcHoldoffTimeFactory;
        private readonly InstrumentValues m_instrumentValues;

        internal QuanQualMsMsView(QuanQualMsMs parent)
        {
            m_parent = parent;
            m_instrumentValues = m_parent.InstrumentValues;
            // The runtime presenter spans 0 to the method's maximum time and is shown in minutes.
            m_timeFactory = m_parent.Toolbox.CreateTimeRangePresenter(0, m_instrumentValues.MethodTimeMaximum, 2,
                                                                      m_instrumentValues.ScanEventTimeMinimumDuration, false, "min");
            // Unit factors are relative to seconds: ms is 0.001, min is 60 and h is 3600.
            IList<Link.Toolbox.Serialization.IUnit> timeUnits = m_parent.Toolbox.CreateUnitList("s;ms=0.001;min=60;h=3600");
            // The substitution displays the value 0 as "―".
            var substLc = new List<Link.PropertyGrids.IValueReplacement> { new ValueReplacement("―", 0) };
            m_lcHoldoffTimeFactory = m_parent.Toolbox.CreateRangePresenter(m_instrumentValues.LcHoldoffRangeMinimum,
                m_instrumentValues.LcHoldoffRangeMaximum,
                m_instrumentValues.LcHoldoffRangeFractionsRange,
                0,
                false,
                timeUnits, substLc, substLc);
            // "―" and an empty entry are both registered as names for a range whose values are 0,
            // matched case-insensitively in the current culture.
            m_lcHoldoffTimeFactory.GetRangeNames().Add(new RangeReplacement("―", StringComparison.CurrentCultureIgnoreCase, 0, 0, false));
            m_lcHoldoffTimeFactory.GetRangeNames().Add(new RangeReplacement("", StringComparison.CurrentCultureIgnoreCase, 0, 0, false));
        }

        internal void Recheck()
        {
            // Clamping only happens when the parent is a QuanQualFullscan, because the bounds used
            // here come from the parent's mass range.
            if (m_parent.Parent is QuanQualFullscan)
            {
                // in case the IsolationRange got reset the fullscan's mass range,
                // we want to make sure it stays within the method's range here.
                m_parent.IsolationRange.End = Math.Min(Math.Max(m_parent.IsolationRange.End, IsolationWindowMinimum), IsolationWindowMaximum);
                // The DdFirstMassOff value is kept as it is. Any other first mass is clamped into
                // the DdFirstMassMinimum to DdFirstMassMaximum range.
                m_parent.DdFirstMass = m_parent.DdFirstMass == m_instrumentValues.DdFirstMassOff
                    ? m_instrumentValues.DdFirstMassOff
                    : Math.Min(Math.Max(m_parent.DdFirstMass, DdFirstMassMinimum), DdFirstMassMaximum);
                // The offset is clamped into the symmetric range of plus or minus
                // IsolationOffsetMaximum.
                m_parent.IsolationOffset = Math.Max(Math.Min(m_parent.IsolationOffset, IsolationOffsetMaximum), IsolationOffsetMinimum);
            }
        }

        [Category("General")]
        [DisplayName("Runtime")]
        [Generic.DescriptionName("Runtime", typeof(HighRiseDescriptions))]
        [Link.PropertyGrids.Lend(typeof(QuanQualFullscanView), ParentCollect = true)]
        public Link.PropertyGrids.IUiRange TimeRange
        {
            // The setter copies the edited range into the parent's Runtime. The getter builds a
            // new presenter object from the current Runtime on every read.
            set { m_parent.Runtime.Set(value); }
            get { return m_timeFactory.CreateFrom(m_parent.Runtime); }
        }
        
        [Browsable(false)]
        internal int IonizationModeInt
        {
            // The ionization mode is cast to an int so the ShowIf conditions can compare it
            // against "0" and "1".
            get { return (int)((HighRiseValues)m_parent.Toolbox.InstrumentValues).IonizationModeValue; }
        }

        /// <summary>
        /// Two properties share the display name "Polarity", and ShowIf picks one. Mode 0 shows
        /// this fixed, read-only positive value; mode 1 shows the editable Polarity below.
        /// </summary>
        [Category("General")]
        [DisplayName("Polarity")]
        [Generic.DescriptionName("Polarity", typeof(HighRiseDescriptions))]
        [Link.PropertyGrids.Lend(typeof(QuanQualFullscanView), ParentCollect = true)]
        [Link.PropertyGrids.ShowIf("IonizationModeInt", Link.PropertyGrids.ShowIfComparison.Equal, "0")]
        [ReadOnly(true)]
        public InstrumentPolarity PolarityPositive
        {
            get { return InstrumentPolarity.Positive; }
        }

        [Category("General")]
        [DisplayName("Polarity")]
        [Generic.DescriptionName("Polarity", typeof(HighRiseDescriptions))]
        [Link.PropertyGrids.Lend(typeof(QuanQualFullscanView), ParentCollect = true)]
        [Link.PropertyGrids.ShowIf("IonizationModeInt", Link.PropertyGrids.ShowIfComparison.Equal, "1")]
        public InstrumentPolarity Polarity
        {
            set
            {
                m_parent.Polarity = value;
            }
            get
            {
                return m_parent.Polarity;
            }
        }
        
        /// <summary>
        /// The grid shows 0 as "―" and 1 as "on", and the property is read-only there.
        /// </summary>
        [Category("General")]
        [DisplayName("Inclusion")]
        [Generic.DescriptionName("Inclusion", typeof(HighRiseDescriptions))]
        [Link.PropertyGrids.Lend(typeof(QuanQualFullscanView), ParentCollect = true)]
        [Link.PropertyGrids.NumericSelection("0", "―")]
        [Link.PropertyGrids.NumericSelection("1", "on")]
        [ReadOnly(true)]
        public int Inclusion
        {
            set { m_parent.Inclusion = value; }
            get { return m_parent.Inclusion; }
        }

        [Browsable(false)]
        internal bool ShowMicroscansMsMs { get { return MicroscansMsMs > 1 || m_parent.UserRole == UserRole.Tuning; } }

        [Category("dd-MS²")]
        [DisplayName("Microscans")]
        [Generic.DescriptionName("Microscans", typeof(HighRiseDescriptions))]
        [Link.PropertyGrids.NumericCheck("1", "10", 0)]
        [Link.PropertyGrids.ShowIf("ShowMicroscansMsMs")]
        [Link.PropertyGrids.Lend(typeof(QuanQualFullscanView), ParentCollect = true)]
        public int MicroscansMsMs
        {
            set { m_parent.Microscans = value; }
            get { return m_parent.Microscans; }
        }

        [Category("dd-MS²")]
        [DisplayName("Resolution")]
        [Generic.DescriptionName("Resolution", typeof(HighRiseDescriptions))]
        [Link.PropertyGrids.NumericSelection(15000, "{0:N0}")]
        [Link.PropertyGrids.NumericSelection(30000, "{0:N0}")]
        [Link.PropertyGrids.NumericSelection(60000, "{0:N0}")]
        [Link.PropertyGrids.NumericSelection(120000, "{0:N0}")]
        [Link.PropertyGrids.NumericSelection(240000, "{0:N0}", If = "HasIncreasedResolution")]
        [Link.PropertyGrids.Lend(typeof(QuanQualFullscanView), ParentCollect = true)]
        public decimal ResolutionMsMs
        {
            // The setter casts to int, which truncates any fraction. For example, 15000.7 becomes
            // 15000.
            set { m_parent.Resolution = (int)value; }
            get { return m_parent.Resolution; }
        }

        /// <summary>
        /// Repaint is requested because MinimumAgcTargetMaximum and IntensityThreshold both read
        /// the AGC target.
        /// </summary>
        [Category("dd-MS²")]
        [DisplayName("AGC target")]
        [Generic.DescriptionName("AGC target", typeof(HighRiseDescriptions))]
        [Link.PropertyGrids.NumericSelection(20000,  "{0:0e0}")]
        [Link.PropertyGrids.NumericSelection(50000,  "{0:0e0}")]
        [Link.PropertyGrids.NumericSelection(100000, "{0:0e0}")]
        [Link.PropertyGrids.NumericSelection(200000, "{0:0e0}")]
        [Link.PropertyGrids.NumericSelection(500000, "{0:0e0}")]
        [Link.PropertyGrids.NumericSelection(1000000,"{0:0e0}")]
        [Link.PropertyGrids.NumericSelection(3000000,"{0:0e0}")]
        [Link.PropertyGrids.NumericSelection(5000000,"{0:0e0}")]
        [Link.PropertyGrids.Lend(typeof(QuanQualFullscanView), ParentCollect = true)]
        [RefreshProperties(RefreshProperties.Repaint)]
        public int AgcTargetMsMs
        {
            set
            {
                m_parent.AgcTarget = value;
            }
            get
            {
                return m_parent.AgcTarget;
            }
        }

        [Browsable(false)]
        internal decimal MaxInjectTimeMaximum
        {
            // Named as the upper bound of Maximum IT's NumericCheck. It is edited in ms, with s
            // available as 1000.
            get { return m_instrumentValues.MaxInjectTimeMaximum; }
        }

        [Category("dd-MS²")]
        [DisplayName("Maximum IT")]
        [Generic.DescriptionName("Maximum IT", typeof(HighRiseDescriptions))]
        [Link.PropertyGrids.NumericCheck("1", "MaxInjectTimeMaximum", 0, Units = "ms;s=1000")]
        [Link.PropertyGrids.Lend(typeof(QuanQualFullscanView), ParentCollect = true)]
        public decimal MaxInjectTimeMsMs
        {
            set
            {
                m_parent.MaxInjectTime = value;
            }
            get
            {
                return m_parent.MaxInjectTime;
            }
        }
        
        /// <summary>
        /// Repaint is requested because TopN is derived from the loop count.
        /// </summary>
        [Category("dd-MS²")]
        [DisplayName("Loop count")]
        [Generic.DescriptionName("Loop count", typeof(HighRiseDescriptions))]
        [Link.PropertyGrids.NumericCheck("1", "100", 0)]
        [RefreshProperties(RefreshProperties.Repaint)]
        [Link.PropertyGrids.Lend(typeof(QuanQualFullscanView), ParentCollect = true)]
        public int Loop_CountMsMs
        {
            set
            {
                m_parent.Loop_Count = value;
            }
            get
            {
                return m_parent.Loop_Count;
            }
        }
        
        [Browsable(false)]
        internal bool ShowMsxCount { get { return MsxCountMsMs > 1 || m_parent.UserRole == UserRole.Tuning; } }

        [Browsable(false)]
        internal decimal MsxCountMaximum
        {
            get { return m_instrumentValues.MsxCountMaximum; }
        }

        [Category("dd-MS²")]
        [DisplayName("MSX count")]
        [Generic.DescriptionName("MSX count", typeof(HighRiseDescriptions))]
        [Link.PropertyGrids.NumericCheck("1", "MsxCountMaximum", 0)]
        [Link.PropertyGrids.ShowIf("ShowMsxCount")]
        [Link.PropertyGrids.Lend(typeof(QuanQualFullscanView), ParentCollect = true)]
        [RefreshProperties(RefreshProperties.Repaint)]
        public int MsxCountMsMs
        {
            // Repaint is requested (see the attributes) because TopN is derived from the MSX
            // count.
            set
            {
                m_parent.MsxCount = value;
            }
            get
            {
                return m_parent.MsxCount;
            }
        }

        [Category("dd-MS²")]
        [DisplayName("TopN")]
        [Generic.DescriptionName("TopN", typeof(HighRiseDescriptions))]
        [Link.PropertyGrids.Lend(typeof(QuanQualFullscanView), ParentCollect = true)]
        [Link.PropertyGrids.NumericCheck("0", "2000000000", 0)]
        [ReadOnly(true)]
        public int TopN_CountMsMs
        {
            // Writes are ignored. The value is MsxCount times Loop_Count, so 2 and 10 give 20.
            set { }
            get { return m_parent.MsxCount * m_parent.Loop_Count; }
        }

        [Browsable(false)]
        public decimal IsolationWindowMinimum
        {
            // The lower bound is the smaller of the mass range width and the instrument's minimum
            // span, so a very narrow mass range lowers it.
            get { return Math.Min(m_parent.MassRange.Width, m_instrumentValues.IsolationRangeMinimumSpan); }
        }

        [Browsable(false)]
        public decimal IsolationWindowMaximum
        {
            // The upper bound is also capped by the mass range width. For example, a width of 1.2
            // with a larger switching span gives 1.2.
            get { return Math.Min(m_parent.MassRange.Width, m_instrumentValues.IsolationRangeSwitchingSpan); }
        }

        [Category("dd-MS²")]
        [DisplayName("Isolation window")]
        [Generic.DescriptionName("Isolation window", typeof(HighRiseDescriptions))]
        [Link.PropertyGrids.NumericCheck("IsolationWindowMinimum", "IsolationWindowMaximum", 1, Units = "m/z")]
        [Link.PropertyGrids.Lend(typeof(QuanQualFullscanView), ParentCollect = true)]
        [RefreshProperties(RefreshProperties.Repaint)]
        public decimal IsolationWindowMsMs
        {
            set
            {
                // The isolation window value is stored as the End of the parent's IsolationRange.
                m_parent.IsolationRange.End = value;
            }
            get
            {
                return m_parent.IsolationRange.End;
            }
        }

        [Browsable(false)]
        public decimal IsolationOffsetMinimum
        {
            // The offset range is symmetric around zero.
            get { return -m_instrumentValues.IsolationOffsetMaximum; }
        }

        [Browsable(false)]
        public decimal IsolationOffsetMaximum
        {
            get { return m_instrumentValues.IsolationOffsetMaximum; }
        }

        [Browsable(false)]
        private bool ShowIsolationOffset { get { return IsolationOffsetMsMs != 0m || m_parent.UserRole == UserRole.Tuning; } }
        [Category("dd-MS²")]
        [DisplayName("Isolation offset")]
        [Generic.DescriptionName("Isolation offset", typeof(HighRiseDescriptions))]
        [Link.PropertyGrids.NumericCheck("IsolationOffsetMinimum", "IsolationOffsetMaximum", 1, Units = "m/z")]
        [Link.PropertyGrids.ShowIf("ShowIsolationOffset")]
        [Link.PropertyGrids.Lend(typeof(QuanQualFullscanView), ParentCollect = true)]
        public decimal IsolationOffsetMsMs
        {
            set
            {
                m_parent.IsolationOffset = value;
            }
            get
            {
                return m_parent.IsolationOffset;
            }
        }

        [Browsable(false)]
        public decimal DdFirstMassMinimum
        {
            get { return m_instrumentValues.DdFirstMassMinimum; }
        }

        [Browsable(false)]
        public decimal DdFirstMassMaximum
        {
            // The fixed first mass can never exceed the end of the parent's mass range.
            get { return Math.Min(m_parent.MassRange.End, m_instrumentValues.DdFirstMassMaximum); }
        }

        [Category("dd-MS²")]
        [DisplayName("Fixed first mass")]
        [Generic.DescriptionName("Fixed first mass", typeof(HighRiseDescriptions))]
        [Link.PropertyGrids.NumericCheck("DdFirstMassMinimum", "DdFirstMassMaximum", 1, Units = "m/z",
            Substitutes = "―=0;=0;dynamic first mass=0")]
        [Link.PropertyGrids.Lend(typeof(QuanQualFullscanView), ParentCollect = true)]
        public decimal DdFirstMassMsMs
        {
            set
            {
                m_parent.DdFirstMass = value;
            }
            get
            {
                return m_parent.DdFirstMass;
            }
        }
        [Browsable(false)]
        internal decimal DefaultValueHcd { get { return QuanQualMsMs.DefaultNce; } }

        [Category("dd-MS²")]
        [DisplayName("(N)CE / stepped (N)CE")]
        [Generic.DescriptionName("(N)CE / stepped (N)CE", typeof(HighRiseDescriptions))]
        [Link.PropertyGrids.Lend(typeof(QuanQualFullscanView), ParentCollect = true)]
        [RefreshProperties(RefreshProperties.Repaint)]
        [Link.PropertyGrids.DefaultValueFor(typeof(decimal), "DefaultValueHcd", Indirect = true)]
        [Editor(typeof(CollisionEnergyEditor), typeof(UITypeEditor))]
        [Editor(typeof(Editors.CollisionEnergyConverter), typeof(TypeConverter))]
        public Generic.CollisionEnergies HcdEnergyMsMs
        {
            set { m_parent.HcdEnergies = value; }
            get { return m_parent.HcdEnergies; }
        }

        [Browsable(false)]
        public int MinimumAgcTargetMinimum
        {
            get { return m_instrumentValues.MinimumAgcTargetMinimum; }
        }

        [Browsable(false)]
        public int MinimumAgcTargetMaximum
        {
            // The upper bound is the current AGC target, so the minimum AGC target cannot be set
            // above it.
            get { return m_parent.AgcTarget; }
        }

        [Category("dd Settings")]
        [DisplayName("Minimum AGC target")]
        [Generic.DescriptionName("Minimum AGC target")]
        [Link.PropertyGrids.Lend(typeof(QuanQualFullscanView), ParentCollect = true)]
        [Link.PropertyGrids.NumericCheck("MinimumAgcTargetMinimum", "MinimumAgcTargetMaximum", 2, Format="e+")]
        [RefreshProperties(RefreshProperties.Repaint)]
        public int MinimumAgcTarget
        {
            set
            {
                m_parent.MinimumAgcTarget = value;
            }
            get
            {
                return m_parent.MinimumAgcTarget;
            }
        }

        [Browsable(false)]
        public decimal IntensityThresholdMaximum
        {
            // No practical upper limit is placed on the threshold.
            get { return decimal.MaxValue; }
        }

        [Category("dd Settings")]
        [DisplayName("Intensity threshold")]
        [Generic.DescriptionName("Intensity threshold", typeof(HighRiseDescriptions))]
        [Link.PropertyGrids.Lend(typeof(QuanQualFullscanView), ParentCollect = true)]
        [Link.PropertyGrids.NumericCheck("-1", "IntensityThresholdMaximum", 1, Format = "e+", MinimumSubstitutes = "auto")]
        [ReadOnly(true)]
        public decimal IntensityThreshold
        {
            get
            {
                // The threshold is underfill percent / 100 * AGC target / maximum IT * 1000.
                // Because IT is in ms, the factor 1000 gives a per-second figure. For example, 1%,
                // 1e6 and 100 ms give 0.01 * 1e6 / 100 * 1000 = 100000.
                decimal pct = m_parent.UnderfillRatio;
                decimal agc = AgcTargetMsMs;
                decimal it = MaxInjectTimeMsMs;
                if (pct <= 0 || it <= 0)
                {
                    // An underfill of 0 gives 0. Otherwise a non-positive underfill or IT gives
                    // -1, which the NumericCheck minimum substitute shows as "auto".
                    return pct == 0 ? 0 : -1;
                }
                return (pct / 100 * agc / it * 1000);
            }
        }

        [Category("dd Settings")]
        [DisplayName("Apex trigger")]
        [Generic.DescriptionName("Apex trigger", typeof(HighRiseDescriptions))]
        [Link.PropertyGrids.Lend(typeof(QuanQualFullscanView), ParentCollect = true)]
        public Link.PropertyGrids.IUiRange LcHoldoff
        {
            set { m_parent.LcHoldoff.Set(value); }
            // Uses the apex-trigger presenter, whose units and "―" names were set up in the
            // constructor.
            get { return m_lcHoldoffTimeFactory.CreateFrom(m_parent.LcHoldoff); }
        }

        [Category("dd Settings")]
        [DisplayName("Exclude isotopes")]
        [Generic.DescriptionName("Exclude isotopes", typeof(HighRiseDescriptions))]
        [Link.PropertyGrids.Lend(typeof(QuanQualFullscanView), ParentCollect = true)]
        [Link.PropertyGrids.NumericSelection("0", "―")]
        [Link.PropertyGrids.NumericSelection("1", "on")]
        public int ExcludeIsotopes
        {
            set { m_parent.ExcludeIsotopes = value; }
            get { return m_parent.ExcludeIsotopes; }
        }

        [Browsable(false)]
        public decimal DynamicExclusionMaximum
        {
            get { return m_instrumentValues.DynamicExclusionMaximum; }
        }

        [Browsable(false)]
        public decimal DynamicExclusionMinimum
        {
            // Unlike the maximum, the lower bound comes from the parent action rather than from
            // the instrument values.
            get { return m_parent.DynamicExclusionMinimum; }
        }

        [Browsable(false)]
        public decimal DynamicExclusionMinimumIncrement
        {
            get { return m_instrumentValues.DynamicExclusionEpsilon; }
        }

        [Category("dd Settings")]
        [DisplayName("Dynamic exclusion")]
        [Generic.DescriptionName("Dynamic exclusion", typeof(HighRiseDescriptions))]
        [Link.PropertyGrids.Lend(typeof(QuanQualFullscanView), ParentCollect = true)]
        [Link.PropertyGrids.NumericCheck("DynamicExclusionMinimum", "DynamicExclusionMaximum", 1, "1", "DynamicExclusionMinimumIncrement",
            Units = "s", Substitutes = "―=0;=0")]
        public decimal DynamicExclusion
        {
            set { m_parent.DynamicExclusion = value; }
            get { return m_parent.DynamicExclusion; }
        }

        public override void Inform(Generic.Reporter.Reporter reporter)
        {
            // Calling Inform on this view always throws NotImplementedException.
            throw new NotImplementedException("This class should not have the need to implement this functionality.");
        }

        [Browsable(false)]
        public override PrometheusAction Node
        {
            // The node behind this view is the edited QuanQualMsMs action.
            get { return m_parent; }
        }
    }
}
