// Stand-in for the Brimerel Method Editor host: the reporters (Brimerel.MethodEditor.Generic.Reporter) that an
// experiment's view informs, for the printed report and for the audit trail. Not the Method Editor itself.
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Brimerel.MethodEditor.Link;
using Brimerel.MethodEditor.Link.Data;
using Brimerel.MethodEditor.Link.PropertyGrids;

namespace Brimerel.MethodEditor.Generic.Reporter
{
	/// <summary>The plain reporter: the groups, and a "display name value unit" line per value.</summary>
	public class Reporter
	{
		private readonly List<string> m_groups = new List<string>();
		private string m_writtenGroup;
		private PrometheusActionView m_view;

		public Reporter() { Output = new StringBuilder(); }

		public StringBuilder Output { get; private set; }
		public virtual bool SupportsCfr21 { get { return false; } }
		public bool IsCfr21Reporter { get { return this is Cfr21Reporter; } }
		protected string Group { get { return m_groups.LastOrDefault(); } }
		/// <summary>The node whose view is reporting.</summary>
		protected PrometheusAction Node { get { return m_view.Node; } }

		/// <summary>Lets the view report its values.</summary>
		public void Report(PrometheusActionView view)
		{
			m_view = view;
			m_groups.Clear();
			view.Inform(this);
		}

		public void StackNewGroups(string group) { m_groups.Add(group); }

		public void PopStackNewGroups(string group)
		{
			if (m_groups.Count > 0) m_groups.RemoveAt(m_groups.Count - 1);
			m_groups.Add(group);
		}

		private static GridProperty Property(object view, string property)
		{
			return new GridProperty(view, view.GetType().GetProperty(property));
		}

		public string GetDisplayName(PrometheusActionView view, string property) { return Property(view, property).DisplayName; }

		public void AddValue(string property, PrometheusElements element) { AddValue(m_view.Node, property, element); }
		public void AddValue(string property, PrometheusElements element, decimal minimum, decimal maximum) { AddValue(m_view.Node, property, element); }
		public void AddValue(PrometheusAction node, string property, PrometheusElements element, decimal minimum, decimal maximum) { AddValue(node, property, element); }
		public void AddValue(PrometheusActionView view, string property, PrometheusElements element, decimal minimum, decimal maximum) { AddValue(view.Node, property, element); }
		public void AddValue(PrometheusActionView view, string property, object now, object before, decimal minimum, decimal maximum) { AddValue(view, property, now, before); }

		/// <summary>A value of a node's view, compared with the node's backup copy.</summary>
		public void AddValue(PrometheusAction node, string property, PrometheusElements element)
		{
			var now = Property(node.PropertyContent, property);
			var backup = node.Backup != null ? Property(node.Backup.PropertyContent, property) : now;
			Write(node, now, now.Text, backup.Text);
		}

		/// <summary>A value given now and before (null for the view's own value now).</summary>
		public void AddValue(PrometheusActionView view, string property, object now, object before)
		{
			var grid = Property(view, property);
			Write(view.Node, grid, Text(grid, now ?? grid.Value), Text(grid, before ?? now ?? grid.Value));
		}

		private static string Text(GridProperty grid, object value)
		{
			var range = value as Link.Toolbox.IRange;
			return range != null && !(range is IUiRange) ? ((IUiRange)grid.Value).CreateFrom(range).ToString() : grid.Format(value);
		}

		protected virtual void Write(PrometheusAction node, GridProperty property, string now, string before)
		{
			if (Group != m_writtenGroup) Output.AppendLine(m_writtenGroup = Group);
			Output.AppendLine("  " + property.DisplayName + "\t" + now);
		}
	}

	/// <summary>The audit trail's reporter: an entry for each value whose now and before differ.</summary>
	public class Cfr21Reporter : Reporter
	{
		public Cfr21Reporter(IList<Cfr21Entry> items) { CfrList = items; }

		public IList<Cfr21Entry> CfrList { get; private set; }
		public override bool SupportsCfr21 { get { return true; } }

		protected override void Write(PrometheusAction node, GridProperty property, string now, string before)
		{
			if (now != before)
				CfrList.Add(new Cfr21Entry(Cfr21Entry.CauseEdited, Node.Get(DescriptionType.Path) + "." + Group + "." + property.DisplayName, now, before));
		}
	}
}
