// Stand-in for the Brimerel Method Editor host: the generic experiment node (PrometheusAction), its values,
// ranges, elements and view base, written from the HighRise plug-in's calls. Not the Method Editor itself.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Xml;
using Brimerel.MethodEditor.Link;
using Brimerel.MethodEditor.Link.Data;
using Brimerel.MethodEditor.Link.Toolbox;
using Brimerel.MethodEditor.Link.Toolbox.Serialization;

namespace Brimerel.MethodEditor.Generic
{
	/// <summary>The values of an experiment, one bit each; sets join bits.</summary>
	[Flags]
	public enum PrometheusElements : long
	{
		Loop = 1L << 0,
		Runtime = 1L << 1,
		MassRange = 1L << 2,
		IsolationRange = 1L << 3,
		Polarity = 1L << 4,
		Microscans = 1L << 5,
		SpectrumDataType = 1L << 6,
		MsxIsochronousInjections = 1L << 7,
		Resolution = 1L << 8,
		AgcTarget = 1L << 9,
		MaxInjectTime = 1L << 10,
		UnderfillRatio = 1L << 11,
		Loop_Count = 1L << 12,
		MsxCount = 1L << 13,
		Inclusion = 1L << 14,
		ExcludeIsotopes = 1L << 15,
		DynamicExclusion = 1L << 16,
		LcHoldoff = 1L << 17,
		IsolationOffset = 1L << 18,
		Exclusion = 1L << 19,
		Tags = 1L << 20,
		PickOtherIfIdle = 1L << 21,
		HcdEnergy = 1L << 22,
		Children = 1L << 25,
		DdFirstMass = 1L << 28,
		TargetTable = 1L << 29,
		DdMasterId = 1L << 30,
		SourceEnergy = 1L << 31,
		Turbulent = 1L << 32,
		UvPdCoordination = 1L << 33,
		DualIsolationSettings = 1L << 35,

		ScanMassRange = MassRange | Runtime,
		CollisionGasCutOff = HcdEnergy | DdFirstMass,
		ScanSettings = Polarity | Microscans | Resolution | AgcTarget | MaxInjectTime | SpectrumDataType,
		MsMsSettings = IsolationRange | HcdEnergy,
		Header = Runtime | Polarity,
		Scans = Microscans | Resolution | AgcTarget | MaxInjectTime | SpectrumDataType | HcdEnergy | Loop | Children,
		Quanquals = Runtime | Polarity | Microscans | Resolution | AgcTarget | MaxInjectTime | Loop_Count | MsxCount | IsolationRange
			| IsolationOffset | MassRange | Inclusion | HcdEnergy | DdMasterId | TargetTable,
	}

	/// <summary>A range value (start to end) that tells at once when it changed.</summary>
	public class ValueRange : IRange, IChanged
	{
		private decimal m_start, m_end;

		public ValueRange(decimal start, decimal end) { m_start = start; m_end = end; }

		public event EventHandler Changed;

		public decimal Start { get { return m_start; } set { Set(value, m_end); } }
		public decimal End { get { return m_end; } set { Set(m_start, value); } }
		public decimal Width { get { return m_end - m_start; } }

		public void Set(IRange range) { Set(range.Start, range.End); }

		public void Set(decimal start, decimal end)
		{
			if (start == m_start && end == m_end) return;
			m_start = start;
			m_end = end;
			var changed = Changed;
			if (changed != null) changed(this, EventArgs.Empty);
		}
	}

	public class Area : IArea
	{
		public IRange RangeX { get; set; }
		public IRange RangeY { get; set; }
	}

	public interface IPrometheusActionView
	{
		PrometheusAction Node { get; }
		void Inform(Reporter.Reporter reporter);
	}

	/// <summary>Base of an experiment's property-grid view.</summary>
	public abstract class PrometheusActionView : IPrometheusActionView
	{
		public abstract PrometheusAction Node { get; }
		public abstract void Inform(Reporter.Reporter reporter);

		/// <summary>Whether the licence grants the increased resolution (the NumericSelection "If" of 240,000).</summary>
		[System.ComponentModel.Browsable(false)]
		public bool HasIncreasedResolution { get { return Node.InstrumentValues.HasIncreasedResolution; } }
	}

	/// <summary>The generic experiment node: plain values, links, backup copy, saving and opening.</summary>
	public abstract class PrometheusAction : IAction, IDisposable
	{
		/// <summary>The plain values: name, the element bit that makes them saved, and their unit.</summary>
		private static readonly Tuple<string, PrometheusElements, string>[] g_values =
		{
			Tuple.Create("Polarity", PrometheusElements.Polarity, ""),
			Tuple.Create("SourceEnergy", PrometheusElements.SourceEnergy, "V"),
			Tuple.Create("Microscans", PrometheusElements.Microscans, ""),
			Tuple.Create("Resolution", PrometheusElements.Resolution, ""),
			Tuple.Create("AgcTarget", PrometheusElements.AgcTarget, ""),
			Tuple.Create("MaxInjectTime", PrometheusElements.MaxInjectTime, "ms"),
			Tuple.Create("SpectrumDataType", PrometheusElements.SpectrumDataType, ""),
			Tuple.Create("HcdEnergies", PrometheusElements.HcdEnergy, "eV"),
			Tuple.Create("Loop_Count", PrometheusElements.Loop_Count, ""),
			Tuple.Create("MsxCount", PrometheusElements.MsxCount, ""),
			Tuple.Create("Inclusion", PrometheusElements.Inclusion, ""),
			Tuple.Create("Exclusion", PrometheusElements.Exclusion, ""),
			Tuple.Create("Tags", PrometheusElements.Tags, ""),
			Tuple.Create("DdFirstMass", PrometheusElements.DdFirstMass, "m/z"),
			Tuple.Create("UnderfillRatio", PrometheusElements.UnderfillRatio, "%"),
			Tuple.Create("ExcludeIsotopes", PrometheusElements.ExcludeIsotopes, ""),
			Tuple.Create("DynamicExclusion", PrometheusElements.DynamicExclusion, "s"),
			Tuple.Create("PickOtherIfIdle", PrometheusElements.PickOtherIfIdle, ""),
			Tuple.Create("MsxIsochronousInjections", PrometheusElements.MsxIsochronousInjections, ""),
			Tuple.Create("IsolationOffset", PrometheusElements.IsolationOffset, "m/z"),
			Tuple.Create("DdMasterId", PrometheusElements.DdMasterId, ""),
			Tuple.Create("TargetSorting", (PrometheusElements)0, ""),
			Tuple.Create("AutoMsxDetectMassRange", (PrometheusElements)0, "m/z"),
		};

		private readonly Dictionary<string, object> m_values = new Dictionary<string, object>();
		private readonly List<IAction> m_children = new List<IAction>();
		private readonly List<IAction> m_compoundChildren = new List<IAction>();
		private IAction m_parent;
		private PrometheusAction m_backup;
		private List<IAction> m_compoundBackup = new List<IAction>();
		private int m_delayed;
		private bool m_changePending;

		protected PrometheusAction(IToolbox toolbox, InstrumentValues instrumentValues)
		{
			Toolbox = toolbox;
			InstrumentValues = instrumentValues;
			Runtime = new ValueRange(0m, 0m);
			MassRange = new ValueRange(0m, 0m);
			IsolationRange = new ValueRange(0m, 0m);
			LcHoldoff = new ValueRange(0m, 0m);
			foreach (var range in Ranges()) range.Item3.Changed += (sender, e) => FireContentChanged();
			SetDefaults();
			CoreBounds = new Area();
			Bounds = new Area();
		}

		public event EventHandler ContentChanged;

		public IToolbox Toolbox { get; private set; }
		public InstrumentValues InstrumentValues { get; private set; }
		public UserRole UserRole { get { return InstrumentValues.UserRole; } }
		public bool HasD20
		{
			get
			{
				var properties = InstrumentValues.InstrumentProperties;
				return properties != null ? properties.HasD20 : Prometheus.Data.InstrumentProperties.SingletonAssigned && Prometheus.Data.InstrumentProperties.Singleton.HasD20;
			}
		}
		public PrometheusElements Relevant { get; set; }
		public int MasterId { get; private set; }
		protected bool InDeserialization { get; private set; }
		public SummaryHelper SummaryHelperInvariant { get { return new SummaryHelper(CultureInfo.InvariantCulture, Toolbox); } }
		protected IList<IUnit> UnitsMz { get { return Unit.ParseUnits("m/z"); } }
		public IArea CoreBounds { get; private set; }
		public IArea Bounds { get; private set; }
		protected IImageManager ImageManager { get; set; }

		/// <summary>The name of the element this experiment is saved under.</summary>
		public string SerializationName { get { return XmlName; } }
		public object PropertyContent { get { return CoreView; } }

		#region what each experiment supplies
		protected abstract string XmlName { get; }
		public abstract IPrometheusActionView CoreView { get; }
		protected abstract bool InheritParentsMasterId { get; }
		public abstract PrometheusElements Check { get; }
		protected abstract PrometheusAction CreateNewInstance();
		public abstract string PublicName { get; }
		public abstract bool CanCollapse();
		public abstract bool CanExpand();
		public abstract bool AcceptsInCompound(IAction orphan);
		public abstract bool CanLinkTo(IAction parentCandidate);
		public abstract bool Accepts(INode orphan);
		#endregion

		#region links
		public virtual IAction Parent { get { return m_parent; } set { m_parent = value; } }
		public IList<IAction> Children { get { return m_children; } }
		public IList<IAction> CompoundChildren { get { return m_compoundChildren; } }
		public IList<IAction> CompoundChildrenBackup { get { return m_compoundBackup; } }
		#endregion

		#region values
		private T Value<T>(string name) { return (T)m_values[name]; }

		private void SetValue(string name, object value)
		{
			object old;
			if (m_values.TryGetValue(name, out old) && Equals(old, value)) return;
			m_values[name] = value;
			FireContentChanged();
		}

		public ValueRange Runtime { get; private set; }
		public ValueRange MassRange { get; private set; }
		public ValueRange IsolationRange { get; private set; }
		public ValueRange LcHoldoff { get; private set; }
		public virtual InstrumentPolarity Polarity { get { return Value<InstrumentPolarity>("Polarity"); } set { SetValue("Polarity", value); } }
		public decimal SourceEnergy { get { return Value<decimal>("SourceEnergy"); } set { SetValue("SourceEnergy", value); } }
		public int Microscans { get { return Value<int>("Microscans"); } set { SetValue("Microscans", value); } }
		public int Resolution { get { return Value<int>("Resolution"); } set { SetValue("Resolution", value); } }
		public int AgcTarget { get { return Value<int>("AgcTarget"); } set { SetValue("AgcTarget", value); } }
		public virtual decimal MaxInjectTime { get { return Value<decimal>("MaxInjectTime"); } set { SetValue("MaxInjectTime", value); } }
		public virtual decimal MaxInjectTimeMinimum { get { return InstrumentValues.MaxInjectTimeMinimum; } }
		public SpectrumDataType SpectrumDataType { get { return Value<SpectrumDataType>("SpectrumDataType"); } set { SetValue("SpectrumDataType", value); } }
		public CollisionEnergies HcdEnergies { get { return Value<CollisionEnergies>("HcdEnergies"); } set { SetValue("HcdEnergies", value); } }
		public int Loop_Count { get { return Value<int>("Loop_Count"); } set { SetValue("Loop_Count", value); } }
		public int MsxCount { get { return Value<int>("MsxCount"); } set { SetValue("MsxCount", value); } }
		public int Inclusion { get { return Value<int>("Inclusion"); } set { SetValue("Inclusion", value); } }
		public int Exclusion { get { return Value<int>("Exclusion"); } set { SetValue("Exclusion", value); } }
		public int Tags { get { return Value<int>("Tags"); } set { SetValue("Tags", value); } }
		public decimal DdFirstMass { get { return Value<decimal>("DdFirstMass"); } set { SetValue("DdFirstMass", value); } }
		/// <summary>Minimum AGC target in percent of the AGC target.</summary>
		public decimal UnderfillRatio { get { return Value<decimal>("UnderfillRatio"); } set { SetValue("UnderfillRatio", value); } }
		public int ExcludeIsotopes { get { return Value<int>("ExcludeIsotopes"); } set { SetValue("ExcludeIsotopes", value); } }
		public virtual decimal DynamicExclusion { get { return Value<decimal>("DynamicExclusion"); } set { SetValue("DynamicExclusion", value); } }
		public virtual decimal DynamicExclusionMinimum { get { return InstrumentValues.DynamicExclusionMinimum; } }
		public int PickOtherIfIdle { get { return Value<int>("PickOtherIfIdle"); } set { SetValue("PickOtherIfIdle", value); } }
		public int MsxIsochronousInjections { get { return Value<int>("MsxIsochronousInjections"); } set { SetValue("MsxIsochronousInjections", value); } }
		public decimal IsolationOffset { get { return Value<decimal>("IsolationOffset"); } set { SetValue("IsolationOffset", value); } }
		public int DdMasterId { get { return Value<int>("DdMasterId"); } set { SetValue("DdMasterId", value); } }
		public int TargetSorting { get { return Value<int>("TargetSorting"); } set { SetValue("TargetSorting", value); } }
		public decimal AutoMsxDetectMassRange { get { return Value<decimal>("AutoMsxDetectMassRange"); } set { SetValue("AutoMsxDetectMassRange", value); } }

		/// <summary>Underfill ratio × AGC target ÷ 100; setting it sets the ratio.</summary>
		public int MinimumAgcTarget
		{
			get { return (int)(UnderfillRatio * AgcTarget / 100m); }
			set { UnderfillRatio = AgcTarget == 0 ? 0m : value * 100m / AgcTarget; }
		}

		public ValueRange MassRangeBackup { get { return (m_backup ?? this).MassRange; } }
		public ValueRange IsolationRangeBackup { get { return (m_backup ?? this).IsolationRange; } }
		public int MinimumAgcTargetBackup { get { return (m_backup ?? this).MinimumAgcTarget; } }
		internal PrometheusAction Backup { get { return m_backup; } }

		/// <summary>The generic defaults, from the instrument values.</summary>
		private void SetDefaults()
		{
			var iv = InstrumentValues;
			m_values["Polarity"] = InstrumentPolarity.Positive;
			m_values["SourceEnergy"] = 0m;
			m_values["Microscans"] = 1;
			m_values["Resolution"] = HasD20 ? iv.ResolutionD20Default : iv.ResolutionDefault;
			m_values["AgcTarget"] = 1000000;
			m_values["MaxInjectTime"] = 100m;
			m_values["SpectrumDataType"] = iv.SpectrumDataTypeDefault;
			m_values["HcdEnergies"] = new CollisionEnergies(iv, new decimal[0]);
			m_values["Loop_Count"] = 1;
			m_values["MsxCount"] = 1;
			m_values["Inclusion"] = 0;
			m_values["Exclusion"] = 0;
			m_values["Tags"] = 0;
			m_values["DdFirstMass"] = iv.DdFirstMassOff;
			m_values["UnderfillRatio"] = 1m;
			m_values["ExcludeIsotopes"] = 1;
			m_values["DynamicExclusion"] = 10m;
			m_values["PickOtherIfIdle"] = 1;
			m_values["MsxIsochronousInjections"] = 0;
			m_values["IsolationOffset"] = 0m;
			m_values["DdMasterId"] = 0;
			m_values["TargetSorting"] = 0;
			m_values["AutoMsxDetectMassRange"] = 0m;
			Runtime.Set(0m, 30m);
			MassRange.Set(iv.MassRangeDefaultMinimum, iv.MassRangeDefaultMaximum);
			IsolationRange.Set(iv.IsolationWidthDummy, iv.IsolationWidthDefault);
			LcHoldoff.Set(0m, 0m);
		}

		/// <summary>A new experiment: the generic defaults; experiments add their own.</summary>
		public virtual void New()
		{
			using (GetDelayedUpdate())
			{
				SetDefaults();
				FireContentChanged();
			}
		}

		/// <summary>Copies all values, or only those this node's Relevant names, to another node.</summary>
		private void CopyValuesTo(PrometheusAction target, bool all)
		{
			foreach (var value in g_values.Where(v => all || (v.Item2 & Relevant) != 0)) target.m_values[value.Item1] = m_values[value.Item1];
			var targetRanges = target.Ranges().ToList();
			foreach (var range in Ranges().Where(r => all || (r.Item2 & Relevant) != 0))
				targetRanges.First(r => r.Item1 == range.Item1).Item3.Set(range.Item3);
		}

		protected void CopyRelevantData(PrometheusAction target) { CopyValuesTo(target, false); }

		/// <summary>A new node of this kind with this node's values (without links).</summary>
		public PrometheusAction CreateCopy()
		{
			var copy = CreateNewInstance();
			CopyValuesTo(copy, true);
			return copy;
		}

		/// <summary>Keeps a backup copy of the values, which the audit trail compares with.</summary>
		public void ResetModified()
		{
			m_backup = CreateCopy();
			m_compoundBackup = m_compoundChildren.OfType<PrometheusAction>().Select(c => (IAction)c.CreateCopy()).ToList();
		}
		#endregion

		#region change notification
		private sealed class DelayedUpdate : IDisposable
		{
			private PrometheusAction m_owner;
			public DelayedUpdate(PrometheusAction owner) { m_owner = owner; owner.m_delayed++; }
			public void Dispose()
			{
				if (m_owner == null) return;
				var owner = m_owner;
				m_owner = null;
				if (--owner.m_delayed == 0 && owner.m_changePending) owner.FireContentChanged();
			}
		}

		/// <summary>Holds ContentChanged back until the returned object is disposed.</summary>
		public IDisposable GetDelayedUpdate() { return new DelayedUpdate(this); }

		protected void FireContentChanged()
		{
			if (m_delayed > 0)
			{
				m_changePending = true;
				return;
			}
			m_changePending = false;
			var changed = ContentChanged;
			if (changed != null) changed(this, EventArgs.Empty);
		}

		internal void Refresh() { FireContentChanged(); }
		#endregion

		#region descriptions and storage state
		public virtual string Get(DescriptionType description)
		{
			if (description == DescriptionType.Path || description == DescriptionType.Trace || description == DescriptionType.InvariantName)
			{
				var parent = Parent as PrometheusAction;
				return (parent != null ? parent.Get(description) + "." : "") + PublicName;
			}
			return PublicName;
		}

		/// <summary>The edits since the last reset, through the view's report; resets when asked.</summary>
		public virtual void GetStorageState(Cfr21Entry.Type desired, IList<Cfr21Entry> items, Cfr21Entry.Type reset)
		{
			if ((desired & Cfr21Entry.Type.Modification) != 0 && m_backup != null)
				new Reporter.Cfr21Reporter(items).Report((PrometheusActionView)CoreView);
			if ((reset & Cfr21Entry.Type.Modification) != 0)
				foreach (var node in m_children.Concat(m_compoundChildren).OfType<PrometheusAction>().Concat(new[] { this }))
					node.ResetModified();
		}
		#endregion

		#region saving and opening
		public virtual void SerializationPrepare(ICounter counter)
		{
			var parent = Parent as PrometheusAction;
			MasterId = InheritParentsMasterId && parent != null ? parent.MasterId : counter.Next();
		}

		/// <summary>Writes an element named by XmlName with a child per value whose element is relevant.</summary>
		public virtual XmlNode Serialize(XmlNode parent)
		{
			var document = parent.OwnerDocument ?? (XmlDocument)parent;
			var element = document.CreateElement(XmlName);
			element.SetAttribute("MasterId", MasterId.ToString(CultureInfo.InvariantCulture));
			parent.AppendChild(element);
			foreach (var value in g_values.Where(v => (v.Item2 & Relevant) != 0))
			{
				var content = m_values[value.Item1];
				XmlValues.Write(element, new SerializationObject(value.Item1,
					content is CollisionEnergies ? content.ToString() : content is Enum ? (object)Convert.ToInt32(content) : content, value.Item3));
			}
			foreach (var range in Ranges().Where(r => (r.Item2 & Relevant) != 0))
			{
				XmlValues.Write(element, new SerializationObject(range.Item1 + "_low", range.Item3.Start, range.Item4));
				XmlValues.Write(element, new SerializationObject(range.Item1 + "_high", range.Item3.End, range.Item4));
			}
			return element;
		}

		private IEnumerable<Tuple<string, PrometheusElements, ValueRange, string>> Ranges()
		{
			yield return Tuple.Create("Runtime", PrometheusElements.Runtime, Runtime, "min");
			yield return Tuple.Create("Mass", PrometheusElements.MassRange, MassRange, "m/z");
			yield return Tuple.Create("Isolation", PrometheusElements.IsolationRange, IsolationRange, "m/z");
			yield return Tuple.Create("LcHoldoff", PrometheusElements.LcHoldoff, LcHoldoff, "s");
		}

		/// <summary>Reads the element's values (the isolation range is the experiment's own to read).</summary>
		public void Deserialize(XmlElement element, IEnumerable<XmlElement> values)
		{
			InDeserialization = true;
			try
			{
				MasterId = int.Parse(element.GetAttribute("MasterId"), CultureInfo.InvariantCulture);
				DeserializeValues(new SerializationDictionary(values.Select(XmlValues.Read)));
			}
			finally
			{
				InDeserialization = false;
			}
		}

		protected virtual void DeserializeValues(ISerializationDictionary values)
		{
			ISerializationAttributes attributes;
			foreach (var value in g_values.Where(v => values.ContainsKey(v.Item1)))
			{
				var current = m_values[value.Item1];
				var read = values[value.Item1].Value;
				m_values[value.Item1] = current is CollisionEnergies
					? new CollisionEnergies(InstrumentValues, Convert.ToString(read, CultureInfo.InvariantCulture).Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries)
						.Select(e => decimal.Parse(e, CultureInfo.InvariantCulture)).ToArray())
					: current is Enum ? Enum.ToObject(current.GetType(), Convert.ToInt32(read, CultureInfo.InvariantCulture))
					: Convert.ChangeType(read, current.GetType(), CultureInfo.InvariantCulture);
			}
			foreach (var range in Ranges().Where(r => r.Item1 != "Isolation" && values.ContainsKey(r.Item1 + "_low")))
				range.Item3.Set(values.RetrieveDecimal(range.Item1 + "_low", out attributes, null), values.RetrieveDecimal(range.Item1 + "_high", out attributes, null));
		}

		public virtual bool FinishDeserialization() { return true; }
		#endregion

		#region painting
		public virtual void Layout(IPosition upperLeft) { }
		protected virtual void CreateNewImageManager(ISpan size) { }
		protected virtual void PaintText(Graphics g, IArea inner, decimal scale) { }
		public virtual void PaintItem(Graphics g, IActivityNode node, Region region, decimal scale) { }
		public virtual void PaintLink(Graphics g, IActivityNode parent, IActivityNode child, Region region, decimal scale) { }
		public virtual void PaintIcon(Graphics g, IActivityNode node, IArea position, INodeVisualState state, decimal scale) { }
		#endregion

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		protected virtual void Dispose(bool disposeEvenManagedStuff) { }
	}
}

namespace Brimerel.MethodEditor.Link.Toolbox.Serialization
{
	/// <summary>The method file's form of one value: an element with its type and unit.</summary>
	public static class XmlValues
	{
		public static void Write(XmlNode parent, ISerializationObject value)
		{
			var element = (parent.OwnerDocument ?? (XmlDocument)parent).CreateElement(value.Name);
			element.SetAttribute("type", value.Type.FullName);
			if (!string.IsNullOrEmpty(value.Unit)) element.SetAttribute("unit", value.Unit);
			var text = Convert.ToString(value.Value, CultureInfo.InvariantCulture);
			if (text.Length > 0) element.InnerText = text;
			parent.AppendChild(element);
		}

		public static ISerializationObject Read(XmlElement element)
		{
			var type = Type.GetType(element.GetAttribute("type")) ?? typeof(string);
			return new SerializationObject(element.LocalName, Convert.ChangeType(element.InnerText.Trim(), type, CultureInfo.InvariantCulture), element.GetAttribute("unit"));
		}
	}
}
