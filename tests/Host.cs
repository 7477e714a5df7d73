/*
 * Builds the plug-in the way the host does and wraps its property grids in short text helpers that
 * all tests share. The constructor's order matters: the values come first, then the optional
 * prepare callback runs before the toolbox and factory exist, and the factory is handed the
 * toolbox before its node list is read.
 */
using System.Collections.Generic;
using System.Linq;
using Brimerel.MethodEditor.Generic;
using Brimerel.MethodEditor.HighRise;
using Brimerel.MethodEditor.Host;
using Brimerel.MethodEditor.Link.Management;
using Brimerel.MethodEditor.Link.PropertyGrids;
using Brimerel.Prometheus.Data;

namespace HighRise.Tests
{
	/// <summary>The plug-in loaded as the host loads it: toolbox, HighRiseValues, Factories.Get().</summary>
	internal class Host
	{
		public Host(System.Action<HighRiseValues> prepare = null)
		{
			Values = new HighRiseValues("", new InstrumentProperties(true));
			// Runs before the toolbox and tools are built, so settings such as ExperimentSelection
			// shape the tool list.
			if (prepare != null) prepare(Values);
			Toolbox = new HostToolbox(Values);
			// Single throws unless exactly one factory with exactly one method editor factory is
			// found.
			Factory = Factories.Get().Single().MethodEditorFactories.Single();
			Factory.Toolbox = Toolbox;
			Tools = Factory.GetNodes();
		}

		public HighRiseValues Values { get; private set; }
		public HostToolbox Toolbox { get; private set; }
		public IFactory Factory { get; private set; }
		public IList<INodeInfo> Tools { get; private set; }

		public PrometheusAction Template(string name)
		{
			// Returns the visible template itself, not a copy; Single throws when the name matches
			// none or several.
			return Tools.Where(t => !t.Hidden).Select(t => (PrometheusAction)t.Node).Single(n => n.PublicName == name);
		}

		public PrometheusAction Add(string name) { return Toolbox.Drop(Template(name)); }

		/// <summary>A new node made from the hidden tool of this XML name.</summary>
		public PrometheusAction Hidden(string xmlName)
		{
			// Each call returns a new copy, so a test can drop the same hidden tool more than
			// once.
			return Tools.Where(t => t.Hidden).Select(t => (PrometheusAction)t.Node).First(n => n.SerializationName == xmlName).CreateCopy();
		}

		public static GridProperty Property(object view, string name) { return PropertyGrid.Find(view, name); }

		public static string Text(PrometheusAction node, string name) { return Property(node.PropertyContent, name).Text; }

		/// <summary>Sets a grid property from text; null when taken, else why it was refused.</summary>
		public static string Set(PrometheusAction node, string name, string text) { return Property(node.PropertyContent, name).SetText(text); }

		public static IEnumerable<string> Shown(object view)
		{
			return PropertyGrid.Read(view).Where(p => p.IsVisible).Select(p => p.Name);
		}

		/// <summary>
		/// Grid of the source settings for the method's segment, at index 0.
		/// </summary>
		public object Settings { get { return Values.GetSegmentSettingsUi(0, Toolbox.Method.Segment); } }
	}
}
