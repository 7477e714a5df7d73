namespace Brimerel.MethodEditor.HighRise.TopN
{
	using Brimerel.Exactive.Data;
	using Brimerel.MethodEditor.Generic;
	using Brimerel.MethodEditor.Link;
	using Brimerel.MethodEditor.Link.Toolbox;

	/// <summary>
	/// A Top2 FullScan experiment: The container for a paired experiment: "FullMS" with (possibly empty) "Top2".
	/// The container itself has no specific values. All user settable values are on the child experiments. This class
	/// does contain methods for writing values to the child experiments and methods for establishing links between the
	/// child experiments.
	/// </summary>
	internal class TopN_Fullscan1 : TopN_Fullscan
	{
		#region Constructors and Destructors

		/// <summary> Initializes a new instance of the <see cref="TopN_Fullscan1"/> class. </summary>
		/// <param name="toolbox"> An Instance of a toolbox, which is the interface to the host application. </param>
		/// <param name="instrumentValues"> An Instance of an <see cref="InstrumentValues"/> derived class. </param>
		internal TopN_Fullscan1(IToolbox toolbox, InstrumentValues instrumentValues) : base(toolbox, instrumentValues)
		{
		}

		#endregion

		#region Properties

		/// <summary> Returns the underlying type of this experiment. This is used as a string identifier for both native services and xml serialization. </summary>
		/// <value> The name of the template. </value>
		protected override string XmlName
		{
			get
			{
				// This string is the identifier written to xml and handed to native services, so
				// changing it changes how stored methods and native calls name this experiment. It
				// also differs from TopNComponent.1 and TopNComponent.2, which the component
				// classes use.
				return "TopN.1";
			}
		}
		#endregion
	}
}
