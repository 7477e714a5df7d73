/*
 * Builds the list of HighRise experiment tools that the editor's toolbox offers, using the
 * toolbox's instrument values, which must be a HighRiseValues instance. For each experiment
 * family, GetNodes adds HiddenTool wrappers for the current and the "1" experiment classes, then a
 * ToolTemplate under that class's template group. The TopN and QuanQual templates are built as a
 * linked full-scan/MS² pair and are added only when no specific experiment selection is set.
 * Toolbox must be assigned before GetNodes is called, because GetNodes reads InstrumentValues
 * through it.
 */
namespace Brimerel.MethodEditor.HighRise
{
	#region Usings

	using System.Collections;
	using System.Collections.Generic;
	using Brimerel.Exactive.Data;
	using Brimerel.MethodEditor.Generic;
	using Brimerel.MethodEditor.HighRise.FS;
	using Brimerel.MethodEditor.HighRise.QuanQual;
	using Brimerel.MethodEditor.HighRise.TargetedHcd;
	using Brimerel.MethodEditor.HighRise.TargetedSim;
	using Brimerel.MethodEditor.HighRise.TopN;
	using Brimerel.MethodEditor.Link;
	using Brimerel.MethodEditor.Link.Management;
	using Brimerel.MethodEditor.Link.Toolbox;
	using Brimerel.Prometheus.Data;

	#endregion

	/// <summary> This factory handles all HighRise tools. </summary>
	internal class HighRiseFactory : IFactory
	{
		#region Fields

		/// <summary>
		/// The toolbox.
		/// </summary>
		private IToolbox m_toolbox;
		
		#endregion

		#region Properties

		/// <summary> The public name. </summary>
		public string Name
		{
			get
			{
				return "HighRise";
			}
		}

		/// <summary> Instantiates the tools associated with this factory. </summary>
		public IList<INodeInfo> GetNodes()
		{
			// The cast throws if the toolbox supplies instrument values of another type, and a
			// null Toolbox fails here.
			var values = (HighRiseValues)Toolbox.InstrumentValues;

			var result = new List<INodeInfo>();

			result.Add(new HiddenTool(new PlainFullscan1(Toolbox, values)));
			result.Add(new HiddenTool(new PlainFullscan(Toolbox, values)));

			result.Add(new ToolTemplate(new PlainFullscan(Toolbox, values), PlainFullscan.Templates));

			#region TopN (DDA analysis)

			result.Add(new HiddenTool(new TopN_Fullscan1(Toolbox, values)));
			result.Add(new HiddenTool(new TopN_FullscanComponent1(Toolbox, values)));
			result.Add(new HiddenTool(new TopN_MsMs1(Toolbox, values)));

			result.Add(new HiddenTool(new TopN_Fullscan(Toolbox, values)));
			result.Add(new HiddenTool(new TopN_FullscanComponent(Toolbox, values)));
			result.Add(new HiddenTool(new TopN_MsMs(Toolbox, values)));
			var value = values.ExperimentSelection;
			// GetValueOrDefault maps a null selection to the default value, so the template is
			// added both when the selection is null and when it holds the default member.
			if (value.GetValueOrDefault() == default(Experiment.Selection))
			{
				// Don't show the placeholder templates for experiments we don't want to work with
				var fs = new TopN_Fullscan(Toolbox, values);
				var ms = new TopN_MsMs(Toolbox, values);
				// The MS² tool is linked as a child before wrapping. TopN_Fullscan.Accepts takes a
				// TopN_MsMs only while it has no children, so the template holds exactly one
				// paired child.
				Toolbox.EstablishLink(fs, ms);
				result.Add(new ToolTemplate(fs, TopN_Fullscan.Templates));
			}

			#endregion

			#region TargetedSIM

			result.Add(new HiddenTool(new TargetedSimFullscan1(Toolbox, values)));
			result.Add(new HiddenTool(new TargetedSimFullscan(Toolbox, values)));

			result.Add(new ToolTemplate(new TargetedSimFullscan(Toolbox, values), TargetedSimFullscan.Templates));

			#endregion

			#region TargetedHCD

			result.Add(new HiddenTool(new TargetedHcdFullscan1(Toolbox, values)));
			result.Add(new HiddenTool(new TargetedHcdFullscan(Toolbox, values)));

			result.Add(new ToolTemplate(new TargetedHcdFullscan(Toolbox, values), TargetedHcdFullscan.Templates));

			#endregion

			#region QuanQual

			result.Add(new HiddenTool(new QuanQualFullscan1(Toolbox, values)));
			result.Add(new HiddenTool(new QuanQualMsMs1(Toolbox, values)));

			result.Add(new HiddenTool(new QuanQualFullscan(Toolbox, values)));
			result.Add(new HiddenTool(new QuanQualMsMs(Toolbox, values)));
			// The selection is read again rather than reusing the earlier value.
			value = values.ExperimentSelection;
			if (value.GetValueOrDefault() == default(Experiment.Selection))
			{
				// Don't show the placeholder templates for experiments we don't want to work with
				var fs = new QuanQualFullscan(Toolbox, values);
				var ms = new QuanQualMsMs(Toolbox, values);
				Toolbox.EstablishLink(fs, ms);
				result.Add(new ToolTemplate(fs, QuanQualFullscan.Templates));
			}

			#endregion

			return result;
		}

		/// <summary> Gets or sets the toolbox. </summary>
		public IToolbox Toolbox
		{
			get
			{
				return m_toolbox;
			}

			set
			{
				// The field is stored first, so the null check and the propagation below both see
				// the new toolbox. A null value is stored but not passed on.
				m_toolbox = value;
				if (Toolbox != null)
				{
					((InstrumentValues)Toolbox.InstrumentValues).Toolbox = Toolbox;
				}
			}
		}

		#endregion
	}
}
