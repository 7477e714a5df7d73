namespace Brimerel.MethodEditor.HighRise.TopN
{
	#region Usings

	using System;
	using System.Drawing;
	using System.Globalization;
	using System.Text;
	using Brimerel.Exactive.Data;
	using Brimerel.MethodEditor.Generic;
	using Brimerel.MethodEditor.Link;
	using Brimerel.MethodEditor.Link.Data;
	using Brimerel.MethodEditor.Link.Linq;
	using Brimerel.MethodEditor.Link.Toolbox;
	using Brimerel.Prometheus;

	#endregion

	/// <summary>
	/// A Top2 FullScan experiment: The container for a paired experiment: "FullMS" with (possibly empty) "Top2".
	/// The container itself has no specific values. All user settable values are on the child experiments. This class
	/// does contain methods for writing values to the child experiments and methods for establishing links between the
	/// child experiments.
	/// </summary>
	internal class TopN_Fullscan : CannedExperiment
	{
		#region Constants

		/// <summary> The experiment name for a container. </summary>
		internal const string ExperimentName = "Full MS / dd-MS² (TopN)";

		/// <summary> The experiment template group for all TopN templates. </summary>
		internal const string Templates = "General";

		#endregion

		#region Fields

		/// <summary> The view. </summary>
		private TopN_FullscanView m_view;

		/// <summary>
		/// The standard display image.
		/// </summary>
		private Image m_standardImage;

		/// <summary>
		/// The multiple display image.
		/// </summary>
		private Image m_multipleInstancesImage;
		#endregion

		#region Constructors and Destructors

		/// <summary> Initializes a new instance of the <see cref="TopN_Fullscan"/> class. </summary>
		/// <param name="toolbox"> An Instance of a toolbox, which is the interface to the host application. </param>
		/// <param name="instrumentValues"> An Instance of an <see cref="InstrumentValues"/> derived class. </param>
		internal TopN_Fullscan(IToolbox toolbox, InstrumentValues instrumentValues) : base(toolbox, instrumentValues, null)
		{
			// The container itself holds only header, mass range and scans. Its values for child
			// experiments are copied out to them.
			Relevant = PrometheusElements.Header | PrometheusElements.MassRange | PrometheusElements.Scans;
			m_view = new TopN_FullscanView(this);

			// Keeps IsolationRange equal to MassRange after every change.
			MassRange.Changed += MassRange_Changed;
		}

		#endregion

		#region Properties

		/// <summary>
		/// Releases the resources used by this instance.
		/// </summary>
		/// <param name="disposeEvenManagedStuff">
		/// true to explicitly release any managed resources.
		/// </param>
		protected override void Dispose(bool disposeEvenManagedStuff)
		{
			if (disposeEvenManagedStuff)
			{
				try
				{
					MassRange.Changed -= MassRange_Changed;
				}
				catch 
				{
				}

				// Each release is in its own try block so one failure skips neither the other
				// image nor base.Dispose.
				try 
				{
					// The empty using block only disposes the cached image. A null image is
					// skipped by using.
					using (var image = m_standardImage)
					{
					}
					// Clearing the field lets the Image getter reload the resource instead of
					// returning a disposed image.
					m_standardImage = null;
				}
				catch
				{
				}

				try 
				{
					using (var image = m_multipleInstancesImage)
					{
					}
					m_multipleInstancesImage = null;
				}
				catch 
				{
				}
			}

			base.Dispose(disposeEvenManagedStuff);
		}

		/// <summary>
		/// Handles the Changed event of the field MassRange. This makes sure that the isolation range always
		/// is the same as the mass range.
		/// </summary>
		/// <param name="sender"> Event source. </param>
		/// <param name="e"> Event information to send to registered event handlers. </param>
		private void MassRange_Changed(object sender, EventArgs e)
		{
			IsolationRange.Set(MassRange);
		}

		/// <summary>
		/// Creates the component.
		/// </summary>
		/// <returns></returns>
		protected virtual TopN_FullscanComponent CreateComponent()
		{
			return new TopN_FullscanComponent(Toolbox, InstrumentValues);
		}

		/// <summary>
		/// Sets the number of component children in our compound.
		/// </summary>
		/// <param name="count"> The number of components. </param>
		internal void SetCompoundChildren(int count)
		{
			// A negative count is treated as 0, which removes every component.
			count = Math.Max(count, 0);
			var linkCount = CompoundChildren.Count;
			// Components are destroyed from the last index downward so the remaining indices stay
			// valid while removing.
			for (var i = linkCount - 1; i >= count; i--)
			{
				Toolbox.Destroy(CompoundChildren[i]);
			}
			
			bool doChange = false;
			// New components are added only when the count grows. doChange is set only then, never
			// for removals.
			for (var i = linkCount; i < count; i++ )
			{
				doChange = true;
				TopN_FullscanComponent tool = CreateComponent();
				// Values are copied before linking, so each component starts with the container's
				// current settings.
				CopyRelevantData(tool);
				Toolbox.EstablishLink(this, tool, true);
			}

			// Content is reported as changed even when the count was unchanged.
			FireContentChanged();
			Toolbox.SelectionUpdated(doChange);
		}
		#endregion

		#region Public Properties

		/// <summary>
		/// Gets the paired TopN experiment.
		/// </summary>
		internal TopN_MsMs MsMs
		{
			get 
			{
				// Accepts admits only one TopN_MsMs child. Any other first child would make this
				// cast throw.
				return Children.Count == 0 ? null : (TopN_MsMs)Children[0];
			}
		}

		/// <summary>
		/// Selects an image to use when displaying this tool.
		/// </summary>
		/// <value></value>
		public override Image Image
		{
			get 
			{
				var msms = MsMs;
				// Several scans are shown when the product exceeds 1, e.g. MsxCount 1 with
				// Loop_Count 10 gives 10.
				if ((msms != null) && (msms.MsxCount * msms.Loop_Count > 1))
				{
					// Resources are loaded lazily once and kept until Dispose.
					if (m_multipleInstancesImage == null)
					{
						m_multipleInstancesImage = Resources.MethodTopNs;
					}

					return m_multipleInstancesImage;
				}

				if (m_standardImage == null)
				{
					m_standardImage = Resources.MethodTopN;
				}

				return m_standardImage;
			}
		}

		#endregion

		#region Properties

		/// <summary>
		/// Returns the underlying type of this experiment. This is used as a string identifier for both native services and xml serialization.
		/// </summary>
		/// <value> The name of the template. </value>
		protected override string XmlName
		{
			get
			{
				return "TopN.2";
			}
		}

		/// <summary>
		/// Specifies a view for this action.
		/// </summary>
		/// <value> Specifies a view for this action. </value>
		public override IPrometheusActionView CoreView
		{
			get
			{
				return m_view;
			}
		}
		#endregion

		/// <summary>
		/// Gets a value indicating whether to inherit the parents master id.
		/// </summary>
		/// <value>The parents master id.</value>
		protected override bool InheritParentsMasterId
		{
			get
			{
				return false;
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
				// Loop and child links are excluded from the semantic check.
				return Relevant & ~ (PrometheusElements.Loop | PrometheusElements.Children);
			}
		}

		/// <summary>
		/// Creates a twin of this instance. Any cached values may be invalidated and any new values copied.
		/// </summary>
		/// <returns> A fresh copy of this instance. This new instance is of the same type and has the same values but does not have and references to other tools on the right. </returns>
		protected override PrometheusAction CreateNewInstance()
		{
			return new TopN_Fullscan(Toolbox, InstrumentValues);
		}

		#region Public Properties

		/// <summary>
		/// The minimum for the maximum inject time.
		/// </summary>
		/// <value> Returns the minimum value which may be written into the <see cref="MaxInjectTime"/> property. </value>
		public override decimal MaxInjectTimeMinimum
		{
			get
			{
				// One epsilon below the instrument minimum, e.g. minimum 10 and epsilon 0.5 give
				// 9.5.
				return InstrumentValues.MaxInjectTimeMinimum - InstrumentValues.MaxInjectTimeEpsilon;
			}
		}

		/// <summary> Gets or sets the maximum injection time. </summary>
		/// <value> Specifies the maximum amount of time the Exactive will wait for the AGC.. </value>
		public override decimal MaxInjectTime
		{
			get
			{
				return MaxInjectTimeAuto;
			}

			set
			{
				MaxInjectTimeAuto = value;
			}
		}
		#endregion

		#region Public Methods and Operators

		/// <summary> Indicate whether we can be collapsed. </summary>
		/// <returns> true if we can be collapsed, false if not. </returns>
		public override bool CanCollapse()
		{
			return true;
		}

		/// <summary> Indicate whether this instance can be expanded. </summary>
		/// <returns> true if we can be expanded, false if not. </returns>
		public override bool CanExpand()
		{
			return false;
		}

		/// <summary>
		/// The request-accept mechanism. Returns true meaning that we accepted, so the requesting part knows the target will react on this connection. (copy-constructors)
		/// </summary>
		/// <param name="orphan"> The requesting part. </param>
		/// <returns> true if we accepted, false if not. </returns>
		public override bool AcceptsInCompound(IAction orphan)
		{
			// Only TopN_FullscanComponent instances can join the compound. Null is refused.
			if (orphan == null)
			{
				return false;
			}

			if (orphan is TopN_FullscanComponent)
			{
				return true;
			}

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
			return base.CanLinkTo(parentCandidate);
		}

		/// <summary>
		/// The request-accept mechanism. Returns true meaning that we accepted, so the requesting part knows the target will react on this connection.
		/// </summary>
		/// <param name="orphan"> The requesting part. </param>
		/// <returns> true if we accepted, false if not. </returns>
		public override bool Accepts(INode orphan)
		{
			if (orphan == null)
			{
				return false;
			}

			// At most one child experiment is allowed.
			if (Children.Count > 0)
			{
				return false;
			}

			if (orphan is TopN_MsMs)
			{
				return true;
			}

			return false;
		}

		/// <summary> Resets the experiment to defaults. </summary>
		public override void New()
		{
			using (GetDelayedUpdate())
			{
				base.New();
				HcdEnergies = new CollisionEnergies(InstrumentValues, new[] { 0m });
				AgcTarget = 1000000;
				MaxInjectTime = 100;
				// Setting the mass range fires MassRange_Changed, which copies it into the
				// isolation range.
				MassRange.Set(50, InstrumentValues.MassRangeDefaultMaximum);
				// The isolation range is also set directly, so both ranges match even if the
				// Changed handler does not run inside the delayed-update scope.
				IsolationRange.Set(MassRange);
				ResetModified();
			}
		}

		/// <summary> Gets the experiment name; only for presentation purposes. </summary>
		public override string PublicName
		{
			get
			{
				return ExperimentName;
			}
		}

		/// <summary>
		/// Returns the description of this instance.
		/// </summary>
		/// <param name="description">The desired description level</param>
		/// <returns>A text in the desired verbosity</returns>
		public override string Get(DescriptionType description)
		{
			var builder = new StringBuilder();
			// "N" stands in when there is no TopN_MsMs child or its Loop_Count is not positive.
			// Loop_Count 5 gives "Top5".
			var loopCount = "N";
			if (Children.Count > 0)
			{
				var msms = Children[0] as TopN_MsMs;
				if ((msms != null) && (msms.Loop_Count > 0))
				{
					// Invariant culture keeps the digits independent of the UI culture.
					loopCount = msms.Loop_Count.ToString(CultureInfo.InvariantCulture);
				}
			}
			
			switch (description)
			{
				case DescriptionType.Simple:
					return "Full MS / data dependent TopN";
				case DescriptionType.Verbose:
					builder.Append("Full MS / data dependent Top");
					builder.Append(loopCount);
					if (CompoundChildren.Count > 0)
					{
						// The count shown is the component count plus one, e.g. 2 components give
						// "in 3 scan ranges".
						builder.AppendFormat(" in {0} scan ranges", CompoundChildren.Count + 1);
					}

					return builder.ToString();
				case DescriptionType.Description:
					builder.Append("Top");
					builder.Append(loopCount);
					if (CompoundChildren.Count > 0)
					{
						builder.AppendFormat(" in {0} scan ranges", CompoundChildren.Count + 1);
					}

					return builder.ToString();
				default:
					return base.Get(description);
			}
		}
		#endregion
	}
}
