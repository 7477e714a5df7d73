/*
 * Property-grid view over a TargetedHcdFullscan node. Each browsable property reads and writes the
 * parent node, and attributes supply its category, selectable values, limits and visibility. The
 * limits are hidden properties derived from InstrumentValues and the parent's mass range, and
 * NumericCheck and ShowIf attributes refer to them by name as strings, so renaming one breaks that
 * link. Recheck clamps the isolation window, first mass and isolation offset back into those
 * limits. Inform lists the properties for reports, group by group.
 */
using System;
using System.ComponentModel;
using System.Linq;
using Brimerel.MethodEditor.Generic.Editors;
using Brimerel.MethodEditor.Generic;
using Brimerel.MethodEditor.HighRise.Editors;
using Brimerel.MethodEditor.Link;
using Brimerel.MethodEditor.Link.PropertyGrids;

namespace Brimerel.MethodEditor.HighRise.TargetedHcd
{
	[CategorySort("General;General;MS²")]
	internal partial class TargetedHcdFullscanView : PrometheusActionView
	{
		/// <summary>
		/// TM and GEN hold the same text, so the runtime and the general settings fall into one
		/// category.
		/// </summary>
		private const string TM = "General";
		private const string GEN = "General";
		private const string MS2 = "MS²";
		TargetedHcdFullscan m_parent;
		/// <summary>
		/// Both presenters are created once in the constructor. The mass presenter receives the
		/// limit methods below as ValueProxy wrappers rather than fixed numbers.
		/// </summary>
		IUiRange m_massFactory;
		IUiRange m_timeFactory;
		InstrumentValues m_instrumentValues;

		internal TargetedHcdFullscanView(TargetedHcdFullscan parent)
		{
			m_parent = parent;
			m_instrumentValues = m_parent.InstrumentValues;
			m_massFactory = new MassRangePresenterWithLowerCutOff(
				new ValueProxy(MassRangeMinimum), new ValueProxy(MassRangeMaximum),
				new ValueProxy(IsolationRangeMinimumCutOff), new ValueProxy(MinimumRangeWidth), new ValueProxy(LowerStitchedScanMaximum),
				m_instrumentValues.MassRangeFractionsRange, m_instrumentValues.MassRangeRatioMaximum, true);
			// Runtime presenter spanning 0 up to the instrument's method time maximum, labelled in
			// min.
			m_timeFactory = m_parent.Toolbox.CreateTimeRangePresenter(
				0.0m, m_instrumentValues.MethodTimeMaximum, 2,
				m_instrumentValues.ScanEventTimeMinimumDuration, false, "min", null, null);
		}

		/// <summary>
		/// Hidden accessors that are passed to the mass range presenter as its limits.
		/// </summary>
		[Browsable(false)]
		private decimal MassRangeMinimum() { return m_instrumentValues.MassRangeMinimum; }

		[Browsable(false)]
		private decimal MassRangeMaximum() { return m_instrumentValues.MassRangeMaximum; }

		[Browsable(false)]
		private decimal IsolationRangeMinimumCutOff() { return m_instrumentValues.IsolationRangeMinimumCutOff; }

		[Browsable(false)]
		private decimal MinimumRangeWidth() { return m_instrumentValues.IsolationRangeMinimumSpan; }

		[Browsable(false)]
		private decimal LowerStitchedScanMaximum() { return m_instrumentValues.MassRangeLowerStitchedScanMaximum; }

		/// <summary>
		/// Brings three values back inside their current limits. Example: with a mass range width
		/// of 5 and IsolationWindowExtendedMaximum of 20, the window maximum is 5, so an End of 8
		/// becomes 5. A DdFirstMass equal to DdFirstMassOff is kept as it is, so the off marker is
		/// not pulled into the valid range.
		/// </summary>
		internal void Recheck()
		{
			m_parent.IsolationRange.End = Math.Min(Math.Max(m_parent.IsolationRange.End, IsolationWindowMinimum), IsolationWindowMaximum);
			m_parent.DdFirstMass = m_parent.DdFirstMass == m_instrumentValues.DdFirstMassOff ?
				m_instrumentValues.DdFirstMassOff : Math.Min(Math.Max(m_parent.DdFirstMass, DdFirstMassMinimum), DdFirstMassMaximum);
			m_parent.IsolationOffset = Math.Max(Math.Min(m_parent.IsolationOffset, IsolationOffsetMaximum), IsolationOffsetMinimum);
		}

		[Category(TM)]
		[DisplayName("Runtime")]
		[DescriptionName("Runtime", typeof(HighRiseDescriptions))]
		public IUiRange TimeRange
		{
			// A presenter is built from the parent's Runtime on each read, and the setter copies
			// the edited values back through Runtime.Set.
			get { return m_timeFactory.CreateFrom(m_parent.Runtime); }
			set
			{
                m_parent.Runtime.Set(value);
			}
		}

        [Browsable(false)]
        internal int IonizationModeInt { get { return (int)((HighRiseValues)m_parent.Toolbox.InstrumentValues).IonizationModeValue; } }

        [Category(GEN)]
        [DisplayName("Polarity")]
        [DescriptionName("Polarity", typeof(HighRiseDescriptions))]
        [Lend(typeof(TargetedHcdFullscanView), ParentCollect=true), ShowIf("IonizationModeInt", ShowIfComparison.Equal, "0")]
        [ReadOnly(true)]
        public InstrumentPolarity PolarityPositive { get { return InstrumentPolarity.Positive; } }

        [Category(GEN)]
        [DisplayName("Polarity")]
        [DescriptionName("Polarity", typeof(HighRiseDescriptions))]
        [Lend(typeof(TargetedHcdFullscanView), ParentCollect = true), ShowIf("IonizationModeInt", ShowIfComparison.Equal, "1")]
        public InstrumentPolarity Polarity
        {
            get { return m_parent.Polarity; }
            set { m_parent.Polarity = value; }
        }

		[Category(GEN)]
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

		[Browsable(false)]
		internal bool ShowMicroscans { get { return Microscans > 1 || m_parent.UserRole == UserRole.Developer; } }

		[Category(MS2)]
		[DisplayName("Microscans")]
		[DescriptionName("Microscans", typeof(HighRiseDescriptions))]
		[NumericCheck("1", "10", 0)]
		[ShowIf("ShowMicroscans")]
		public int Microscans
		{
			get { return m_parent.Microscans; }
			set { m_parent.Microscans = value; }
		}

		[Category(MS2)]
		[DisplayName("Resolution")]
		[DescriptionName("Resolution", typeof(HighRiseDescriptions))]
		[NumericSelection(15000, "{0:N0}")]
		[NumericSelection(30000, "{0:N0}")]
		[NumericSelection(60000, "{0:N0}")]
		[NumericSelection(120000, "{0:N0}")]
		[NumericSelection(240000, "{0:N0}", If="HasIncreasedResolution")]
		public decimal Resolution
		{
            get { return m_parent.Resolution; }
            // The setter truncates to int. The 240000 entry is offered only when
            // HasIncreasedResolution holds.
            set { m_parent.Resolution = (int)value; }
		}

		[Category(MS2)]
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
		internal decimal MaxInjectTimeMaximum { get { return m_instrumentValues.MaxInjectTimeMaximum; } }

		/// <summary>
		/// The lower limit comes from the parent node rather than directly from InstrumentValues.
		/// </summary>
		[Browsable(false)]
		internal decimal MaxInjectTimeMinimum { get { return m_parent.MaxInjectTimeMinimum; } }

		[Category(MS2)]
		[DisplayName("Maximum IT")]
		[DescriptionName("Maximum IT", typeof(HighRiseDescriptions))]
		[NumericSelection(0, "auto")]
		[NumericSelection(50, "{0:F0} {1}")]
		[NumericSelection(100, "{0:F0} {1}")]
		[NumericSelection(200, "{0:F0} {1}")]
		[NumericCheck("MaxInjectTimeMinimum", "MaxInjectTimeMaximum", 0, Units = "ms;s=1000", MinimumSubstitutes="auto;")]
		[Lend(typeof(TargetedHcdFullscanView), ParentCollect = true)]
		public decimal MaxInjectTime
		{
            // The 0 selection is labelled auto. Typed values are checked against the two limits
            // above in ms, and s is accepted at 1000 ms.
            get { return m_parent.MaxInjectTimeAutoGui; }
            set { m_parent.MaxInjectTimeAutoGui = value; }
		}

		[Browsable(false)]
		internal bool ShowMsxCount
		{
			get { return MsxCount > 1 || m_parent.UserRole == UserRole.Developer; }
		}

		[Browsable(false)]
		internal int MsxCountMaximum { get { return m_instrumentValues.MsxCountMaximum; } }

		[Category(MS2)]
		[DisplayName("MSX count")]
		[DescriptionName("MSX count", typeof(HighRiseDescriptions))]
		[NumericCheck("1", "MsxCountMaximum", 0)]
		[ShowIf("ShowMsxCount")]
		public int MsxCount
		{
			get { return m_parent.MsxCount; }
			set { m_parent.MsxCount = value; }
		}

		[Category(MS2)]
		[DisplayName("MSX isochronous ITs")]
		[DescriptionName("MSX isochronous ITs", typeof(HighRiseDescriptions))]
		[NumericSelection("0", "―")]
        [NumericSelection("1", "on")]
		[ShowIf("ShowMsxCount")]
        [ReadOnly(true)]
        public int MsxIsochronousInjections
		{
            get { return m_parent.MsxIsochronousInjections; }
            set { m_parent.MsxIsochronousInjections = value; }
		}

		[Browsable(false)]
		public decimal IsolationWindowMinimum { get { return Math.Min(m_parent.MassRange.Width, m_instrumentValues.IsolationRangeMinimumSpan); } }

		[Browsable(false)]
		public decimal IsolationWindowMaximum { get { return Math.Min(m_parent.MassRange.Width, m_instrumentValues.IsolationWindowExtendedMaximum); } }

		[Category(MS2)]
		[DisplayName("Isolation window")]
		[DescriptionName("Isolation window", typeof(HighRiseDescriptions))]
		[NumericCheck("IsolationWindowMinimum", "IsolationWindowMaximum", 1, Units = "m/z")]
		[RefreshProperties(RefreshProperties.Repaint)]
		public decimal IsolationWindow
		{
			// The window is stored as IsolationRange.End; this view does not edit Start.
			get { return m_parent.IsolationRange.End; }
			set { m_parent.IsolationRange.End = value; }
		}

		[Browsable(false)]
		public decimal IsolationOffsetMinimum { get { return -m_instrumentValues.IsolationOffsetMaximum; } }

		[Browsable(false)]
		public decimal IsolationOffsetMaximum { get { return m_instrumentValues.IsolationOffsetMaximum; } }

		[Browsable(false)]
		private bool ShowIsolationOffset { get { return IsolationOffset != 0.0m || m_parent.UserRole == UserRole.Developer; } }

		[Category(MS2)]
		[DisplayName("Isolation offset")]
		[DescriptionName("Isolation offset", typeof(HighRiseDescriptions))]
		[NumericCheck("IsolationOffsetMinimum", "IsolationOffsetMaximum", 1, Units = "m/z")]
		[ShowIf("ShowIsolationOffset")]
		public decimal IsolationOffset
		{
			get { return m_parent.IsolationOffset; }
			set { m_parent.IsolationOffset = value; }
		}

		[Browsable(false)]
		public decimal DdFirstMassMinimum { get { return m_instrumentValues.DdFirstMassMinimum; } }

		/// <summary>
		/// Capped by the scan's mass range end, so the fixed first mass cannot exceed the top of
		/// the scan.
		/// </summary>
		[Browsable(false)]
		public decimal DdFirstMassMaximum { get { return Math.Min(m_parent.MassRange.End, m_instrumentValues.DdFirstMassMaximum); } }

		[Category(MS2)]
		[DisplayName("Fixed first mass")]
		[DescriptionName("Fixed first mass", typeof(HighRiseDescriptions))]
		[NumericCheck("DdFirstMassMinimum", "DdFirstMassMaximum", 1,
			Substitutes = "―=0;=0;dynamic first mass=0", Units = "m/z")]
		public decimal DdFirstMassMsMs
		{
			get { return m_parent.DdFirstMass; }
			set { m_parent.DdFirstMass = value; }
		}

		/// <summary>
		/// Supplies the default collision energy through the indirect DefaultValueFor attribute on
		/// HcdEnergyMsMs.
		/// </summary>
		[Browsable(false)]
		internal decimal DefaultValueHcd { get { return TargetedHcdFullscan.DefaultNce; } }

		[Category(MS2)]
		[DisplayName("(N)CE / stepped (N)CE")]
		[DescriptionName("(N)CE / stepped (N)CE", typeof(HighRiseDescriptions))]
		[RefreshProperties(RefreshProperties.Repaint)]
		[DefaultValueFor(typeof(decimal), "DefaultValueHcd", Indirect=true)]
		[Editor(typeof(CollisionEnergyEditor), typeof(System.Drawing.Design.UITypeEditor))]
		[Editor(typeof(Editors.CollisionEnergyConverter), typeof(System.ComponentModel.TypeConverter))]
		public CollisionEnergies HcdEnergyMsMs
		{
			get { return m_parent.HcdEnergies; }
			set { m_parent.HcdEnergies = value; }
		}

		/// <summary>
		/// Adds report entries in order: runtime under General, then polarity, then Inclusion only
		/// when the reporter has no Cfr21 support. The MS² settings follow, with their limits where
		/// they have them, and the mass range comes last.
		/// </summary>
		public override void Inform(Generic.Reporter.Reporter reporter)
		{
			reporter.StackNewGroups(GEN);
			reporter.AddValue("TimeRange", PrometheusElements.Runtime);
			reporter.PopStackNewGroups(GEN);
			// In CI mode the editable Polarity is reported; otherwise the fixed positive value is
			// reported.
			reporter.AddValue(IonizationModeInt == (int)HighRiseValues.IonizationModeType.CI ? "Polarity" : "PolarityPositive", PrometheusElements.Polarity);
			if (!reporter.SupportsCfr21)
				reporter.AddValue("Inclusion", PrometheusElements.Inclusion);
			reporter.PopStackNewGroups(MS2);
			reporter.AddValue("Microscans", PrometheusElements.Microscans);
			reporter.AddValue("Resolution", PrometheusElements.Resolution);
			reporter.AddValue("AgcTarget", PrometheusElements.AgcTarget);
			reporter.AddValue("MaxInjectTime", PrometheusElements.MaxInjectTime, MaxInjectTimeMinimum, MaxInjectTimeMaximum);
			reporter.AddValue("MsxCount", PrometheusElements.MsxCount, 1, MsxCountMaximum);
			reporter.AddValue("MsxIsochronousInjections", PrometheusElements.MsxIsochronousInjections);
			// The isolation window is reported with the current IsolationRange.End,
			// IsolationRangeBackup.End and the current limits, rather than through an element
			// flag.
			reporter.AddValue(this, "IsolationWindow", m_parent.IsolationRange.End, m_parent.IsolationRangeBackup.End,
				IsolationWindowMinimum, IsolationWindowMaximum);
			reporter.AddValue("IsolationOffset", PrometheusElements.IsolationOffset, IsolationOffsetMinimum, IsolationOffsetMaximum);
			reporter.AddValue("DdFirstMassMsMs", PrometheusElements.DdFirstMass);
			reporter.AddValue("HcdEnergyMsMs", PrometheusElements.HcdEnergy);
			reporter.PopStackNewGroups(SIM);
			reporter.AddValue("MassRange", PrometheusElements.ScanMassRange);
		}

		#region Reporting
		/// <summary>
		/// Returns the parent node that the reporting entries refer to.
		/// </summary>
		[Browsable(false)]
		public override PrometheusAction Node { get { return m_parent; } }
		#endregion
	}
}
