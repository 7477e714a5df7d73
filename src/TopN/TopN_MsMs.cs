/*
 * Models the MS/MS child action of a TopN method, which sits under a full scan and is not drawn.
 * It links only to a TopN_Fullscan that is not a TopN_FullscanComponent, and it accepts no
 * children. When the parent reports a content change, when its isolation range changes, or when
 * deserialization finishes, it rechecks its view. The parent and end-of-deserialization paths also
 * copy the parent's polarity and source energy. TopN_MsMs1 behaves the same but serializes under
 * an older XML name.
 */
namespace Brimerel.MethodEditor.HighRise.TopN
{
	using System;
	using System.Drawing;
	using System.Xml;

	using Link = Brimerel.MethodEditor.Link;
	using Toolbox = Brimerel.MethodEditor.Link.Toolbox;

	using Generic = Brimerel.MethodEditor.Generic;

	/// <summary>
	/// A MS/MS measurement activity collecting product ions of the activation following. 
	/// </summary>
	internal class TopN_MsMs : HighRiseAction
	{
		internal const decimal DefaultNce = 30M;
		private TopN_MsMsView m_view;

		/// <param name="toolbox">Toolbox instance</param>
		/// <param name="instrumentValues">Method bucket</param>
		internal TopN_MsMs(Toolbox.IToolbox toolbox, Generic.InstrumentValues instrumentValues)
			: base(toolbox, instrumentValues)
		{
			// A fixed flag combination marks the elements this action carries; Check later masks
			// some of them out.
			Relevant = (Generic.PrometheusElements)295782317950L;

			// The view is created before subscribing to IsolationRange.Changed, because
			// Range_Changed calls it without a null test.
			m_view = new TopN_MsMsView(this);

			IsolationRange.Changed += Range_Changed;

			// Copies polarity and energy only if a TopN_Fullscan parent is already set; otherwise
			// it just rechecks the view.
			Parent_ContentChanged();
		}

		/// <summary>
		/// Disposes all unmanaged and managed members of the class TopN_MsMs.
		/// </summary>
		/// <param name="disposeEvenManagedStuff">true to release managed resources as well</param>
		protected override void Dispose(bool disposeEvenManagedStuff)
		{
			// Errors from unsubscribing are swallowed so that base disposal still runs.
			if (disposeEvenManagedStuff)
			{
				// release managed resources here
				try { IsolationRange.Changed -= Range_Changed; }
				catch { }
			}
			base.Dispose(disposeEvenManagedStuff);
		}

		private void Range_Changed(object sender, EventArgs e)
		{
			// Skipped while loading; FinishDeserialization calls Parent_ContentChanged once values
			// are complete.
			if (InDeserialization) return;
			m_view.Recheck();
		}

		private void Parent_ContentChanged()
		{
			if (InDeserialization) return;
			if (m_view != null) m_view.Recheck();
			var fullscan = Parent as TopN_Fullscan;
			if (fullscan != null)
			{
				Polarity = fullscan.Polarity;
				SourceEnergy = fullscan.SourceEnergy;
			}
		}
		/// <summary>
		/// Event-signature overload used for subscribing to the parent's ContentChanged.
		/// </summary>
		private void Parent_ContentChanged(object sender, EventArgs e)
		{
			Parent_ContentChanged();
		}

		#region overrides for members of Generic.PrometheusAction

		protected override string XmlName
		{
			get { return "TopN_MsMs.2"; }
		}

		public override Generic.IPrometheusActionView CoreView { get { return m_view; } }

		protected override bool InheritParentsMasterId
		{ get { return false; } }

		/// <summary>
		/// Validation covers the Relevant flags minus a fixed mask, so those masked elements are
		/// kept but not checked.
		/// </summary>
		public override Generic.PrometheusElements Check { get { return Relevant & ~(Generic.PrometheusElements)0xC0000044L; } }

		protected override Generic.PrometheusAction CreateNewInstance()
		{
			return new TopN_MsMs(Toolbox, InstrumentValues);
		}

		/// <summary>
		/// The instrument minimum is lowered by its epsilon, so a value exactly at the minimum
		/// still passes.
		/// </summary>
		public override decimal MaxInjectTimeMinimum { get { return InstrumentValues.MaxInjectTimeMinimum - InstrumentValues.MaxInjectTimeEpsilon; } }
		/// <summary>
		/// The explicit inject time is stored in the automatic inject-time value.
		/// </summary>
		public override decimal MaxInjectTime { get { return MaxInjectTimeAuto; } set { MaxInjectTimeAuto = value; } }

		public override bool CanCollapse()
		{
			return true;
		}
		public override bool CanExpand()
		{
			return false;
		}

		// Children are not accepted
		public override bool AcceptsInCompound(Link.IAction orphan) { return false; }
		public override bool CanLinkTo(Link.IAction parentCandidate)
		{
			if (parentCandidate == null) return false;
			// A null candidate or a TopN_FullscanComponent is rejected even though the latter may
			// derive from TopN_Fullscan.
			return parentCandidate is TopN_Fullscan && !(parentCandidate is TopN_FullscanComponent);
		}
		public override bool Accepts(Link.INode orphan) { return false; }

		public override Link.IAction Parent
		{
			get { return base.Parent; }
			set
			{
				// handle events on parent...
				if (Parent != null) Parent.ContentChanged -= Parent_ContentChanged;
				base.Parent = value;
				if (Parent != null)
				{
					Parent.ContentChanged += Parent_ContentChanged;
					Parent_ContentChanged();
				}
			}
		}

		public override void Layout(Toolbox.IPosition upperLeft)
		{
			// Bounds collapse to the range -1 to 0 so the component takes no space; upperLeft is
			// ignored and the paint methods draw nothing.
			Toolbox::IRange tinyRange = Toolbox.CreateRange(-1M, 0M);
			CoreBounds.RangeX = tinyRange;
			CoreBounds.RangeY = tinyRange;
			Bounds.RangeX = tinyRange;
			Bounds.RangeY = tinyRange;
		}

		public override void New()
		{
			// Change notifications are batched, and ResetModified leaves the defaults unmarked as
			// edits.
			using (GetDelayedUpdate())
			{
				base.New();

				HcdEnergies = new Generic.CollisionEnergies(InstrumentValues, new decimal[] { DefaultNce });
				AgcTarget = 100000;
				MaxInjectTime = 50M;
				Loop_Count = 5;

				MassRange.Set(50M, InstrumentValues.MassRangeDefaultMaximum);

				// Start holds a placeholder width and End the real isolation width;
				// DeserializeValues restores the same pair.
				IsolationRange.Start = InstrumentValues.IsolationWidthDummy;
				IsolationRange.End = InstrumentValues.IsolationWidthDefault;

				ResetModified();
			}
		}

		public override string PublicName { get { return "Full MS / dd-MS² (TopN) MS² component"; } }

		public override void SerializationPrepare(Toolbox.Serialization.ICounter counter)
		{
			base.SerializationPrepare(counter);
			var fullscan = Parent as TopN_Fullscan;
			// Because InheritParentsMasterId is false, the parent's MasterId is written to
			// DdMasterId explicitly.
			if (fullscan != null) DdMasterId = fullscan.MasterId;
		}

		public override XmlNode Serialize(XmlNode parent)
		{
			var previousRelevant = Relevant;
			// With any HCD energies, MassRange is left out of the written XML, and the previous
			// flags are restored afterwards.
			if (HcdEnergies.Count > 0) Relevant = previousRelevant & ~Generic.PrometheusElements.MassRange;
			var node =  base.Serialize(parent);
			Relevant = previousRelevant;
			return node;
		}

		#region Serialization + deserialization

		protected override void DeserializeValues(Toolbox.Serialization.ISerializationDictionary values)
		{
			base.DeserializeValues(values);

			IsolationRange.Start = InstrumentValues.IsolationWidthDummy;
			Toolbox.Serialization.ISerializationAttributes attributes;
			IsolationRange.End = values.RetrieveDecimal("Isolation_high", out attributes, UnitsMz);
		}

		public override bool FinishDeserialization()
		{
			base.FinishDeserialization();
			Parent_ContentChanged();
			return true;
		}

		#endregion

		public override void PaintLink(Graphics g, Link.IActivityNode parent, Link.IActivityNode child, Region region, decimal scale) { }
		public override void PaintItem(Graphics g, Link.IActivityNode node, Region region, decimal scale) { }
		public override void PaintIcon(Graphics g, Link.IActivityNode node, Toolbox.IArea position, Link.INodeVisualState state, decimal scale) { }

		#endregion
	}

	internal class TopN_MsMs1 : TopN_MsMs
	{
		internal TopN_MsMs1(Toolbox.IToolbox toolbox, Generic.InstrumentValues instrumentValues)
			: base(toolbox, instrumentValues) { }

		#region Overrides based on the change, could be seen as an outright update...

		protected override string XmlName
		{
			get { return "TopN_MsMs.1"; }
		}

		#endregion
	}
}
