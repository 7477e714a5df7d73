namespace Brimerel.MethodEditor.HighRise.TopN
{
	#region Usings

	using Brimerel.Exactive.Data;
	using Brimerel.MethodEditor.Generic;
	using Brimerel.MethodEditor.Link;
	using Brimerel.MethodEditor.Link.Toolbox;
	using Brimerel.Prometheus;

	#endregion

	/// <summary> A subcomponent for the scan component - this feeds into the paired TopN. This is a leaf in the container. </summary>
	internal class TopN_FullscanComponent : TopN_Fullscan
	{
		#region Constructors and Destructors

		/// <summary> Initializes a new instance of the <see cref="TopN_FullscanComponent"/> class. </summary>
		/// <param name="toolbox"> An Instance of a toolbox, which is the interface to the host application. </param>
		/// <param name="instrumentValues"> An Instance of an <see cref="InstrumentValues"/> derived class. </param>
		internal TopN_FullscanComponent(IToolbox toolbox, InstrumentValues instrumentValues) : base(toolbox, instrumentValues)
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
				// Serialized identifier of the base component. The subclass
				// TopN_FullscanComponent1 overrides it with TopNComponent.1.
				return "TopNComponent.2";
			}
		}

		/// <summary>
		/// Gets a value indicating whether to inherit the parents master id.
		/// </summary>
		/// <value>The parents master id.</value>
		protected override bool InheritParentsMasterId
		{
			get
			{
				// The component shares its parent's master id rather than keeping its own.
				return true;
			}
		}

		/// <summary>
		/// Gets a value indicating whether this instance can check the connection to a possible child.
		/// </summary>
		/// <value><c>true</c> if this instance can check; otherwise, <c>false</c>.</value>
		public override PrometheusElements Check
		{
			get
			{
				// No flags are set because, as a leaf, the component has no child connection to
				// check.
				return 0;
			}
		}

		/// <summary>
		/// Creates a twin of this instance. Any cached values may be invalidated and any new values copied.
		/// </summary>
		/// <returns> A fresh copy of this instance. This new instance is of the same type and has the same values but does not have and references to other tools on the right. </returns>
		protected override PrometheusAction CreateNewInstance()
		{
			return new TopN_FullscanComponent(Toolbox, InstrumentValues);
		}
		#endregion

		#region Public Methods and Operators

		/// <summary>
		/// The request-accept mechanism. Returns true meaning that we accepted, so the requesting part knows the target will react on this connection. (copy-constructors)
		/// </summary>
		/// <param name="orphan"> The requesting part. </param>
		/// <returns> true if we accepted, false if not. </returns>
		public override bool AcceptsInCompound(IAction orphan)
		{
			// As a leaf, a component never takes an orphan into a compound, whatever the orphan's
			// type.
			return false;
		}

		/// <summary>
		/// The link-request mechanism. Returns the intermediate result of a <see cref="Accepts"/> preflight.
		/// The given parent may still decline for other reasons (e.g. if it has already a parent and would get two)!
		/// </summary>
		/// <param name="parentCandidate"> The candidate we want to connect to our left. </param>
		/// <returns> true in case we would accept them back, false if not. </returns>
		public override bool CanLinkTo(IAction parentCandidate)
		{
			// A missing candidate is never a valid parent.
			if (parentCandidate == null)
			{
				return false;
			}

			// The is checks also match subclasses, so any full scan container such as
			// TopN_Fullscan1 is accepted as a parent, while every component,
			// TopN_FullscanComponent1 included, is refused. Components therefore never link to
			// each other.
			if (parentCandidate is TopN_Fullscan && !(parentCandidate is TopN_FullscanComponent))
			{
				return true;
			}

			return false;
		}

		/// <summary> Gets the experiment name; only for presentation purposes. </summary>
		public override string PublicName
		{
			get
			{
				// Display text only; the identity used for serialization comes from XmlName, not
				// from this text.
				return "Full MS / dd-MS² (TopN) component";
			}
		}
		#endregion
	}

	/// <summary> A subcomponent for the scan component - this feeds into the paired TopN. This is a leaf in the container. </summary>
	internal class TopN_FullscanComponent1 : TopN_FullscanComponent
	{
		#region Constructors and Destructors

		/// <summary> Initializes a new instance of the <see cref="TopN_FullscanComponent1"/> class. </summary>
		/// <param name="toolbox"> An Instance of a toolbox, which is the interface to the host application. </param>
		/// <param name="instrumentValues"> An Instance of an <see cref="InstrumentValues"/> derived class. </param>
		internal TopN_FullscanComponent1(IToolbox toolbox, InstrumentValues instrumentValues) : base(toolbox, instrumentValues)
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
				// Distinct from the base component's TopNComponent.2, so serialized methods can
				// tell the two component types apart.
				return "TopNComponent.1";
			}
		}
		#endregion
	}
}
