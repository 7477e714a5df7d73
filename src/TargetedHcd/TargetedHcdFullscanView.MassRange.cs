/*
 * Adds a Scan range entry to the view under the SIM category, shown only when MsxCount is above
 * one. Each read wraps the node's mass range in a new presenter from m_massFactory, and each write
 * copies the edited range back into the node.
 */
using System;
using System.ComponentModel;
using Brimerel.MethodEditor.Generic;
using Brimerel.MethodEditor.Generic.Reporter;
using Brimerel.MethodEditor.Link.PropertyGrids;

namespace Brimerel.MethodEditor.HighRise.TargetedHcd
{
	/// <summary>
	/// The view for <see cref="TargetedHcdFullscan"/>.
	/// </summary>
	internal partial class TargetedHcdFullscanView
	{
		private const string SIM = "SIM";

		[Browsable(false)]
		internal bool ShowMassRange
		{
			get { return MsxCount > 1; }
		}

		[Category(SIM)]
		[DisplayName(PromGlobal.SCAN_RANGE_NAME)]
		[DescriptionName(PromGlobal.SCAN_RANGE_NAME, typeof(HighRiseDescriptions))]
		[ShowIf("ShowMassRange")]
		[RefreshProperties(RefreshProperties.Repaint)]
		public IUiRange MassRange
		{
			get { return m_massFactory.CreateFrom(m_parent.MassRange); }
			set
			{
				m_parent.MassRange.Set(value);
			}
		}
	}
}
