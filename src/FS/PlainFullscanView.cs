/*
 * Presents a full-scan action's settings as property-grid rows and as report entries. Each
 * editable property forwards to the PlainFullscan parent, so the parent holds the settings and the
 * view keeps only the parent, a reference to its instrument values, and two range presenter
 * factories. Instrument limits reach the grid through hidden accessor methods and properties,
 * which the constructor and the NumericCheck attributes refer to. Category, ShowIf and
 * NumericSelection attributes decide where a row appears, when it is visible and which values it
 * offers. Inform writes the same properties to a reporter, grouped under the General and Full MS
 * categories.
 */
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using Brimerel.MethodEditor.Generic;
using Brimerel.MethodEditor.Generic.Reporter;
using Brimerel.MethodEditor.Link.PropertyGrids;

namespace Brimerel.MethodEditor.HighRise.FS
{
    /// <summary>
    ///   IMethodEditorUserControl implementation for the full scan user interface.
    /// </summary>
    [CategorySortAttribute(TM + ";" + GEN + ";" + FS)]
    [SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling", 
                                                  Justification = "Foresighted code generation")]
    internal class PlainFullscanView : PrometheusActionView
    {
        /// <summary>
        /// TM and GEN hold the same text, so both name the single "General" category in the
        /// CategorySort order.
        /// </summary>
        private const string TM = "General";
        private const string GEN = "General";
        private const string FS = "Full MS";

        /// <summary>
        /// The action being edited; every public property below reads from and writes to it.
        /// </summary>
        private PlainFullscan m_parent;
        private IUiRange m_massFactory;
        private IUiRange m_timeFactory;
        private InstrumentValues m_instrumentValues;

        /// <summary>
        ///   Initializes a new instance of the <see cref = "PlainFullscanView" /> class.
        /// </summary>
        /// <param name = "parent">The parent.</param>
        internal PlainFullscanView(PlainFullscan parent)
        {
            m_parent = parent;
            // The reference is taken once, so every limit read later by this view comes from this
            // object.
            m_instrumentValues = m_parent.InstrumentValues;

            // The mass range factory presenter - to create a distinct IRangePresenter for each range.
            m_massFactory = new MassRangePresenterWithLowerCutOff(
                new ValueProxy(MassRangeMinimum), new ValueProxy(MassRangeMaximum),
                new ValueProxy(IsolationRangeMinimumCutOff), 
                new ValueProxy(MinimumRangeWidth), 
                new ValueProxy(LowerStitchedScanMaximum),
                m_instrumentValues.MassRangeFractionsRange, 
                m_instrumentValues.MassRangeRatioMaximum, true);
            // Time ranges start at zero and are bounded above by the method time maximum, with
            // "min" as the unit label.
            m_timeFactory = m_parent.Toolbox.CreateTimeRangePresenter(0, m_instrumentValues.MethodTimeMaximum,
                2, m_instrumentValues.ScanEventTimeMinimumDuration, false, "min");
        }

        #region Accessor stuff

        /// <summary>
        /// The accessor methods are hidden from the grid; the constructor passes them by name into
        /// ValueProxy so the mass range presenter can obtain its limits from the instrument values.
        /// </summary>
        [Browsable(false)]
        private decimal MassRangeMinimum()
        {
            return m_instrumentValues.MassRangeMinimum;
        }

        [Browsable(false)]
        private decimal MassRangeMaximum()
        {
            return m_instrumentValues.MassRangeMaximum;
        }

        [Browsable(false)]
        private decimal IsolationRangeMinimumCutOff()
        {
            return m_instrumentValues.IsolationRangeMinimumCutOff;
        }

        [Browsable(false)]
        private decimal MinimumRangeWidth()
        {
            // Supplies the isolation minimum span as the smallest width a mass range may have.
            return m_instrumentValues.IsolationRangeMinimumSpan;
        }

        [Browsable(false)]
        private decimal LowerStitchedScanMaximum()
        {
            // Supplies the upper bound for the lower stitched scan to the mass range presenter.
            return m_instrumentValues.MassRangeLowerStitchedScanMaximum;
        }

        #endregion

        #region General

        /// <summary>
        ///   Get or set the time range.
        /// </summary>
        [Category(GEN)]
        [DisplayName("Runtime")]
        [DescriptionName("Runtime", typeof(HighRiseDescriptions))]
        [Lend(typeof(PlainFullscanView), ParentCollect = true)]
        public IUiRange TimeRange
        {
            // Each read builds a new presenter around the parent's Runtime; the setter copies the
            // edited range into that existing object with Set instead of replacing it.
            get { return m_timeFactory.CreateFrom(m_parent.Runtime); }
            set { m_parent.Runtime.Set(value); }
        }
        
        [Browsable(false)]
        internal int IonizationModeInt
        {
            // The toolbox's instrument values must be HighRiseValues, or the cast throws. The
            // integer form lets ShowIf compare against "0" and "1" to choose between the two
            // polarity rows.
            get { return (int)((HighRiseValues)m_parent.Toolbox.InstrumentValues).IonizationModeValue; }
        }

        /// <summary>
        ///   Gets polarity positive.
        /// </summary>
        [Category(GEN)]
        [DisplayName("Polarity")]
        [DescriptionName("Polarity", typeof(HighRiseDescriptions))]
        [Lend(typeof(PlainFullscanView), ParentCollect = true)]
        [ShowIf("IonizationModeInt", ShowIfComparison.EqualTo, "0")]
        [ReadOnly(true)]
        public InstrumentPolarity PolarityPositive
        {
            // Always reports Positive and never reads the parent's polarity; the row is read-only
            // and appears only when the mode is 0.
            [SuppressMessage("Microsoft.Performance", "CA1822:MarkMembersAsStatic", 
                Justification="Derived code generation")]
            get { return InstrumentPolarity.Positive; }
        }

        /// <summary>
        ///   Get or set polarity.
        /// </summary>
        [Category(GEN)]
        [DisplayName("Polarity")]
        [DescriptionName("Polarity", typeof(HighRiseDescriptions))]
        [Lend(typeof(PlainFullscanView), ParentCollect = true)]
        [ShowIf("IonizationModeInt", ShowIfComparison.EqualTo, "1")]
        public InstrumentPolarity Polarity
        {
            // The editable polarity row, shown when the mode is 1, reads and writes the parent's
            // own value.
            get { return m_parent.Polarity; }
            set { m_parent.Polarity = value; }
        }

        #endregion

        #region Full Scan

        [Browsable(false)]
        internal bool ShowMicroscans
        {
            // Visible for service users or when more than one microscan is set; with Microscans at
            // 1 and any other role the row is hidden.
            get { return (1 < Microscans) || (m_parent.UserRole == UserRole.Service); }
        }

        /// <summary>
        ///   Get or set the microscans.
        /// </summary>
        [Category(FS)]
        [DisplayName("Microscans")]
        [DescriptionName("Microscans", typeof(HighRiseDescriptions))]
        [NumericCheck("1", "10", 0)]
        [ShowIf("ShowMicroscans")]
        [Lend(typeof(PlainFullscanView), ParentCollect = true)]
        public int Microscans
        {
            // NumericCheck limits input to whole numbers from 1 to 10.
            get { return m_parent.Microscans; }
            set { m_parent.Microscans = value; }
        }

        /// <summary>
        ///   Get or set the resolution.
        /// </summary>
        [Category(FS)]
        [DisplayName("Resolution")]
        [DescriptionName("Resolution", typeof(HighRiseDescriptions))]
        [NumericSelection(7500, "{0:N0}")]
        [NumericSelection(15000, "{0:N0}")]
        [NumericSelection(30000, "{0:N0}")]
        [NumericSelection(60000, "{0:N0}")]
        [NumericSelection(120000, "{0:N0}")]
        [NumericSelection(240000, "{0:N0}", If = "HasIncreasedResolution")]
        [Lend(typeof(PlainFullscanView), ParentCollect = true)]
        public decimal Resolution
        {
            get { return m_parent.Resolution; }
            // The grid works in decimal but the parent stores an int, so the setter truncates;
            // every offered selection is a whole number, so none is lost.
            set { m_parent.Resolution = (int)value; }
        }

        /// <summary>
        ///   Get or set the agc target.
        /// </summary>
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
        [Lend(typeof(PlainFullscanView), ParentCollect = true)]
        public int AgcTarget
        {
            get { return m_parent.AgcTarget; }
            // Offered values range from 20000 to 5000000 and are shown in exponent form, for
            // example 50000 as 5e4.
            set { m_parent.AgcTarget = value; }
        }

        [Browsable(false)]
        internal decimal MaxInjectTimeMaximum
        {
            // Upper bound for the Maximum IT check, taken from the instrument limits.
            get { return m_instrumentValues.MaxInjectTimeMaximum; }
        }

        [Browsable(false)]
        internal decimal MaxInjectTimeMinimum
        {
            // Lower bound for the Maximum IT check, taken from the parent rather than from the
            // instrument limits.
            get { return m_parent.MaxInjectTimeMinimum; }
        }

        /// <summary>
        ///   Gets or sets the auto gain control max inject time.
        /// </summary>
        [Category(FS)]
        [DisplayName("Maximum IT")]
        [DescriptionName("Maximum IT", typeof(HighRiseDescriptions))]
        [NumericSelection(0, "auto")]
        [NumericSelection(50, "{0:F0} {1}")]
        [NumericSelection(100, "{0:F0} {1}")]
        [NumericSelection(200, "{0:F0} {1}")]
        [NumericCheck("MaxInjectTimeMinimum", "MaxInjectTimeMaximum", 0, Units = "ms;s=1000",
                      MinimumSubstitutes="auto;")]
        [Lend(typeof(PlainFullscanView), ParentCollect = true)]
        public decimal MaxInjectTime
        {
            [SuppressMessage("Microsoft.Usage", "CA2233:OperationsShouldNotOverflow",
                MessageId = "-1", Justification = "Time is capped.")]
            get { return m_parent.MaxInjectTimeAutoGui; }
            // A value of 0 is displayed as "auto", and the check's minimum substitute maps "auto"
            // to the minimum, so auto stays a legal entry.
            set { m_parent.MaxInjectTimeAutoGui = value; }
        }

        /// <summary>
        ///   Gets or sets the mass range.
        /// </summary>
        [Category(FS)]
        [DisplayName("Scan range")]
        [DescriptionName("Scan range", typeof(HighRiseDescriptions))]
        public IUiRange MassRange
        {
            // Follows the TimeRange pattern: a fresh presenter on each read, and Set copies the
            // edit into the parent's range.
            get { return m_massFactory.CreateFrom(m_parent.MassRange); }
            set { m_parent.MassRange.Set(value); }
        }

        /// <summary>
        ///   Determines whether to show the input field.
        /// </summary>
        [Browsable(false)]
        internal bool ShowSpectrumDataType
        {
            // Hidden for non-service users while the value equals the instrument default; once it
            // differs, the row stays visible so it can be set back.
            get { return m_parent.UserRole == UserRole.Service ||
                !(SpectrumDataType == m_instrumentValues.SpectrumDataTypeDefault); }
        }

        /// <summary>
        ///   Gets or sets the data type of the spectrum packet received from the instrument.
        /// </summary>
        [Category(FS)]
        [DisplayName("Spectrum data type")]
        [DescriptionName("Spectrum data type", typeof(HighRiseDescriptions))]
        [Lend(typeof(PlainFullscanView), ParentCollect = true)]
        [ShowIf("ShowSpectrumDataType")]
        public SpectrumDataType SpectrumDataType
        {
            get { return m_parent.SpectrumDataType; }
            set { m_parent.SpectrumDataType = value; }
        }

        #endregion

        #region IMethodEditorUserControl members

        /// <summary>
        ///   Gets reported.
        /// </summary>
        /// <param name = "reporter">The reporter object.</param>
        public override void Inform(Reporter reporter)
        {
            // Wraps the runtime entry in the General group so it is reported under that heading.
            reporter.StackNewGroups(GEN);
            reporter.AddValue("TimeRange", PrometheusElements.Runtime);
            reporter.PopStackNewGroups(GEN);

            // Reports whichever polarity property matches the row the grid shows for the current
            // ionization mode: the editable Polarity in CI mode, otherwise the fixed
            // PolarityPositive.
            reporter.AddValue(IonizationModeInt == (int)HighRiseValues.IonizationModeType.CI ? "Polarity" : "PolarityPositive", PrometheusElements.Polarity);

            reporter.PopStackNewGroups(FS);
            reporter.AddValue("Microscans", PrometheusElements.Microscans);
            reporter.AddValue("Resolution", PrometheusElements.Resolution);
            reporter.AddValue("AgcTarget", PrometheusElements.AgcTarget);
            // Maximum IT is reported together with its minimum and maximum limits.
            reporter.AddValue("MaxInjectTime", PrometheusElements.MaxInjectTime, 
                MaxInjectTimeMinimum, MaxInjectTimeMaximum);
            reporter.AddValue("MassRange", PrometheusElements.MassRange);
            reporter.AddValue("SpectrumDataType", PrometheusElements.SpectrumDataType);
        }

        #endregion

        #region IMethodEditorLinkNode Members

        [Browsable(false)]
        public override PrometheusAction Node
        {
            // Links the view to the action it edits by returning the parent as the node.
            get { return m_parent; }
        }

        #endregion
    }
}
