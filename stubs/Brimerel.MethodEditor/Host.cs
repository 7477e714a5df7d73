// Stand-in for the Brimerel Method Editor host program: the toolbox it hands the plug-in, the method it edits
// (a segment and an inclusion list), and how it drops tools, saves, opens, audits and summarizes a method.
// A plain stand-in that lets the plug-in's code run; not the Method Editor itself.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Xml;
using Brimerel.MethodEditor.Generic;
using Brimerel.MethodEditor.Link;
using Brimerel.MethodEditor.Link.Data;
using Brimerel.MethodEditor.Link.Management;
using Brimerel.MethodEditor.Link.PropertyGrids;
using Brimerel.MethodEditor.Link.Toolbox;
using Brimerel.MethodEditor.Link.Toolbox.Serialization;

namespace Brimerel.MethodEditor.Host
{
	/// <summary>A node of the host's own: the method, its segment and its inclusion list.</summary>
	public class HostNode : IAction
	{
		private readonly List<IAction> m_children = new List<IAction>();
		public event EventHandler ContentChanged { add { } remove { } }
		public IAction Parent { get; set; }
		public IList<IAction> Children { get { return m_children; } }
		public IList<IAction> CompoundChildren { get { return new IAction[0]; } }
		public bool CanLinkTo(IAction parentCandidate) { return false; }
		public virtual bool Accepts(INode orphan) { return false; }
		public bool AcceptsInCompound(IAction orphan) { return false; }
	}

	public class Segment : HostNode, ISegment
	{
		public override bool Accepts(INode orphan) { return true; }
	}

	public class InclusionTable : HostNode, ITableInclusion
	{
		public InclusionTable() { Masses = new List<decimal>(); }
		public List<decimal> Masses { get; private set; }
		public int DataRows { get { return Masses.Count; } }
	}

	public class Method : HostNode, IMethod
	{
		public Method()
		{
			Segment = new Segment { Parent = this };
			Inclusion = new InclusionTable { Parent = this };
			Children.Add(Segment);
			Children.Add(Inclusion);
		}
		public Segment Segment { get; private set; }
		public InclusionTable Inclusion { get; private set; }
		public IEnumerable<PrometheusAction> Experiments { get { return Segment.Children.OfType<PrometheusAction>(); } }
	}

	/// <summary>The toolbox the host hands the plug-in, holding the instrument values and the method.</summary>
	public class HostToolbox : IToolbox, ISerializeToolbox, IChromeleon
	{
		public HostToolbox(InstrumentValues instrumentValues)
		{
			InstrumentValues = instrumentValues;
			Method = new Method();
		}

		public object InstrumentValues { get; private set; }
		public InstrumentValues Values { get { return (InstrumentValues)InstrumentValues; } }
		public Method Method { get; private set; }
		public ISerializeToolbox SerializeToolbox { get { return this; } }
		public IChromeleon Chromeleon { get { return this; } }

		#region links
		public bool EstablishLink(IAction parent, IAction child, bool compound = false)
		{
			if (!child.CanLinkTo(parent) || !(compound ? parent.AcceptsInCompound(child) : parent.Accepts(child))) return false;
			(compound ? parent.CompoundChildren : parent.Children).Add(child);
			child.Parent = parent;
			return true;
		}

		public void Destroy(IAction node)
		{
			var parent = node.Parent;
			if (parent != null)
			{
				if (!parent.Children.Remove(node)) parent.CompoundChildren.Remove(node);
			}
			node.Parent = null;
			var disposable = node as IDisposable;
			if (disposable != null) disposable.Dispose();
		}

		/// <summary>The grid shows the selection anew; the experiments take the changed settings.</summary>
		public void SelectionUpdated(bool changed)
		{
			if (changed)
				foreach (var node in All(Method.Experiments)) node.Refresh();
		}

		private static IEnumerable<PrometheusAction> All(IEnumerable<IAction> nodes)
		{
			foreach (var node in nodes.OfType<PrometheusAction>())
			{
				yield return node;
				foreach (var child in All(node.Children.Concat(node.CompoundChildren))) yield return child;
			}
		}

		public T FindUp<T>(IAction node) where T : class
		{
			for (var n = node; n != null; n = n.Parent)
				if (n is T) return (T)n;
			return null;
		}

		/// <summary>Drops a new copy of a tool (with its linked children) onto the segment; null when refused.</summary>
		public PrometheusAction Drop(IAction tool)
		{
			var copy = Copy((PrometheusAction)tool);
			if (EstablishLink(Method.Segment, copy)) return copy;
			Destroy(copy);
			return null;
		}

		private PrometheusAction Copy(PrometheusAction tool)
		{
			var copy = tool.CreateCopy();
			copy.New();
			foreach (var child in tool.Children.OfType<PrometheusAction>()) EstablishLink(copy, Copy(child));
			foreach (var child in tool.CompoundChildren.OfType<PrometheusAction>()) EstablishLink(copy, Copy(child), true);
			return copy;
		}
		#endregion

		#region presenters and units
		public IUiRange CreateTimeRangePresenter(decimal minimum, decimal maximum, int fractions, decimal minimumWidth, bool reserved,
			string unit, IList<IValueReplacement> startReplacements = null, IList<IValueReplacement> endReplacements = null)
		{
			return new RangePresenter(() => minimum, () => maximum, () => minimumWidth, fractions, Link.Toolbox.Serialization.Unit.ParseUnits(unit), startReplacements);
		}

		public IUiRange CreateRangePresenter(decimal minimum, decimal maximum, int fractions, decimal minimumWidth, bool reserved,
			IList<IUnit> units, IList<IValueReplacement> startReplacements, IList<IValueReplacement> endReplacements,
			object startNames = null, object endNames = null)
		{
			return new RangePresenter(() => minimum, () => maximum, () => minimumWidth, fractions, units, startReplacements);
		}

		public IList<IUnit> CreateUnitList(string units) { return Link.Toolbox.Serialization.Unit.ParseUnits(units); }
		public IUnit CreateUnit(string name, decimal factor, StringComparison comparison) { return new Link.Toolbox.Serialization.Unit(name, factor); }
		public IRange CreateRange(decimal start, decimal end) { return new ValueRange(start, end); }
		#endregion

		#region serialization and summary text
		public ISerializationObject Encapsulate(string name, object value, IUnit unit) { return new SerializationObject(name, value, unit != null ? unit.Name : null); }
		public IUnit Unit(string name) { return new Link.Toolbox.Serialization.Unit(name, 1m); }
		public ISerializationDictionary ToDictionary(IList<ISerializationObject> objects) { return new SerializationDictionary(objects); }

		private sealed class Nothing : IDisposable { public void Dispose() { } }

		public IDisposable Object(CultureInfo culture, StringBuilder builder, string name, string caption, int level)
		{
			builder.AppendLine(new string(' ', 2 * level) + name);
			return new Nothing();
		}

		public void Property(CultureInfo culture, StringBuilder builder, string name, string value, int level)
		{
			builder.AppendLine(new string(' ', 2 * level) + name + " " + value);
		}

		public void Property(CultureInfo culture, StringBuilder builder, string name, decimal value, string unit, string dependsOn, int level)
		{
			Property(culture, builder, name, (value.ToString(culture) + " " + unit).Trim(), level);
		}
		#endregion

		#region save, open, audit and summary
		private void ResetTrail()
		{
			var none = new List<Cfr21Entry>();
			Values.GetStorageState(0, 0, none, Cfr21Entry.Type.All);
			foreach (var node in Method.Experiments) node.GetStorageState(0, none, Cfr21Entry.Type.All);
		}

		/// <summary>Writes the method: segment settings, experiments with their children, inclusion list.</summary>
		public void Save(string path)
		{
			var document = new XmlDocument();
			var root = document.AppendChild(document.CreateElement("Method"));
			var settings = root.AppendChild(document.CreateElement("Settings"));
			foreach (var value in Values.GetSegmentSettings(0).Values) XmlValues.Write(settings, value);
			var segment = root.AppendChild(document.CreateElement("Segment"));
			var counter = new Counter();
			foreach (var node in All(Method.Experiments)) node.SerializationPrepare(counter);
			foreach (var node in Method.Experiments) Write(node, segment, false);
			var inclusion = root.AppendChild(document.CreateElement("Inclusion"));
			foreach (var mass in Method.Inclusion.Masses)
				inclusion.AppendChild(document.CreateElement("Mass")).InnerText = mass.ToString(CultureInfo.InvariantCulture);
			document.Save(path);
			ResetTrail();
		}

		private static void Write(PrometheusAction node, XmlNode parent, bool compound)
		{
			var element = (XmlElement)node.Serialize(parent);
			if (compound) element.SetAttribute("compound", "true");
			foreach (var child in node.Children.OfType<PrometheusAction>()) Write(child, element, false);
			foreach (var child in node.CompoundChildren.OfType<PrometheusAction>()) Write(child, element, true);
		}

		/// <summary>Opens a method, making each experiment from the hidden tool of its XML name.</summary>
		public void Open(string path, IEnumerable<INodeInfo> tools)
		{
			var document = new XmlDocument();
			document.Load(path);
			var root = document.DocumentElement;
			var settings = root["Settings"].ChildNodes.OfType<XmlNode>().ToList();
			Values.SetSegmentSettings(0, Values.SetSegmentSettingsPrepare(settings));
			foreach (var node in Method.Experiments.ToList()) Destroy(node);
			var hidden = tools.Where(t => t.Hidden).Select(t => t.Node).OfType<PrometheusAction>().ToList();
			foreach (var element in root["Segment"].ChildNodes.OfType<XmlElement>())
				EstablishLink(Method.Segment, Read(element, hidden));
			foreach (var node in All(Method.Experiments).ToList()) node.FinishDeserialization();
			Method.Inclusion.Masses.Clear();
			foreach (XmlNode mass in root["Inclusion"].ChildNodes) Method.Inclusion.Masses.Add(decimal.Parse(mass.InnerText, CultureInfo.InvariantCulture));
			ResetTrail();
		}

		private PrometheusAction Read(XmlElement element, IList<PrometheusAction> hidden)
		{
			var tool = hidden.FirstOrDefault(t => t.SerializationName == element.Name);
			if (tool == null) throw new FormatException("no tool for " + element.Name);
			var node = tool.CreateCopy();
			var elements = element.ChildNodes.OfType<XmlElement>().ToList();
			node.Deserialize(element, elements.Where(e => e.HasAttribute("type")));
			foreach (var child in elements.Where(e => e.HasAttribute("MasterId")))
				EstablishLink(node, Read(child, hidden), child.GetAttribute("compound") == "true");
			return node;
		}

		/// <summary>The storage-state entries since the last save or open.</summary>
		public IList<Cfr21Entry> Audit()
		{
			var items = new List<Cfr21Entry>();
			Values.GetStorageState(0, Cfr21Entry.Type.All, items, 0);
			foreach (var node in Method.Experiments) node.GetStorageState(Cfr21Entry.Type.All, items, 0);
			return items;
		}

		/// <summary>The instrument's summary in the given mode.</summary>
		public string Summarize(SummaryMode mode)
		{
			var builder = new StringBuilder();
			Values.Summarize(0, builder, CultureInfo.InvariantCulture, mode, 0);
			return builder.ToString();
		}

		/// <summary>An experiment's report; a container reports its MS² part.</summary>
		public static string Report(PrometheusAction node)
		{
			var reporter = new Generic.Reporter.Reporter();
			reporter.Report((PrometheusActionView)node.PropertyContent);
			return reporter.Output.ToString();
		}
		#endregion
	}
}
