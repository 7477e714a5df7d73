using System;
using System.Collections.Generic;
using System.Text;
using Brimerel.MethodEditor.Generic;
using Brimerel.MethodEditor.Link;
using Brimerel.MethodEditor.Link.Data;
using Brimerel.MethodEditor.Link.PropertyGrids;
using Brimerel.MethodEditor.Link.Toolbox;
using Brimerel.MethodEditor.Link.Toolbox.Serialization;
using Brimerel.Prometheus;

namespace Brimerel.MethodEditor.HighRise.TargetedHcd
{
	/// <summary>
	/// Node for parallel reaction monitoring.
	/// </summary>
	internal class TargetedHcdFullscan : CannedExperiment
	{
		private TargetedHcdFullscanView m_view;

		/// <summary>
		/// The default NCE value.
		/// </summary>
		internal const decimal DefaultNce = 35;

		/// <summary>
		/// The experiment name.
		/// </summary>
		internal const string ExperimentName = @"PRM";

		/// <summary>
		/// The templates with which this experiment is shipped.
		/// </summary>
		internal const string Templates = "General";

		/// <summary>
		/// Initializes a new instance of the <see cref="TargetedHcdFullscan"/> class.
		/// </summary>
		/// <param name="toolbox">The toolbox.</param>
		/// <param name="instrumentValues">The instrument values.</param>
		internal TargetedHcdFullscan(IToolbox toolbox, InstrumentValues instrumentValues)
			: base(toolbox, instrumentValues, global::Brimerel.Prometheus.Resources.MethodQuanPrm)
		{
			// Relevant lists the elements this node uses. Check below strips several of them from
			// semantic checking.
			Relevant = PrometheusElements.ScanMassRange | PrometheusElements.IsolationRange |
				PrometheusElements.Resolution | PrometheusElements.IsolationOffset |
				PrometheusElements.MaxInjectTime | PrometheusElements.AgcTarget |
				PrometheusElements.Microscans |
				PrometheusElements.MsxCount |
				PrometheusElements.MsxIsochronousInjections |
				PrometheusElements.CollisionGasCutOff |
				PrometheusElements.Inclusion | PrometheusElements.Polarity;

			m_view = new TargetedHcdFullscanView(this);
			// These handlers are removed in Dispose. Any further handler added here must be
			// unsubscribed there too.
			MassRange.Changed += Range_Changed;
			IsolationRange.Changed += Range_Changed;
		}

		protected override void Dispose(bool disposeEvenManagedStuff)
		{
			if (disposeEvenManagedStuff)
			{
				try
				{
					MassRange.Changed -= Range_Changed;
					IsolationRange.Changed -= Range_Changed;
				}
				catch
				{
					// ignore nullpointer exceptions.
				}
			}

			base.Dispose(disposeEvenManagedStuff);
		}

		private void Range_Changed(object sender, EventArgs e)
		{
			// Range changes are ignored while loading. FinishDeserialization runs Recheck once,
			// after all ranges are set.
			if (InDeserialization)
				return;

			m_view.Recheck();
		}

		/// <summary>
		/// Gets the name of the XML tag.
		/// </summary>
		protected override string XmlName
		{
			// This tag is written to and read from stored methods, so changing it changes which
			// stored data is recognised.
			get { return "TargetedHcdFullscan.2"; }
		}

		/// <summary>
		/// Gets the view to embed into the element.
		/// </summary>
		public override IPrometheusActionView CoreView
		{
			get { return m_view; }
		}

		/// <summary>
		/// A node showing this node will not show a master node id (sender id,
		/// detector id). The latter is required for devices, as there might be
		/// more than one master to route the search to.
		/// </summary>
		protected override bool InheritParentsMasterId
		{
			get { return false; }
		}

		/// <summary>
		/// Gets the set of elements to check with regard to semantics.
		/// </summary>
		public override PrometheusElements Check
		{
			get
			{
				// The isolation range, isolation offset, mass range and collision gas cut-off are
				// excluded here. The isolation end and offset are clamped by the view's Recheck
				// whenever a range changes.
				return Relevant & ~(PrometheusElements.IsolationRange | PrometheusElements.IsolationOffset | PrometheusElements.MassRange | PrometheusElements.CollisionGasCutOff);
			}
		}

		/// <summary>
		/// Creates a new instance of this node type.
		/// </summary>
		/// <returns>The new instance.</returns>
		protected override PrometheusAction CreateNewInstance()
		{
			return new TargetedHcdFullscan(Toolbox, InstrumentValues);
		}

		/// <summary>
		/// Gets the minimum maximum injection time.
		/// </summary>
		public override decimal MaxInjectTimeMinimum
		{
			// The minimum sits one epsilon below the instrument minimum. The view displays that
			// minimum as "auto".
			get { return InstrumentValues.MaxInjectTimeMinimum - InstrumentValues.MaxInjectTimeEpsilon; }
		}

		/// <summary>
		/// Gets or sets the maximum injection time.
		/// </summary>
		public override decimal MaxInjectTime
		{
			// Reads and writes are routed to MaxInjectTimeAuto.
			get { return MaxInjectTimeAuto; }
			set { MaxInjectTimeAuto = value; }
		}

		/// <summary>
		/// Collects the storage state entries of this node.
		/// </summary>
		/// <param name="desired">The desired entry types.</param>
		/// <param name="items">The list to fill.</param>
		/// <param name="reset">The entry types to reset.</param>
		public override void GetStorageState(Cfr21Entry.Type desired, IList<Cfr21Entry> items, Cfr21Entry.Type reset)
		{
			if ((desired & Cfr21Entry.Type.Warning) != 0)
			{
				// The warning is raised only when an inclusion table exists and has no rows. If no
				// table is found, no warning is raised.
				ITableInclusion inclusion = NodeTools.FindLeaf<ITableInclusion>(Toolbox.FindUp<IMethod>(this));
				if (inclusion != null && inclusion.DataRows < 1)
				{
					// The path is built from invariant names so that it does not depend on the UI
					// language.
					string path = Get(DescriptionType.InvariantName) + ".General." + SummaryHelperInvariant.GetName(typeof(TargetedHcdFullscanView), "Inclusion");
					items.Add(new Cfr21Entry(Cfr21Entry.Type.Warning, "Inclusion list is empty", path));
				}
			}

			base.GetStorageState(desired, items, reset);
		}

		public override bool CanCollapse()
		{
			return true;
		}

		/// <summary>
		/// This is a leaf node: it can be collapsed but not expanded, and it accepts no children.
		/// </summary>
		public override bool CanExpand()
		{
			return false;
		}

		public override bool AcceptsInCompound(IAction orphan)
		{
			return false;
		}

		public override bool CanLinkTo(IAction parentCandidate)
		{
			return base.CanLinkTo(parentCandidate);
		}

		public override bool Accepts(INode orphan)
		{
			return false;
		}

		/// <summary>
		/// Sets the special values for this node and its children.
		/// </summary>
		public override void New()
		{
			// The delayed update batches all the assignments below into one update.
			using (GetDelayedUpdate())
			{
				base.New();

				HcdEnergies = new CollisionEnergies(InstrumentValues, new [] { DefaultNce });
				Inclusion = 1;
				UnderfillRatio = 0m;
				DynamicExclusion = 0;
				Loop_Count = 1;
				MassRange.Set(50M, InstrumentValues.MassRangeDefaultMaximum);
				// The default resolution depends on HasD20.
				Resolution = base.HasD20 ? 30000: 17500; // default resolution
				AgcTarget = 200000;
				MaxInjectTime = 100;
				DdMasterId = 0;
				// Start only holds IsolationWidthDummy; End carries the window width.
				IsolationRange.Start = InstrumentValues.IsolationWidthDummy;
				IsolationRange.End = InstrumentValues.IsolationWidthDefault;
				TargetSorting = 0;
				MsxIsochronousInjections = 1;

				// This must run last so that setting the defaults does not mark the node as
				// modified.
				ResetModified();
			}
		}

		/// <summary>
		/// Gets the name under which to show this node.
		/// </summary>
		public override string PublicName
		{
			get
			{
				return ExperimentName;
			}
		}

		/// <summary>
		/// Gets a string description of what this node will do to the current.
		/// </summary>
		/// <param name="description">The kind of description.</param>
		/// <returns>A string describing what the node will do.</returns>
		public override string Get(DescriptionType description)
		{
			switch (description)
			{
				case DescriptionType.ShortDescription:
				case DescriptionType.LongDescription:
					StringBuilder builder = new StringBuilder();
					builder.Append(@"Parallel Reaction Monitoring");
					// Only the short description mentions multiplexing.
					string plural = description == DescriptionType.ShortDescription && MsxCount > 1 ? string.Format(" multiplexed {0} times", MsxCount) : "";
					builder.Append(plural);
					builder.Append(" requires an inclusion list");
					return builder.ToString();
				case DescriptionType.Name:
					if (MsxCount > 1)
					{
						return string.Format(@"{0} multiplexed {1} times", ExperimentName, MsxCount);
					}
					// With an MSX count of 1 or less, the name comes from the base class.
					break;
			}

			return base.Get(description);
		}

		/// <summary>
		/// Deserializes the predefined values.
		/// </summary>
		/// <param name="values">The value set.</param>
		protected override void DeserializeValues(ISerializationDictionary values)
		{
			base.DeserializeValues(values);

			// Start is reset after the base load, and End is read from "Isolation_high" in m/z.
			IsolationRange.Start = InstrumentValues.IsolationWidthDummy;
			ISerializationAttributes attributes;
			IsolationRange.End = values.RetrieveDecimal("Isolation_high", out attributes, UnitsMz);
		}

		/// <summary>
		/// Finishes the deserialization by checking values range.
		/// </summary>
		/// <returns><c>false</c> if node can be deleted, else <c>true</c>.</returns>
		public override bool FinishDeserialization()
		{
			base.FinishDeserialization();
			m_view.Recheck();
			// This always returns true, so the node is never deleted after loading.
			return true;
		}
	}
}
