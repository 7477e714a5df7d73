/*
 * Presents a QuanQualFullscan action in a property grid and in method reports. Every visible
 * property reads from and writes to the parent action held in m_parent, while limits come from the
 * parent's InstrumentValues captured at construction. Attributes drive the grid: ShowIf names a
 * member that decides whether a row appears, NumericCheck takes bounds from literals or from
 * members named as strings, and RefreshProperties makes the grid re-read rows whose visibility or
 * limits depend on the edited value. Inform writes the same properties to a Reporter, and when the
 * first child is a QuanQualMsMs it appends that child's MS² and dd settings under their own
 * groups.
 */
using System;
using System.ComponentModel;
using System.Linq;
using Brimerel.MethodEditor.Generic;
using Brimerel.MethodEditor.Generic.Reporter;
using Brimerel.MethodEditor.Link;
using Brimerel.MethodEditor.Link.PropertyGrids;


namespace Brimerel.MethodEditor.HighRise.QuanQual
{
/// <summary>
/// TM and GEN hold the same text, so the runtime and polarity rows fall into one "General"
/// category, followed by SIM, dd-MS² and dd Settings.
/// </summary>
[CategorySort(TM+";"+GEN+";"+SIM+";"+MS2+";"+DD)]
class QuanQualFullscanView : PrometheusActionView
{
    internal const string TM="General";
    internal const string GEN="General";
    internal const string SIM="SIM";
    internal const string MS2="dd-MS²";
    internal const string DD="dd Settings";

    /// <summary>
    /// The action this view edits; every property getter and setter goes through it.
    /// </summary>
    QuanQualFullscan m_parent;

    /// <summary>
    /// Presenters that turn the parent's mass range and runtime into IUiRange values for the grid;
    /// both are built once in the constructor.
    /// </summary>
    IUiRange m_massFactory;
    IUiRange m_timeFactory;

    /// <summary>
    /// Instrument limits taken from the parent at construction; the bound properties below read
    /// from this object on each access.
    /// </summary>
    InstrumentValues m_instrumentValues;


    internal QuanQualFullscanView(QuanQualFullscan parent)
    {
        m_parent = parent;
        m_instrumentValues = m_parent.InstrumentValues;

        // The mass limits are handed over as method references wrapped in ValueProxy rather than
        // as numbers, while the fraction range and ratio maximum are read from the instrument
        // values at this point.
        m_massFactory = new MassRangePresenterWithLowerCutOff(new ValueProxy(MassRangeMinimum), new ValueProxy(MassRangeMaximum),
            new ValueProxy(IsolationRangeMinimumCutOff), new ValueProxy(MinimumRangeWidth), new ValueProxy(LowerStitchedScanMaximum),
            m_instrumentValues.MassRangeFractionsRange, m_instrumentValues.MassRangeRatioMaximum, true);

        // The runtime presenter is bounded by 0 and MethodTimeMaximum, with the unit text "min".
        m_timeFactory = m_parent.Toolbox.CreateTimeRangePresenter(0, m_instrumentValues.MethodTimeMaximum, 2,
            m_instrumentValues.ScanEventTimeMinimumDuration, false, "min", null, null);
    }


    /// <summary>
    /// Browsable(false) keeps these limit helpers out of the grid; they only feed the mass
    /// presenter.
    /// </summary>
    [Browsable(false)]
    decimal MassRangeMinimum()
    {
        return m_instrumentValues.MassRangeMinimum;
    }


    [Browsable(false)]
    decimal MassRangeMaximum()
    {
        return m_instrumentValues.MassRangeMaximum;
    }


    [Browsable(false)]
    decimal IsolationRangeMinimumCutOff()
    {
        return m_instrumentValues.IsolationRangeMinimumCutOff;
    }


    /// <summary>
    /// Smallest scan range width given to the mass presenter: the switching span plus the epsilon
    /// range. For example, a span of 4 and an epsilon of 0.1 give 4.1.
    /// </summary>
    [Browsable(false)]
    decimal MinimumRangeWidth()
    {
        return m_instrumentValues.IsolationRangeSwitchingSpan + m_instrumentValues.MassRangeEpsilonRange;        
    }


    [Browsable(false)]
    decimal LowerStitchedScanMaximum()
    {
        return m_instrumentValues.MassRangeLowerStitchedScanMaximum;
    }


    /// <summary>
    /// Forces the isolation window and offset back inside their current limits. Min(Max(x, lo), hi)
    /// lets the upper bound win if the bounds cross. With a scan width of 0.5, a minimum span of
    /// 0.4 and a switching span of 4, the window limits are 0.4 and 0.5, so an End of 2 becomes
    /// 0.5.
    /// </summary>
    internal void Recheck()
    {

        m_parent.IsolationRange.End = Math.Min(Math.Max(m_parent.IsolationRange.End, IsolationWindowMinimum), IsolationWindowMaximum);
        // The offset is clamped in the opposite order, so here the lower bound wins on a cross.
        // With a maximum of 3, an offset of 5 becomes 3 and -5 becomes -3.
        m_parent.IsolationOffset = Math.Max(Math.Min(m_parent.IsolationOffset, IsolationOffsetMaximum), IsolationOffsetMinimum);
    }


    [Category(TM)]
    [DisplayName("Runtime")]
    [DescriptionName("Runtime", typeof(HighRiseDescriptions))]
    public IUiRange TimeRange
    {
        // Each read builds a new IUiRange from the parent's Runtime; the setter copies the edited
        // range back with Set instead of keeping the object.
        get
        {
            return m_timeFactory.CreateFrom(m_parent.Runtime);
        }

        set
        {
            m_parent.Runtime.Set(value);
        }
    }


    /// <summary>
    /// Gives ShowIf an int to compare with the literals "0" and "1" below. The cast assumes the
    /// toolbox's values are HighRiseValues and throws InvalidCastException otherwise.
    /// </summary>
    [Browsable(false)]
    internal int IonizationModeInt
    {
        get
        {
            return (int)((HighRiseValues)m_parent.Toolbox.InstrumentValues).IonizationModeValue;
        }
    }


    /// <summary>
    /// Shown only when the mode is 0, this row is fixed at Positive and read-only. It shares the
    /// "Polarity" display name with the editable row below, and the two ShowIf conditions never
    /// match the same mode.
    /// </summary>
    [Category(TM)]
    [DisplayName("Polarity")]
    [DescriptionName("Polarity", typeof(HighRiseDescriptions))]
    [Lend(typeof(QuanQualFullscanView), ParentCollect=true)]
    [ShowIf("IonizationModeInt", ShowIfComparison.Equal, "0")]
    [ReadOnly(true)]
    public InstrumentPolarity PolarityPositive
    {
        get
        {
            return InstrumentPolarity.Positive;
        }

    }


    [Category(TM)]
    [DisplayName("Polarity")]
    [DescriptionName("Polarity", typeof(HighRiseDescriptions))]
    [Lend(typeof(QuanQualFullscanView), ParentCollect=true)]
    [ShowIf("IonizationModeInt", ShowIfComparison.Equal, "1")]
    public InstrumentPolarity Polarity
    {
        get
        {
            return m_parent.Polarity;
        }

        set
        {
            m_parent.Polarity = value;
        }
    }


    /// <summary>
    /// A value above 1 always keeps the row visible; at 1 only experts see it.
    /// </summary>
    [Browsable(false)]
    internal bool ShowMicroscans
    {
        get
        {
            return Microscans>1 || m_parent.UserRole == UserRole.Expert;
        }
    }


    [Category(SIM)]
    [DisplayName("Microscans")]
    [DescriptionName("Microscans", typeof(HighRiseDescriptions))]
    [NumericCheck("1", "10", 0)]
    [ShowIf("ShowMicroscans")]
    public int Microscans
    {
        get
        {
            return m_parent.Microscans;
        }

        set
        {
            m_parent.Microscans = value;
        }
    }


    [Category(SIM)]
    [DisplayName("Resolution")]
    [DescriptionName("Resolution", typeof(HighRiseDescriptions))]
    [NumericSelection(15000, "{0:N0}")]
    [NumericSelection(30000, "{0:N0}")]
    [NumericSelection(60000, "{0:N0}")]
    [NumericSelection(120000, "{0:N0}")]
    [NumericSelection(240000, "{0:N0}", If="HasIncreasedResolution")]
    public decimal Resolution
    {
        get
        {
            return m_parent.Resolution;
        }

        // The cast drops any fraction; every offered selection is a whole number.
        set
        {
            m_parent.Resolution = (int)value;
        }
    }


    [Category(SIM)]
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
    public int AgcTarget
    {
        get
        {
            return m_parent.AgcTarget;
        }

        set
        {
            m_parent.AgcTarget = value;
        }
    }


    [Browsable(false)]
    internal decimal MaxInjectTimeMaximum
    {
        get
        {
            return m_instrumentValues.MaxInjectTimeMaximum;
        }
    }


    [Browsable(false)]
    internal decimal MaxInjectTimeMinimum
    {
        get
        {
            return m_parent.MaxInjectTimeMinimum;
        }
    }


    /// <summary>
    /// 0 is offered as "auto", and MinimumSubstitutes lets "auto" stand for the minimum. Limits
    /// come by name from MaxInjectTimeMinimum and MaxInjectTimeMaximum, the latter from the
    /// parent's value.
    /// </summary>
    [Category(SIM)]
    [DisplayName("Maximum IT")]
    [DescriptionName("Maximum IT", typeof(HighRiseDescriptions))]
    [NumericSelection(0, "auto")]
    [NumericSelection(50, "{0:F0} {1}")]
    [NumericSelection(100, "{0:F0} {1}")]
    [NumericSelection(200, "{0:F0} {1}")]
    [NumericCheck("MaxInjectTimeMinimum", "MaxInjectTimeMaximum", 0, Units="ms;s=1000", MinimumSubstitutes="auto;")]
    [Lend(typeof(QuanQualFullscanView), ParentCollect=true)]
    public decimal MaxInjectTime
    {
        get
        {
            return m_parent.MaxInjectTimeAutoGui;
        }

        set
        {
            m_parent.MaxInjectTimeAutoGui = value;
        }
    }


    [Category(SIM)]
    [DisplayName("Loop count")]
    [DescriptionName("Loop count", typeof(HighRiseDescriptions))]
    [NumericCheck("1", "100", 0)]
    [Lend(typeof(QuanQualFullscanView), ParentCollect=true)]
    public int Loop_Count
    {
        get
        {
            return m_parent.Loop_Count;
        }

        set
        {
            m_parent.Loop_Count = value;
        }
    }


    /// <summary>
    /// Same rule as ShowMicroscans: a count above 1 is always shown, and a count of 1 is shown only
    /// to experts.
    /// </summary>
    [Browsable(false)]
    internal bool ShowMsxCount
    {
        get
        {
            return MsxCount>1 || m_parent.UserRole == UserRole.Expert;
        }
    }


    [Browsable(false)]
    internal int MsxCountMaximum
    {
        get
        {
            return m_instrumentValues.MsxCountMaximum;
        }
    }


    /// <summary>
    /// RefreshProperties.All makes the grid re-query every property after an edit. This is needed
    /// because ShowMassRange and ShowMsxCount both depend on this value.
    /// </summary>
    [Category(SIM)]
    [DisplayName("MSX count")]
    [DescriptionName("MSX count", typeof(HighRiseDescriptions))]
    [NumericCheck("1", "MsxCountMaximum", 0)]
    [ShowIf("ShowMsxCount")]
    [RefreshProperties(RefreshProperties.All)]
    public int MsxCount
    {
        get
        {
            return m_parent.MsxCount;
        }

        set
        {
            m_parent.MsxCount = value;
        }
    }


    /// <summary>
    /// Both window limits shrink to the scan range width when that width is smaller. With a minimum
    /// span of 0.4, a width of 10 gives 0.4 and a width of 0.3 gives 0.3.
    /// </summary>
    [Browsable(false)]
    public decimal IsolationWindowMinimum
    {
        get
        {
            return Math.Min(m_instrumentValues.IsolationRangeMinimumSpan, m_parent.MassRange.Width);
        }
    }


    [Browsable(false)]
    public decimal IsolationWindowMaximum
    {
        get
        {
            return Math.Min(m_instrumentValues.IsolationRangeSwitchingSpan, m_parent.MassRange.Width);
        }
    }


    [Category(SIM)]
    [DisplayName("Isolation window")]
    [DescriptionName("Isolation window", typeof(HighRiseDescriptions))]
    [NumericCheck("IsolationWindowMinimum", "IsolationWindowMaximum", 1, Units="m/z")]
    [RefreshProperties(RefreshProperties.Repaint)]
    public decimal IsolationWindow
    {
        // The window is stored as the End of the parent's IsolationRange; its Start is not touched
        // here.
        get
        {
            return m_parent.IsolationRange.End;
        }

        set
        {
            m_parent.IsolationRange.End = value;
        }
    }


    /// <summary>
    /// The offset limits are symmetric about zero, so a maximum of 3 allows -3 to 3.
    /// </summary>
    [Browsable(false)]
    public decimal IsolationOffsetMinimum
    {
        get
        {
            return -m_instrumentValues.IsolationOffsetMaximum;
        }
    }


    [Browsable(false)]
    public decimal IsolationOffsetMaximum
    {
        get
        {
            return m_instrumentValues.IsolationOffsetMaximum;
        }
    }


    /// <summary>
    /// A non-zero offset is shown to any role; a zero offset is shown only to experts.
    /// </summary>
    [Browsable(false)]
    bool ShowIsolationOffset
    {
        get
        {
            return IsolationOffset!=0 || m_parent.UserRole == UserRole.Expert;
        }
    }


    [Category(SIM)]
    [DisplayName("Isolation offset")]
    [DescriptionName("Isolation offset", typeof(HighRiseDescriptions))]
    [NumericCheck("IsolationOffsetMinimum", "IsolationOffsetMaximum", 1, Units="m/z")]
    [ShowIf("ShowIsolationOffset")]
    public decimal IsolationOffset
    {
        get
        {
            return m_parent.IsolationOffset;
        }

        set
        {
            m_parent.IsolationOffset = value;
        }
    }


    /// <summary>
    /// The scan range row appears only when more than one MSX scan is set; the user role plays no
    /// part.
    /// </summary>
    [Browsable(false)]
    internal bool ShowMassRange
    {
        get
        {
            return MsxCount>1;
        }
    }


    /// <summary>
    /// Repaint follows a scan range edit because the isolation window limits depend on
    /// MassRange.Width.
    /// </summary>
    [Category(SIM)]
    [DisplayName("Scan range")]
    [DescriptionName("Scan range", typeof(HighRiseDescriptions))]
    [ShowIf("ShowMassRange")]
    [RefreshProperties(RefreshProperties.Repaint)]
    public IUiRange MassRange
    {
        get
        {
            return m_massFactory.CreateFrom(m_parent.MassRange);
        }

        set
        {
            m_parent.MassRange.Set(value);
        }
    }


    /// <summary>
    /// Writes this view's settings to the reporter in category order: General, SIM, dd-MS² and dd
    /// Settings. The last two groups are written only when the first child's PropertyContent is a
    /// QuanQualMsMsView; with no child or a child of another type they are left out.
    /// </summary>
    public override void Inform(Reporter reporter)
    {
        // Only the first child is considered. FirstOrDefault yields null when there are no
        // children, and the as casts yield null for other types, which leaves msmsView null.
        QuanQualMsMs msms = m_parent.Children.FirstOrDefault() as QuanQualMsMs;
        QuanQualMsMsView msmsView = null;

        if (msms != null)
        {
            msmsView = msms.PropertyContent as QuanQualMsMsView;
        }

        reporter.StackNewGroups(GEN);

        reporter.AddValue("TimeRange", PrometheusElements.Runtime);

        reporter.PopStackNewGroups(GEN);
        // Reports whichever polarity row the grid shows for the current mode: the editable one for
        // CI, the fixed positive one otherwise.
        reporter.AddValue(IonizationModeInt==(int)HighRiseValues.IonizationModeType.CI?"Polarity":"PolarityPositive",
            PrometheusElements.Polarity);

        // The inclusion value, the TopN count and the intensity threshold are left out whenever
        // the reporter supports CFR 21.
        if (msmsView != null && !reporter.SupportsCfr21)
        {
            reporter.AddValue(msms, "Inclusion", PrometheusElements.Inclusion);
        }

        reporter.PopStackNewGroups(SIM);

        reporter.AddValue("Microscans", PrometheusElements.Microscans);
        reporter.AddValue("Resolution", PrometheusElements.Resolution);
        reporter.AddValue("AgcTarget", PrometheusElements.AgcTarget);
        // The limits passed here match the NumericCheck bounds in the grid, so the report shows
        // the same ranges for injection time, MSX count, isolation window and offset.
        reporter.AddValue("MaxInjectTime", PrometheusElements.MaxInjectTime, MaxInjectTimeMinimum, MaxInjectTimeMaximum);
        reporter.AddValue("Loop_Count", PrometheusElements.Loop_Count);
        reporter.AddValue("MsxCount", PrometheusElements.MsxCount, 1, MsxCountMaximum);
        // The isolation window is passed by value together with the End of IsolationRangeBackup,
        // not as an element flag.
        reporter.AddValue(this, "IsolationWindow", m_parent.IsolationRange.End, m_parent.IsolationRangeBackup.End,
            IsolationWindowMinimum, IsolationWindowMaximum);
        reporter.AddValue("IsolationOffset", PrometheusElements.IsolationOffset, IsolationOffsetMinimum, IsolationOffsetMaximum);
        reporter.AddValue("MassRange", PrometheusElements.MassRange);

        if (msmsView != null)
        {
            reporter.PopStackNewGroups(MS2);

            reporter.AddValue(msms, "MicroscansMsMs", PrometheusElements.Microscans);
            reporter.AddValue(msms, "ResolutionMsMs", PrometheusElements.Resolution);
            reporter.AddValue(msms, "AgcTargetMsMs", PrometheusElements.AgcTarget);
            reporter.AddValue(msms, "MaxInjectTimeMsMs", PrometheusElements.MaxInjectTime, MaxInjectTimeMinimum,
                MaxInjectTimeMaximum);
            reporter.AddValue(msms, "Loop_CountMsMs", PrometheusElements.Loop_Count);
            // For MS², bounds that belong to the child come from its own view, such as the MSX
            // count maximum, the isolation limits and the dynamic exclusion maximum.
            reporter.AddValue(msms, "MsxCountMsMs", PrometheusElements.MsxCount, 1, msmsView.MsxCountMaximum);
            if (!reporter.SupportsCfr21)
            {
                reporter.AddValue(msmsView, "TopN_CountMsMs", null, null);
            }
            reporter.AddValue(msmsView, "IsolationWindowMsMs", msms.IsolationRange.End, msms.IsolationRangeBackup.End,
                msmsView.IsolationWindowMinimum, msmsView.IsolationWindowMaximum);
            reporter.AddValue(msmsView, "IsolationOffsetMsMs", PrometheusElements.IsolationOffset,
                msmsView.IsolationOffsetMinimum, msmsView.IsolationOffsetMaximum);
            reporter.AddValue(msms, "DdFirstMassMsMs", PrometheusElements.DdFirstMass);
            reporter.AddValue(msms, "HcdEnergyMsMs", PrometheusElements.HcdEnergy);

            reporter.PopStackNewGroups(DD);
            reporter.AddValue(msmsView, "MinimumAgcTarget", msms.MinimumAgcTarget, msms.MinimumAgcTargetBackup);
            if (!reporter.SupportsCfr21)
            {
                reporter.AddValue(msmsView, "IntensityThreshold", null, null);
            }
            reporter.AddValue(msms, "LcHoldoff", PrometheusElements.LcHoldoff);
            reporter.AddValue(msms, "ExcludeIsotopes", PrometheusElements.ExcludeIsotopes);
            reporter.AddValue(msms, "DynamicExclusion", PrometheusElements.DynamicExclusion, 0, msmsView.DynamicExclusionMaximum);
        }
    }


    /// <summary>
    /// Hidden from the grid; returns the fullscan action this view edits.
    /// </summary>
    [Browsable(false)]
    public override PrometheusAction Node
    {
        get
        {
            return m_parent;
        }
    }

}

}
