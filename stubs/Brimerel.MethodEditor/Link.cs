// Stand-in for the Brimerel Method Editor host: the host's link interfaces (Brimerel.MethodEditor.Link),
// written from the HighRise plug-in's calls. Not the Method Editor itself.
using System;
using System.Collections.Generic;
using System.Drawing;
using Brimerel.MethodEditor.Link.Toolbox;

namespace Brimerel.MethodEditor.Link
{
	/// <summary>A node of the method tree; it tells when its content changed.</summary>
	public interface INode
	{
		event EventHandler ContentChanged;
	}

	/// <summary>A node that can be linked to a parent and holds children.</summary>
	public interface IAction : INode
	{
		IAction Parent { get; set; }
		IList<IAction> Children { get; }
		IList<IAction> CompoundChildren { get; }
		bool CanLinkTo(IAction parentCandidate);
		bool Accepts(INode orphan);
		bool AcceptsInCompound(IAction orphan);
	}

	public interface ISegment : IAction { }
	public interface ITemplate : IAction { }
	public interface IMethod : IAction { }
	public interface IActivityNode { }
	public interface INodeVisualState { }
	public interface ICannedExperiment
	{
		Image Image { get; }
		IImageManager ImageManagerForAdapter { get; set; }
		void PaintTextForAdapter(Graphics g, IArea inner, decimal scale);
	}
	public interface ICopyTo<T> { void CopyTo(T o); }

	/// <summary>The method's inclusion list.</summary>
	public interface ITableInclusion : IAction
	{
		int DataRows { get; }
	}

	public enum DescriptionType
	{
		Name, Short, Simple, Text, Pictogram, Description, ShortDescription, LongDescription, Verbose, Overview, Tooltip,
		Path, Trace, InvariantName
	}

	public static class NodeTools
	{
		/// <summary>The first node of type T below root, depth first.</summary>
		public static T FindLeaf<T>(IAction root) where T : class
		{
			if (root == null) return null;
			if (root is T) return (T)root;
			foreach (var list in new[] { root.Children, root.CompoundChildren })
				foreach (var child in list)
				{
					var found = FindLeaf<T>(child);
					if (found != null) return found;
				}
			return null;
		}
	}

	public static class Attributes
	{
		public static bool HasAttribute<T>(object o) where T : Attribute
		{
			return o != null && Attribute.IsDefined(o.GetType(), typeof(T));
		}
	}
}

namespace Brimerel.MethodEditor.Link.Linq
{
	/// <summary>Placeholder of the host's tree queries; the plug-in imports the namespace only.</summary>
	public static class NodeQueries { }
}

namespace Brimerel.MethodEditor.Link.Data
{
	public interface IChanged
	{
		event EventHandler Changed;
	}

	/// <summary>One entry of the audit trail (21 CFR Part 11) or of the storage state.</summary>
	public class Cfr21Entry
	{
		[Flags]
		public enum Type { None = 0, Modification = 1, GlobalSettings = 2, Warning = 4, StorageFull = 8, FeatureError = 16, All = 31 }

		public const string CauseEdited = "Edited";
		public const string CauseAdded = "Added";
		public const string CauseDeleted = "Deleted";
		public const string BaseGC = "EI/CI Source.";

		public Cfr21Entry(string cause, string path) : this(cause, path, null, null) { }
		public Cfr21Entry(string cause, string path, string after) : this(cause, path, after, null) { }
		public Cfr21Entry(string cause, string path, string after, string before)
		{
			Kind = Type.Modification; Cause = cause; Path = path; After = after; Before = before;
		}
		public Cfr21Entry(Type kind, string text, string path)
		{
			Kind = kind; Cause = text; Path = path;
		}

		public Type Kind { get; private set; }
		public string Cause { get; private set; }
		public string Path { get; private set; }
		public string After { get; private set; }
		public string Before { get; private set; }

		public override string ToString()
		{
			if (Kind != Type.Modification) return Kind + ": " + Cause + " (" + Path + ")";
			return Cause + ": " + Path + (After != null ? " = " + After : "") + (Before != null ? " (was " + Before + ")" : "");
		}
	}
}

namespace Brimerel.MethodEditor.Link.Management
{
	/// <summary>What a plug-in assembly offers the host.</summary>
	public interface IFactoryProvider
	{
		IList<IFactory> MethodEditorFactories { get; }
	}

	public interface IFactory
	{
		string Name { get; }
		IToolbox Toolbox { get; set; }
		IList<INodeInfo> GetNodes();
	}

	public interface INodeInfo
	{
		IAction Node { get; }
		string Group { get; }
		bool Hidden { get; }
	}

	/// <summary>A tool the host knows (to open methods) but does not offer.</summary>
	public class HiddenTool : INodeInfo
	{
		public HiddenTool(IAction node) { Node = node; }
		public IAction Node { get; private set; }
		public string Group { get { return null; } }
		public bool Hidden { get { return true; } }
	}

	/// <summary>A tool offered in the toolbox under a group.</summary>
	public class ToolTemplate : INodeInfo
	{
		public ToolTemplate(IAction node, string group) { Node = node; Group = group; }
		public IAction Node { get; private set; }
		public string Group { get; private set; }
		public bool Hidden { get { return false; } }
	}
}
