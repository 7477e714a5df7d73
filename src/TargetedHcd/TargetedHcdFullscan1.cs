/*
 * Variant of TargetedHcdFullscan that keeps all of the base behaviour and differs only in the XML
 * element name it serializes under.
 */
using Brimerel.MethodEditor.Generic;
using Brimerel.MethodEditor.Link;
using Brimerel.MethodEditor.Link.Data;
using Brimerel.MethodEditor.Link.PropertyGrids;
using Brimerel.MethodEditor.Link.Toolbox;
using Brimerel.MethodEditor.Link.Toolbox.Serialization;

namespace Brimerel.MethodEditor.HighRise.TargetedHcd
{
	internal class TargetedHcdFullscan1 : TargetedHcdFullscan
	{
		internal TargetedHcdFullscan1(IToolbox toolbox, InstrumentValues instrumentValues)
			: base(toolbox, instrumentValues)
		{
		}

        protected override string XmlName { get { return "TargetedHcdFullscan.1"; } }
	}
}
