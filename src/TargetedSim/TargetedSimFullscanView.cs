/*
 * Presents a targeted SIM node's settings as property grid entries and lists them for reports.
 * Every property reads from and writes to the parent node, so the view keeps no values of its own
 * beyond two range presenters built in the constructor. Recheck clamps the isolation window and
 * offset into limits that follow the current scan range width. The node calls Recheck after a mass
 * or isolation range change and after deserialization. Inform walks the same properties in group
 * order.
 */
using System;
using System.ComponentModel;
using Brimerel.MethodEditor.Generic;
using Brimerel.MethodEditor.Generic.Reporter;
using Brimerel.MethodEditor.Link.PropertyGrids;

namespace Brimerel.MethodEditor.HighRise.TargetedSim
{
	/// <summary>
	/// The view for <see cref="TargetedSimFullscan"/>.
	/// </summary>
	[CategorySort(TM + ";" + GEN + ";" + SIM)]
	internal class TargetedSimFullscanView : PrometheusActionView
	{
		#region Fields
		/// <summary>
		/// TM and GEN hold the same text, so the runtime, polarity and inclusion entries all fall
		/// into one General category, which the attribute above sorts ahead of SIM.
		/// </summary>
		private const string TM = "General";
		private const string GEN = "General";
		private const string SIM = "SIM";

		private readonly TargetedSimFullscan m_parent;
		/// <summary>
		/// Built once; each read of MassRange asks it for a new presenter over the node's current
		/// mass range.
		/// </summary>
		private readonly IUiRange m_massFactory;

		/// <summary>
		/// Presenter for Runtime, spanning 0 to the instrument's method time maximum in minutes,
		/// with the scan event minimum duration also passed.
		/// </summary>
		private readonly IUiRange m_timeFactory;
		private readonly InstrumentValues m_instrumentValues;

		#endregion Fields

		#region Constructor

		internal TargetedSimFullscanView(TargetedSimFullscan parent)
		{
			m_parent = parent;
			// This must be set before the presenters are created: the time presenter reads it at
			// once, and the methods handed to the mass presenter read it whenever they are called.
			m_instrumentValues = m_parent.InstrumentValues;
			// The five limits are methods of this view wrapped in ValueProxy, each returning an
			// instrument value; only MinimumRangeWidth combines two.
			m_massFactory = new MassRangePresenterWithLowerCutOff(
				new ValueProxy(MassRangeMinimum),
				new ValueProxy(MassRangeMaximum),
				new ValueProxy(IsolationRangeMinimumCutOff),
				new ValueProxy(MinimumRangeWidth),
				new ValueProxy(LowerStitchedScanMaximum),
				m_instrumentValues.MassRangeFractionsRange,
				m_instrumentValues.MassRangeRatioMaximum, true);
			m_timeFactory = m_parent.Toolbox.CreateTimeRangePresenter(0, m_instrumentValues.MethodTimeMaximum,
				2, m_instrumentValues.ScanEventTimeMinimumDuration, false, @"min", null, null);
		}

		#endregion Constructor

		#region Dynamic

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
			// Sum of the switching span and the range epsilon; for example, a span of 20 and an
			// epsilon of 0.5 give 20.5.
			return m_instrumentValues.IsolationRangeSwitchingSpan + m_instrumentValues.MassRangeEpsilonRange;
		}

		[Browsable(false)]
		private decimal LowerStitchedScanMaximum()
		{
			return m_instrumentValues.MassRangeLowerStitchedScanMaximum;
		}

		#endregion Dynamic

		/// <summary>
		/// Pulls the isolation window into [IsolationWindowMinimum, IsolationWindowMaximum] and the
		/// offset into ±IsolationOffsetMaximum, then writes both back to the node. For example,
		/// with a scan range 1.2 wide, a minimum span of 0.4 and a switching span of 20, the limits
		/// are 0.4 and 1.2, so a window of 5 becomes 1.2. Math.Min is applied to the window last,
		/// so the maximum wins if the minimum exceeds it.
		/// </summary>
		internal void Recheck()
		{
			m_parent.IsolationRange.End = Math.Min(Math.Max(m_parent.IsolationRange.End, IsolationWindowMinimum), IsolationWindowMaximum);
			m_parent.IsolationOffset = Math.Max(Math.Min(m_parent.IsolationOffset, IsolationOffsetMaximum), IsolationOffsetMinimum);
		}

		#region Properties

		#region General

		/// <summary>
		/// Gets or sets the time.
		/// </summary>
		/// <value>
		/// The time.
		/// </value>
		[Category(TM)]
		[DisplayName("Runtime")]
		[DescriptionName("Runtime", typeof(HighRiseDescriptions))]
		public IUiRange TimeRange
		{
			// Each read wraps the node's Runtime in a fresh presenter; a write copies the edited
			// range back through Set.
			get { return m_timeFactory.CreateFrom(m_parent.Runtime); }
			set { m_parent.Runtime.Set(value); }
		}

		/// <summary>
		/// Casts the toolbox's instrument values to HighRiseValues, which throws if they are of
		/// another type. The integer form lets the ShowIf attributes below compare the mode with
		/// "0" and "1".
		/// </summary>
		[Browsable(false)]
		internal int IonizationModeInt
		{
			get { return (int)((HighRiseValues)m_parent.Toolbox.InstrumentValues).IonizationModeValue; }
		}

		/// <summary>
		/// Two entries share the Polarity name: mode 0 shows this fixed, read-only positive value,
		/// and mode 1 shows the editable one below, so only one of them is visible at a time.
		/// </summary>
		[Category(TM)]
		[DisplayName("Polarity")]
		[DescriptionName("Polarity", typeof(HighRiseDescriptions))]
		[Lend(typeof(TargetedSimFullscanView), ParentCollect = true)]
		[ShowIf("IonizationModeInt", ShowIfComparison.Equal, "0")]
		[ReadOnly(true)]
		public InstrumentPolarity PolarityPositive
		{
			get { return InstrumentPolarity.Positive; }
		}

		[Category(TM)]
		[DisplayName("Polarity")]
		[DescriptionName("Polarity", typeof(HighRiseDescriptions))]
		[Lend(typeof(TargetedSimFullscanView), ParentCollect = true)]
		[ShowIf("IonizationModeInt", ShowIfComparison.Equal, "1")]
		public InstrumentPolarity Polarity
		{
			get { return m_parent.Polarity; }
			set { m_parent.Polarity = value; }
		}

		/// <summary>
		/// Read-only in the grid; 0 is shown as a dash and 1, the value the node's New sets, as on.
		/// </summary>
		[Category(TM)]
		[DisplayName("Inclusion")]
		[DescriptionName("Inclusion", typeof(HighRiseDescriptions))]
		[NumericSelection("0", "―")]
		[NumericSelection("1", "on")]
		[ReadOnly(true)]
		public int Inclusion 
		{
			get { return m_parent.Inclusion; }
			set { m_parent.Inclusion = value; }
		}

		#endregion General

		#region SIM

		/// <summary>
		/// Microscans stays hidden at its default of one unless the user role is Expert.
		/// </summary>
		[Browsable(false)]
		internal bool ShowMicroscans
		{
			get { return Microscans > 1 || m_parent.UserRole == UserRole.Expert; }
		}

		[Category(SIM)]
		[DisplayName("Microscans")]
		[DescriptionName("Microscans", typeof(HighRiseDescriptions))]
		[NumericCheck("1", "10")]
		[ShowIf("ShowMicroscans")]
		public int Microscans
		{
			get { return m_parent.Microscans; }
			set { m_parent.Microscans = value; }
		}

		[Category(SIM)]
		[DisplayName("Resolution")]
		[DescriptionName("Resolution", typeof(HighRiseDescriptions))]
		[NumericSelection(7500, "{0:N0}")]
		[NumericSelection(15000, "{0:N0}")]
		[NumericSelection(30000, "{0:N0}")]
		[NumericSelection(60000, "{0:N0}")]
		[NumericSelection(120000, "{0:N0}")]
		[NumericSelection(240000, "{0:N0}", If = "HasIncreasedResolution")]
		public decimal Resolution
		{
			get { return m_parent.Resolution; }
			// The decimal from the grid is cast to int, which drops any fraction; the 240000
			// choice depends on HasIncreasedResolution.
			set { m_parent.Resolution = (int)value; }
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
			get { return m_parent.AgcTarget; }
			set { m_parent.AgcTarget = value; }
		}

		[Browsable(false)]
		internal decimal MaxInjectTimeMaximum
		{ get { return m_instrumentValues.MaxInjectTimeMaximum; } }

		/// <summary>
		/// Comes from the node, which subtracts the instrument epsilon from the minimum; for
		/// example, a minimum of 1 and an epsilon of 0.01 let the check accept 0.99 and above.
		/// </summary>
		[Browsable(false)]
		internal decimal MaxInjectTimeMinimum
		{
			get { return m_parent.MaxInjectTimeMinimum; }
		}

		[Category(SIM)]
		[DisplayName("Maximum IT")]
		[DescriptionName("Maximum IT", typeof(HighRiseDescriptions))]
		[NumericSelection(0, "auto")]
		[NumericSelection(50, "{0:F0} {1}")]
		[NumericSelection(100, "{0:F0} {1}")]
		[NumericSelection(200, "{0:F0} {1}")]
		[NumericCheck(nameof(MaxInjectTimeMinimum), nameof(MaxInjectTimeMaximum), Units = "ms;s=1000", MinimumSubstitutes = "auto;")]
		[Lend(typeof(TargetedSimFullscanView), ParentCollect = true)]
		public decimal MaxInjectTime
		{
			// Binds to MaxInjectTimeAutoGui, not to the node's MaxInjectTime, which maps to
			// MaxInjectTimeAuto. A value of 0 is shown as auto.
			get { return m_parent.MaxInjectTimeAutoGui; }
			set { m_parent.MaxInjectTimeAutoGui = value; }
		}

		[Browsable(false)]
		internal bool ShowMsxCount
		{
			get { return MsxCount > 1 || m_parent.UserRole == UserRole.Expert; }
		}

		[Browsable(false)]
		internal int MsxCountMaximum
		{
			get { return m_instrumentValues.MsxCountMaximum; }
		}

		/// <summary>
		/// Refreshes every property because the count decides whether Scan range is shown.
		/// </summary>
		[Category(SIM)]
		[DisplayName("MSX count")]
		[DescriptionName("MSX count", typeof(HighRiseDescriptions))]
		[NumericCheck("1", nameof(MsxCountMaximum))]
		[RefreshProperties(RefreshProperties.All)]
		[ShowIf("ShowMsxCount")]
		public int MsxCount
		{
			get { return m_parent.MsxCount; }
			set { m_parent.MsxCount = value; }
		}

		/// <summary>
		/// Never larger than the scan range width: a range 1.2 wide with a minimum span of 0.4
		/// gives 0.4, while a range 0.3 wide gives 0.3.
		/// </summary>
		[Browsable(false)]
		public decimal IsolationWindowMinimum
		{
			get { return Math.Min(m_parent.MassRange.Width, m_instrumentValues.IsolationRangeMinimumSpan); }
		}

		[Browsable(false)]
		public decimal IsolationWindowMaximum
		{
			get { return Math.Min(m_parent.MassRange.Width, m_instrumentValues.IsolationRangeSwitchingSpan); }
		}
		/// <summary>
		/// Edits only IsolationRange.End; the node sets Start to the instrument's dummy width in
		/// New and on deserialization.
		/// </summary>
		[Category(SIM)]
		[DisplayName("Isolation window")]
		[DescriptionName("Isolation window", typeof(HighRiseDescriptions))]
		[NumericCheck(nameof(IsolationWindowMinimum), nameof(IsolationWindowMaximum), 1, Units = "m/z")]
		[RefreshProperties(RefreshProperties.Repaint)]
		public decimal IsolationWindow 
		{
			get { return m_parent.IsolationRange.End; }
			set { m_parent.IsolationRange.End = value; }
		}

		[Browsable(false)]
		public decimal IsolationOffsetMinimum
		{
			get { return -m_instrumentValues.IsolationOffsetMaximum; }
		}

		[Browsable(false)]
		public decimal IsolationOffsetMaximum
		{
			get { return m_instrumentValues.IsolationOffsetMaximum; }
		}

		/// <summary>
		/// Hidden while the offset is zero unless the user role is Expert.
		/// </summary>
		[Browsable(false)]
		private bool ShowIsolationOffset
		{
			get { return IsolationOffset != 0 || m_parent.UserRole == UserRole.Expert; }
		}

		[Category(SIM)]
		[DisplayName("Isolation offset")]
		[DescriptionName("Isolation offset", typeof(HighRiseDescriptions))]
		[NumericCheck(nameof(IsolationOffsetMinimum), nameof(IsolationOffsetMaximum), 1, Units = "m/z")]
		[ShowIf("ShowIsolationOffset")]
		public decimal IsolationOffset
		{
			get { return m_parent.IsolationOffset; }
			set { m_parent.IsolationOffset = value; }
		}

		[Browsable(false)]
		internal bool ShowMassRange
		{
			get { return MsxCount > 1; }
		}

		[Category(SIM)]
		[DisplayName("Scan range")]
		[DescriptionName("Scan range", typeof(HighRiseDescriptions))]
		[ShowIf("ShowMassRange")]
		[RefreshProperties(RefreshProperties.Repaint)]
		public IUiRange MassRange
		{
			get { return m_massFactory.CreateFrom(m_parent.MassRange); }
			set
			{
				m_parent.MassRange.Set(value);
			}
		}

		#endregion SIM
		#endregion Properties

		#region Informant

		/// <summary>
		/// Adds the runtime inside the TM group, then the polarity entry that matches the
		/// ionization mode, chosen by comparing with the CI value. Inclusion is left out when the
		/// reporter supports Cfr21. The isolation window is reported with its current and backup
		/// end and its limits, not by element flag.
		/// </summary>
		public override void Inform(Reporter reporter)
		{
			reporter.StackNewGroups(TM);
			reporter.AddValue(nameof(TimeRange), PrometheusElements.Runtime);
			reporter.PopStackNewGroups(TM);

			var isCi = IonizationModeInt == (int)HighRiseValues.IonizationModeType.CI;
			reporter.AddValue(isCi ? nameof(Polarity) : nameof(PolarityPositive), PrometheusElements.Polarity);
			if (!reporter.SupportsCfr21)
				reporter.AddValue(nameof(Inclusion), PrometheusElements.Inclusion);
			reporter.PopStackNewGroups(SIM);
			reporter.AddValue(nameof(Microscans), PrometheusElements.Microscans);
			reporter.AddValue(nameof(Resolution), PrometheusElements.Resolution);
			reporter.AddValue(nameof(AgcTarget), PrometheusElements.AgcTarget);
			reporter.AddValue(nameof(MaxInjectTime), PrometheusElements.MaxInjectTime, MaxInjectTimeMinimum, MaxInjectTimeMaximum);
			reporter.AddValue(nameof(MsxCount), PrometheusElements.MsxCount, 1, MsxCountMaximum);
			reporter.AddValue(this, nameof(IsolationWindow), m_parent.IsolationRange.End,
				m_parent.IsolationRangeBackup.End, IsolationWindowMinimum, IsolationWindowMaximum);
			reporter.AddValue(nameof(IsolationOffset), PrometheusElements.IsolationOffset,
				IsolationOffsetMinimum, IsolationOffsetMaximum);
			reporter.AddValue(nameof(MassRange), PrometheusElements.ScanMassRange);
		}

		[Browsable(false)]
		public override PrometheusAction Node
		{
			get { return m_parent; }
		}

		#endregion Informant
	}
}
