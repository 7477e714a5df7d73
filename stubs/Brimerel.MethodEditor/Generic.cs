// Stand-in for the Brimerel Method Editor host: the generic instrument layer (Brimerel.MethodEditor.Generic)
// that the HighRise plug-in derives from, written from the plug-in's calls. Not the Method Editor itself.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Xml;
using Brimerel.Exactive.Data;
using Brimerel.MethodEditor.Link;
using Brimerel.MethodEditor.Link.Data;
using Brimerel.MethodEditor.Link.PropertyGrids;
using Brimerel.MethodEditor.Link.Toolbox;
using Brimerel.MethodEditor.Link.Toolbox.Serialization;
using Brimerel.Prometheus.Data;

namespace Brimerel.MethodEditor.Generic
{
	public enum InstrumentPolarity { Positive, Negative }
	public enum SpectrumDataType { Centroid, Profile }
	public enum UserRole { Standard, Expert, Experienced = Expert, ExpertExperimentDesigner = Expert, Tuning, Service, Developer }
	public enum SummaryMode { Report, Text }
	[Flags]
	public enum CollisionEnergyMode { CollisionEnergyEV = 1, NormalizedCollisionEnergy = 2, HigherEnergyCollisionalDissociation = 4, NormalHcd = 8 }
	[Flags]
	public enum EditorElements : long
	{
		Status = 1, Instrument = 2, Ion = 4, Ion_CAD = 8, Ion_MSn = 16, Ion_MSAcq = 32, Scan = 64, Global = 128,
		Global_MethodCaption = 256, Global_SamplePrep = 512, Global_ContactClosures = 1024, AcquireExperimentsTable = 2048,
		AcquirePrioritiesTable = 4096, AcquireMeasurements = 8192, AcquireExperimentList = 16384
	}
	[Flags]
	public enum TableField { ScansAveraged = 1 }
	[Flags]
	public enum EditorProperties { IsVisible = 1 }
	[Flags]
	public enum GlobalSettingsElements
	{
		Instrument = 1, HfConDevice = 2, AdPar = 4, TuneFile = 8, SynchroDevice = 16, ExperimentList = 32, PriorityList = 64,
		InstrumentDataStorage = 128, ContactClosures = 256
	}

	public static class PromGlobal
	{
		public const string SCAN_RANGE_NAME = "Scan range";
	}

	[AttributeUsage(AttributeTargets.All)]
	public class CaseInsensitiveDynamicInformationAttribute : Attribute { public CaseInsensitiveDynamicInformationAttribute(bool value) { } }
	[AttributeUsage(AttributeTargets.All)]
	public class ValidInpAttribute : Attribute { public ValidInpAttribute(string syntax) { } }
	[AttributeUsage(AttributeTargets.All)]
	public class ConstrainedAttribute : Attribute { public ConstrainedAttribute(bool value) { } }
	[AttributeUsage(AttributeTargets.All)]
	public class ReadOnlyInspectableAttribute : Attribute { }

	/// <summary>Names the description of a property, looked up through an <see cref="InstrumentDescriptions"/> type.</summary>
	[AttributeUsage(AttributeTargets.Property)]
	public class DescriptionNameAttribute : Attribute
	{
		public DescriptionNameAttribute(string name, Type descriptions = null) { Name = name; Descriptions = descriptions ?? typeof(InstrumentDescriptions); }
		public string Name { get; private set; }
		public Type Descriptions { get; private set; }
		public string Description { get { return ((InstrumentDescriptions)Activator.CreateInstance(Descriptions)).Lookup(Name); } }
	}

	/// <summary>The host's descriptions; it has none of its own beyond the key.</summary>
	public class InstrumentDescriptions
	{
		public virtual string Lookup(string key) { return key; }
	}

	/// <summary>A set of 0 to 3 collision energies; a zero energy means none.</summary>
	public class CollisionEnergies : ReadOnlyCollection<decimal>
	{
		public CollisionEnergies(InstrumentValues values, decimal[] energies) : base(energies.Where(e => e > 0).ToList()) { }
		public override string ToString() { return string.Join(";", this.Select(e => e.ToString("0.##", CultureInfo.InvariantCulture))); }
	}

	public delegate decimal ValueProxy();

	public class ValueReplacement : IValueReplacement
	{
		public ValueReplacement(string text, decimal value) { Text = text; Value = value; }
		public string Text { get; private set; }
		public decimal Value { get; private set; }
	}

	public class RangeReplacement : IRangeReplacement
	{
		public RangeReplacement(string text, StringComparison comparison, decimal start, decimal end, bool reserved)
		{
			Text = text; Start = start; End = end;
		}
		public string Text { get; private set; }
		public decimal Start { get; private set; }
		public decimal End { get; private set; }
	}

	/// <summary>Scan range presenter: within the mass limits and above the cut-off, at least the minimum width,
	/// and no more than the maximum ratio of end to start.</summary>
	public class MassRangePresenterWithLowerCutOff : RangePresenter
	{
		private readonly decimal m_ratioMaximum;
		private readonly bool m_checkRatio;

		public MassRangePresenterWithLowerCutOff(ValueProxy minimum, ValueProxy maximum, ValueProxy cutOff, ValueProxy minimumWidth,
			ValueProxy lowerStitchedScanMaximum, int fractions, decimal ratioMaximum, bool checkRatio)
			: base(() => Math.Max(minimum(), cutOff()), () => maximum(), () => minimumWidth(), fractions, Unit.ParseUnits("m/z"), null)
		{
			m_ratioMaximum = ratioMaximum;
			m_checkRatio = checkRatio;
		}

		protected override string Check(decimal start, decimal end)
		{
			if (m_checkRatio && end > start * m_ratioMaximum)
				return "ratio of max/min exceeds " + m_ratioMaximum.ToString(CultureInfo.InvariantCulture);
			return base.Check(start, end);
		}
	}

	/// <summary>Paints a canned experiment: its image into its bounds.</summary>
	public class CannedExperimentAdapter
	{
		private readonly ICannedExperiment m_experiment;
		public CannedExperimentAdapter(ICannedExperiment experiment) { m_experiment = experiment; }
		public void PrepareLayout() { }
		public void CreateNewImageManager(ISpan size) { }
		public void PaintItem(Graphics g, IActivityNode node, Region region, decimal scale)
		{
			var image = m_experiment.Image;
			if (image != null) g.DrawImage(image, region.GetBounds(g));
		}
	}

	/// <summary>Base of the instrument's property-grid view of its global (segment) settings.</summary>
	public class GlobalSettingsView
	{
		protected GlobalSettingsView(InstrumentValues values) { }
	}

	/// <summary>The generic global settings; the stand-in has none of its own.</summary>
	public class GlobalSettings
	{
		public enum Position { AfterGenericGlobalSettings }
		public delegate void Emitter(SummaryHelper helper, int level, Position position);

		public void Serialize(IList<ISerializationObject> got, IToolbox toolbox) { }
		public void Deserialize(ISerializationDictionary values, IToolbox toolbox) { }
		public void GetModifications(GlobalSettings backup, IList<Cfr21Entry> items, SummaryHelper helper, GlobalSettingsView view) { }

		public ISerializationDictionary DeserializePrepare(IList<XmlNode> xmlNodes, IToolbox toolbox)
		{
			return new SerializationDictionary(xmlNodes.OfType<XmlElement>().Select(XmlValues.Read));
		}

		public void Summarize(StringBuilder builder, CultureInfo culture, SummaryMode mode, int level, IToolbox toolbox,
			GlobalSettingsView view, Emitter emitter)
		{
			emitter(new SummaryHelper(culture, toolbox, builder), level, Position.AfterGenericGlobalSettings);
		}
	}

	/// <summary>Texts of a view's values for summaries and the audit trail, from the properties' attributes.</summary>
	public class SummaryHelper
	{
		private readonly CultureInfo m_culture;
		private readonly IToolbox m_toolbox;
		private readonly StringBuilder m_builder;

		public SummaryHelper(CultureInfo culture, IToolbox toolbox, StringBuilder builder = null)
		{
			m_culture = culture; m_toolbox = toolbox; m_builder = builder;
		}

		private static PropertyInfo Property(Type viewType, string property)
		{
			return viewType.GetProperty(property, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
		}

		public string GetName(Type viewType, string property)
		{
			var info = Property(viewType, property);
			var name = info != null ? info.GetCustomAttributes<DisplayNameAttribute>(true).FirstOrDefault() : null;
			return name != null ? name.DisplayName : property;
		}

		private string Text(decimal value, Type viewType, string property, out string unit)
		{
			var check = Property(viewType, property).GetCustomAttributes<NumericCheckAttribute>(true).FirstOrDefault();
			unit = check != null ? Unit.ParseUnits(check.Units)[0].Name : "";
			return value.ToString("F" + (check != null ? check.Fractions : 0), m_culture);
		}

		public string GetSummaryText(decimal value, Type viewType, string property)
		{
			string unit;
			var text = Text(value, viewType, property, out unit);
			return GetName(viewType, property) + "\t" + text + "\t" + unit + "\t";
		}

		public void EmitChromeleonComponents(decimal value, Type viewType, string property, int level)
		{
			string unit;
			Text(value, viewType, property, out unit);
			m_toolbox.Chromeleon.Property(m_culture, m_builder, GetName(viewType, property), value, unit, null, level);
		}

		public string GetCfr21Text(IRange value, IUiRange presenter, Type viewType, string property, out string unit)
		{
			unit = "";
			return presenter.CreateFrom(value).ToString();
		}
	}

	/// <summary>The instrument's method-wide values and limits; the instrument plug-in derives from it.</summary>
	public abstract class InstrumentValues : IDisposable, ICopyTo<InstrumentValues>
	{
		protected IToolbox m_toolbox;
		private readonly GlobalSettings m_globalSettings = new GlobalSettings();
		private GlobalSettingsView m_view;
		private List<string> m_requestedFeatures = new List<string>();

		public static NumericSelectionAttribute[] Resolutions_D30 = new[]
		{
			new NumericSelectionAttribute(17500, "{0:N0}"), new NumericSelectionAttribute(35000, "{0:N0}"),
			new NumericSelectionAttribute(70000, "{0:N0}"), new NumericSelectionAttribute(140000, "{0:N0}")
		};

		protected InstrumentValues(InstrumentProperties properties) { InstrumentProperties = properties; }

		public InstrumentProperties InstrumentProperties { get; private set; }
		public string SystemTemplatePath { get; set; }
		public IToolbox Toolbox { get { return m_toolbox; } set { m_toolbox = value; } }
		public UserRole UserRole { get; set; }
		public Experiment.Selection? ExperimentSelection { get; set; }
		/// <summary>Granted by the licence check only, which the stand-in's licence server always refuses.</summary>
		public bool HasIncreasedResolution { get; private set; }
		public GlobalSettings GlobalSettings { get { return m_globalSettings; } }
		public GlobalSettingsView View { get { return m_view ?? (m_view = CreateGlobalSettingsView()); } }

		#region what the instrument supplies
		public abstract InstrumentType[] AcceptedTuneFileInstrumentTypes { get; }
		public abstract decimal DefaultMassTolerancePpm { get; }
		public abstract Image InstrumentImage70x70 { get; }
		public abstract string InstrumentNameMethod { get; }
		public abstract string InstrumentNameUi { get; }
		public abstract NumericSelectionAttribute[] AgcTargets { get; }
		public abstract EditorElements Visible { get; }
		public abstract EditorProperties Properties { get; }
		public abstract CollisionEnergyMode CollisionEnergyMode { get; }
		public abstract CollisionEnergyMode CollisionEnergyModeDefault { get; }
		public abstract decimal GetCollisionEnergyMinimum(CollisionEnergyMode mode);
		public abstract decimal GetCollisionEnergyMaximum(CollisionEnergyMode mode);
		public abstract void GetAdductsAndDefaults(out string[] adductsPositive, out string[] lossesPositive, out string[] adductsNegative,
			out string[] lossesNegative, out string defaultPositive, out string defaultNegative);
		public abstract IParentNode GetSegmentSettingsUi(int segmentNumber, object parent);
		public abstract ISerializationDictionary GetSegmentSettings(int segmentNumber);
		public abstract ISerializationDictionary SetSegmentSettingsPrepare(IList<XmlNode> xmlNodes);
		public abstract void SetSegmentSettings(int segmentNumber, ISerializationDictionary values);
		public abstract void GetStorageState(int segmentNumber, Cfr21Entry.Type desired, IList<Cfr21Entry> items, Cfr21Entry.Type reset);
		public abstract void Summarize(int segmentNumber, StringBuilder builder, CultureInfo culture, SummaryMode summaryMode, int indentionLevel);
		public abstract int ResolutionDefault { get; }
		public abstract int ResolutionD20Default { get; }
		public abstract int DefaultChargeStateDefault { get; }
		public abstract decimal MassRangeDefaultMinimum { get; }
		public abstract decimal MassRangeDefaultMaximum { get; }
		public abstract decimal MassRangeMinimum { get; }
		public abstract decimal MassRangeMaximum { get; }
		public abstract decimal MassRangeLowerStitchedScanMaximum { get; }
		public abstract NumericSelectionAttribute[] Resolutions { get; }
		protected abstract GlobalSettingsElements RelevantGlobalSettings { get; }
		protected abstract GlobalSettingsView CreateGlobalSettingsView();
		public virtual TableField GetVisibleTableColumns(EditorElements table, TableField standardValue) { return standardValue; }
		#endregion

		#region generic limits
		public virtual decimal MassRangeRatioMaximum { get { return 15m; } }
		public virtual int MassRangeFractionsRange { get { return 2; } }
		public virtual decimal MassRangeEpsilonRange { get { return 0.01m; } }
		public virtual decimal IsolationRangeMinimumCutOff { get { return 30m; } }
		public virtual decimal IsolationRangeMinimumSpan { get { return 0.4m; } }
		public virtual decimal IsolationRangeSwitchingSpan { get { return 50m; } }
		public virtual decimal IsolationWindowExtendedMaximum { get { return 100m; } }
		public virtual decimal IsolationWidthDummy { get { return 0m; } }
		public virtual decimal IsolationWidthDefault { get { return 2m; } }
		public virtual decimal IsolationOffsetMaximum { get { return 5m; } }
		public virtual decimal DdFirstMassOff { get { return 0m; } }
		public virtual decimal DdFirstMassMinimum { get { return 30m; } }
		public virtual decimal DdFirstMassMaximum { get { return 2000m; } }
		public virtual decimal DynamicExclusionMinimum { get { return 0m; } }
		public virtual decimal DynamicExclusionMaximum { get { return 3600m; } }
		public virtual decimal DynamicExclusionEpsilon { get { return 1m; } }
		public virtual decimal LcHoldoffRangeMinimum { get { return 0m; } }
		public virtual decimal LcHoldoffRangeMaximum { get { return 30m; } }
		public virtual int LcHoldoffRangeFractionsRange { get { return 1; } }
		public virtual decimal MaxInjectTimeMinimum { get { return 1m; } }
		public virtual decimal MaxInjectTimeMaximum { get { return 3000m; } }
		public virtual decimal MaxInjectTimeEpsilon { get { return 1m; } }
		public virtual decimal MethodTimeMaximum { get { return 1000m; } }
		public virtual decimal ScanEventTimeMinimumDuration { get { return 0.01m; } }
		public virtual int MinimumAgcTargetMinimum { get { return 1000; } }
		public virtual int MsxCountMaximum { get { return 4; } }
		public virtual SpectrumDataType SpectrumDataTypeDefault { get { return SpectrumDataType.Profile; } }
		#endregion

		public virtual void CopyTo(InstrumentValues o)
		{
			o.m_toolbox = m_toolbox;
			o.UserRole = UserRole;
			o.ExperimentSelection = ExperimentSelection;
			o.m_requestedFeatures = new List<string>(m_requestedFeatures);
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		protected virtual void Dispose(bool disposeEvenManagedStuff) { }

		#region licensed features
		private const string FeaturePrefix = "Feature_";

		/// <summary>Writes the licensed features the method asks for.</summary>
		protected void GetFeatureLoadSets(IList<ISerializationObject> got)
		{
			foreach (var feature in m_requestedFeatures) got.Add(new SerializationObject(FeaturePrefix + feature, 1, null));
		}

		/// <summary>Reads the licensed features the method asks for.</summary>
		protected void SetFeatureLoadSets(ISerializationDictionary values)
		{
			m_requestedFeatures = values.Keys.Where(k => k.StartsWith(FeaturePrefix, StringComparison.Ordinal))
				.Select(k => k.Substring(FeaturePrefix.Length)).ToList();
		}

		/// <summary>Asks the licence server; the stand-in's always refuses, so no feature is granted.</summary>
		protected void CheckLicenses()
		{
			HasIncreasedResolution = false;
		}

		protected void ApplyFeatureErrorConditions(IList<Cfr21Entry> items)
		{
			foreach (var feature in m_requestedFeatures)
				items.Add(new Cfr21Entry(Cfr21Entry.Type.FeatureError, "Feature is not licensed", feature));
		}
		#endregion
	}
}

namespace Brimerel.MethodEditor.Generic.CompoundEditor
{
	/// <summary>Placeholder of the host's compound editor; the plug-in imports the namespace only.</summary>
	public static class CompoundEditing { }
}
