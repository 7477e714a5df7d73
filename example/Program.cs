// The example host: does the Brimerel Method Editor host's part for the HighRise plug-in. It creates the toolbox
// and the HighRiseValues, loads the factories through Factories.Get(), and runs commands, one a line, from the
// file it is given or from standard input ('#' starts a comment).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Brimerel.MethodEditor.Generic;
using Brimerel.MethodEditor.HighRise;
using Brimerel.MethodEditor.Host;
using Brimerel.MethodEditor.Link;
using Brimerel.MethodEditor.Link.Management;
using Brimerel.MethodEditor.Link.PropertyGrids;
using Brimerel.Prometheus.Data;

/// <summary>
/// Commands share the static fields below, so each command acts on the state left by the ones
/// before it.
/// </summary>
internal static class Program
{
	private static HighRiseValues s_values;
	private static HostToolbox s_toolbox;
	private static List<INodeInfo> s_tools;
	/// <summary>
	/// The experiment that show, set and describe act on. It is null until add, select or open sets
	/// it, so show or set before then throws, and Main reports that as an error.
	/// </summary>
	private static PrometheusAction s_current;
	/// <summary>
	/// Set by any command that throws. Reading still goes on, and the flag only decides the exit
	/// code.
	/// </summary>
	private static bool s_failed;

	private static int Main(string[] args)
	{
		s_values = new HighRiseValues("", new InstrumentProperties(true));
		s_toolbox = new HostToolbox(s_values);
		var factories = Factories.Get().SelectMany(p => p.MethodEditorFactories).ToList();
		// The shared toolbox is handed to every factory before any factory is asked for its nodes.
		foreach (var factory in factories) factory.Toolbox = s_toolbox;
		s_tools = factories.SelectMany(f => f.GetNodes()).ToList();

		var input = args.Length > 0 ? File.OpenText(args[0]) : Console.In;
		string line;
		while ((line = input.ReadLine()) != null)
		{
			// Everything from the first '#' on is dropped, so an argument can never contain '#'.
			// For example, "set Energy 30 # low" becomes "set Energy 30".
			line = line.Split('#')[0].Trim();
			if (line.Length == 0) continue;
			Console.WriteLine("> " + line);
			// Splits only at the first space: "set Resolution 70000" gives "set" and "Resolution
			// 70000".
			var parts = line.Split(new[] { ' ' }, 2);
			try
			{
				Run(parts[0], parts.Length > 1 ? parts[1].Trim() : "");
			}
			catch (Exception e)
			{
				Console.WriteLine("error: " + e.Message);
				s_failed = true;
			}
		}
		return s_failed ? 1 : 0;
	}

	private static void Run(string command, string rest)
	{
		// Used by set and instrument: "Resolution 70000" gives the name "Resolution" and the text
		// "70000", and any later spaces stay in the text.
		var words = rest.Split(new[] { ' ' }, 2);
		switch (command)
		{
			case "tools":
				foreach (var group in s_tools.Where(t => !t.Hidden).GroupBy(t => t.Group))
				{
					Console.WriteLine(group.Key + ":");
					foreach (var node in group.Select(t => (PrometheusAction)t.Node))
						Console.WriteLine("  " + node.PublicName + string.Concat(node.Children.OfType<PrometheusAction>().Select(c => " (with " + c.PublicName + ")")));
				}
				// Hidden tools are listed by serialization name, which is the name Open matches
				// XML elements against.
				Console.WriteLine("hidden: " + string.Join(", ", s_tools.Where(t => t.Hidden).Select(t => ((PrometheusAction)t.Node).SerializationName)));
				break;
			case "add":
				// The whole argument must equal a visible template's public name exactly, and the
				// first match wins.
				var tool = s_tools.FirstOrDefault(t => !t.Hidden && ((PrometheusAction)t.Node).PublicName == rest);
				if (tool == null) { Console.WriteLine("no template " + rest); break; }
				// Drop adds a copy, so the template in s_tools stays unchanged.
				var added = s_toolbox.Drop(tool.Node);
				if (added == null) { Console.WriteLine("refused"); break; }
				s_current = added;
				// Drop appends to the segment, so this count is the new experiment's 1-based
				// position as select expects it.
				Console.WriteLine("experiment " + s_toolbox.Method.Experiments.Count() + ": " + added.Get(DescriptionType.Name));
				break;
			case "select":
				// Positions are 1-based, so "select 2" picks the second experiment. Zero, too
				// large a number, or a non-number throws.
				s_current = s_toolbox.Method.Experiments.ElementAt(int.Parse(rest) - 1);
				Console.WriteLine(s_current.Get(DescriptionType.Name));
				break;
			case "show":
				Console.WriteLine("Name: " + s_current.Get(DescriptionType.Name));
				// Texts equal to the public name are skipped, and repeats are printed once.
				foreach (var type in new[] { DescriptionType.Text, DescriptionType.Description, DescriptionType.ShortDescription, DescriptionType.LongDescription, DescriptionType.Overview }
					.Select(t => s_current.Get(t)).Where(t => t != s_current.PublicName).Distinct())
					Console.WriteLine("Description: " + type);
				Show(s_current.PropertyContent);
				break;
			case "set":
				Set(s_current.PropertyContent, words[0], words.Length > 1 ? words[1] : "");
				break;
			case "describe":
				// The current experiment's properties are searched first, then the instrument
				// settings.
				var property = (s_current != null ? PropertyGrid.Find(s_current.PropertyContent, rest) : null) ?? PropertyGrid.Find(Settings(), rest);
				Console.WriteLine(property == null ? "no property " + rest : property.Description);
				break;
			case "instrument":
				if (rest.Length == 0) Show(Settings());
				else Set(Settings(), words[0], words.Length > 1 ? words[1] : "");
				break;
			case "role":
				// Names match case-insensitively, so "expert" works.
				s_values.UserRole = (UserRole)Enum.Parse(typeof(UserRole), rest, true);
				break;
			case "inclusion":
				s_toolbox.Method.Inclusion.Masses.Clear();
				// Masses are parsed with the invariant culture, so the decimal separator is '.'.
				// For example, "inclusion 524.26 1042.5" gives 2 rows.
				s_toolbox.Method.Inclusion.Masses.AddRange(rest.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries).Select(m => decimal.Parse(m, System.Globalization.CultureInfo.InvariantCulture)));
				Console.WriteLine(s_toolbox.Method.Inclusion.DataRows + " rows");
				break;
			case "save":
				s_toolbox.Save(rest);
				Console.WriteLine("saved " + rest);
				break;
			case "open":
				s_toolbox.Open(rest, s_tools);
				// Becomes null when the opened method has no experiments.
				s_current = s_toolbox.Method.Experiments.FirstOrDefault();
				Console.WriteLine("opened " + rest + ": " + string.Join(", ", s_toolbox.Method.Experiments.Select(e => e.Get(DescriptionType.Name))));
				break;
			case "audit":
				var entries = s_toolbox.Audit();
				foreach (var entry in entries) Console.WriteLine("  " + entry);
				Console.WriteLine(entries.Count + " entries");
				break;
			case "summary":
				Console.Write(s_toolbox.Summarize(SummaryMode.Report));
				Console.Write(s_toolbox.Summarize(SummaryMode.Text));
				foreach (var node in s_toolbox.Method.Experiments)
				{
					Console.WriteLine("Report of " + node.Get(DescriptionType.Name));
					Console.Write(HostToolbox.Report(node));
				}
				break;
			default:
				Console.WriteLine("unknown command " + command);
				break;
		}
	}

	/// <summary>
	/// Asked anew on each use, for segment 0 with the method's segment as parent.
	/// </summary>
	private static object Settings() { return s_values.GetSegmentSettingsUi(0, s_toolbox.Method.Segment); }

	private static void Show(object view)
	{
		// Hidden properties are left out, and categories keep the order in which they first
		// appear.
		foreach (var category in PropertyGrid.Read(view).Where(p => p.IsVisible).GroupBy(p => p.Category))
		{
			Console.WriteLine("[" + category.Key + "]");
			foreach (var p in category)
				Console.WriteLine("  " + p.DisplayName + " [" + p.Name + "]: " + p.Text + (p.IsReadOnly ? " (read-only)" : ""));
		}
	}

	private static void Set(object view, string name, string text)
	{
		var property = PropertyGrid.Find(view, name);
		// SetText gives null on success and otherwise the reason the text was refused. A missing
		// property is reported as a refusal too.
		var refused = property == null ? "no property " + name : property.SetText(text);
		Console.WriteLine(refused != null ? "refused: " + refused : property.DisplayName + " = " + property.Text);
	}
}
