/*
 * A QuanQualMsMs variant that changes only its XML name, to "QuanQualMsMs.1"; construction and all
 * other behaviour come from the base class.
 */
using System.Drawing.Drawing2D;
using Brimerel.MethodEditor.Link;
using Brimerel.MethodEditor.Link.Toolbox;
using Brimerel.MethodEditor.Generic;
using Brimerel.MethodEditor.Link.Toolbox.Serialization;
using Brimerel.MethodEditor.Link.Data;
using Brimerel.MethodEditor.Link.PropertyGrids;


namespace Brimerel.MethodEditor.HighRise.QuanQual
{
class QuanQualMsMs1 : QuanQualMsMs
{
    internal QuanQualMsMs1(IToolbox toolbox, InstrumentValues instrumentValues) : base(toolbox, instrumentValues)
    {
    }


    protected override string XmlName
    {
        get {return "QuanQualMsMs.1";}
    }
}

}
