/*
 * Models the MS² part of a targeted-SIM / dd-MS² scan as a child action whose only allowed parent
 * is a QuanQualFullscan. While it is linked, it listens to the parent's ContentChanged and copies
 * the parent's Polarity and SourceEnergy on each change. Any change to its own IsolationRange
 * makes its view recheck limits. Both handlers return early while InDeserialization is set, and
 * FinishDeserialization runs the sync once afterwards. The action has a degenerate layout and
 * empty paint methods, and on save it stores the parent's MasterId as DdMasterId.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using Brimerel.MethodEditor.Link;
using Brimerel.MethodEditor.Link.Toolbox;
using Brimerel.MethodEditor.Generic;
using Brimerel.MethodEditor.Link.Toolbox.Serialization;
using Brimerel.MethodEditor.Link.Data;
using Brimerel.MethodEditor.Link.PropertyGrids;


namespace Brimerel.MethodEditor.HighRise.QuanQual
{
class QuanQualMsMs : HighRiseAction
{
    internal const decimal DefaultNce=35;

    /// <summary>
    /// Element masks: the first is removed from Relevant to form Check, and the second is added to
    /// Relevant in the constructor.
    /// </summary>
    const PrometheusElements UncheckedElements = (PrometheusElements)0xC0000000L;
    const PrometheusElements AdditionalRelevantElements = (PrometheusElements)0x4D043C808L;

    QuanQualMsMsView m_view;

    /// <summary>
    /// Relevant is set and the view is created before Parent_ContentChanged runs, so that call
    /// reaches Recheck. The IsolationRange handler is hooked last and removed again in Dispose.
    /// </summary>
    internal QuanQualMsMs(IToolbox toolbox, InstrumentValues instrumentValues) : base(toolbox, instrumentValues)
    {
        Relevant = PrometheusElements.Runtime | PrometheusElements.Polarity | PrometheusElements.Microscans | PrometheusElements.Loop_Count | 
            PrometheusElements.MaxInjectTime | PrometheusElements.Resolution | PrometheusElements.AgcTarget | PrometheusElements.MsxCount | 
            PrometheusElements.IsolationOffset | PrometheusElements.DdFirstMass | PrometheusElements.Inclusion | PrometheusElements.ExcludeIsotopes | 
            PrometheusElements.DynamicExclusion | PrometheusElements.LcHoldoff | PrometheusElements.HcdEnergy | AdditionalRelevantElements;
        m_view = new QuanQualMsMsView(this);
        
        Parent_ContentChanged();

        IsolationRange.Changed += Range_Changed;
    }


    /// <summary>
    /// The unsubscribe sits in a try with an empty catch, so an exception there still lets
    /// base.Dispose run.
    /// </summary>
    protected override void Dispose(bool disposeEvenManagedStuff)
    {
        if (disposeEvenManagedStuff)
        {
            try
            {
                IsolationRange.Changed -= Range_Changed;
            }
            catch {}
        }

        base.Dispose(disposeEvenManagedStuff);
    }


    void Range_Changed(object sender, EventArgs e)
    {
        if (InDeserialization)
        {
            return;
        }

        m_view.Recheck();
    }


    /// <summary>
    /// Rechecks the view's limits, then copies Polarity and SourceEnergy when the parent is a
    /// QuanQualFullscan. The m_view check covers any call made before the constructor assigns the
    /// view.
    /// </summary>
    void Parent_ContentChanged()
    {
        if (InDeserialization)
        {
            return;
        }

        if (m_view != null)
        {
            m_view.Recheck();
        }

        QuanQualFullscan fullscan = Parent as QuanQualFullscan;

        if (fullscan != null)
        {
            Polarity = fullscan.Polarity;
            SourceEnergy = fullscan.SourceEnergy;
        }
    }


    void Parent_ContentChanged(object sender, EventArgs e)
    {
        Parent_ContentChanged();
    }


    protected override string XmlName
    {
        get {
            return "QuanQualMsMs.2";
        }
    }


    public override IPrometheusActionView CoreView
    {
        get
        {
            return m_view;
        }
    }


    protected override bool InheritParentsMasterId
    {
        get
        {
            return false;
        }
    }

    
    /// <summary>
    /// Relevant with the UncheckedElements bits cleared; bits missing from Relevant are left
    /// unaffected.
    /// </summary>
    public override PrometheusElements Check
    {
        get
        {
            return Relevant&~UncheckedElements;
        }
    }


    protected override PrometheusAction CreateNewInstance()
    {
        return new QuanQualMsMs(Toolbox, InstrumentValues);
    }


    /// <summary>
    /// The instrument minimum lowered by MaxInjectTimeEpsilon; a minimum of 1 and an epsilon of
    /// 0.01 give 0.99.
    /// </summary>
    public override decimal MaxInjectTimeMinimum
    {
        get
        {
            return InstrumentValues.MaxInjectTimeMinimum-InstrumentValues.MaxInjectTimeEpsilon;
        }
    }


    /// <summary>
    /// For this action the plain MaxInjectTime is routed to MaxInjectTimeAuto.
    /// </summary>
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


    public override bool CanCollapse()
    {
        return true;
    }


    public override bool CanExpand()
    {
        return false;
    }


    public override bool AcceptsInCompound(IAction orphan)
    {
        return false;
    }


    /// <summary>
    /// Only a QuanQualFullscan or a subclass of it is accepted as parent; null and any other action
    /// are refused.
    /// </summary>
    public override bool CanLinkTo(IAction parentCandidate)
    {
        if (parentCandidate == null)
        {
            return false;
        }

        if (parentCandidate is QuanQualFullscan)
        {
            return true;
        }


        return false;
    }


    public override bool Accepts(INode orphan)
    {
        return false;
    }


    public override IAction Parent
    {
        get
        {
            return base.Parent;
        }

        // The handler moves from the old parent to the new one before the sync runs, so assigning
        // the same parent again leaves one subscription, and assigning null only unsubscribes.
        set
        {
            if (Parent!=null)
            {
                Parent.ContentChanged -= Parent_ContentChanged;
            }

            base.Parent = value;

            if (Parent!=null)
            {
                Parent.ContentChanged += Parent_ContentChanged;

                Parent_ContentChanged();
            }
        }
    }


    /// <summary>
    /// Every bound is set to the same range from -1 to 0, so the node has no drawing area;
    /// upperLeft is ignored.
    /// </summary>
    public override void Layout(IPosition upperLeft)
    {
        IRange tinyRange = Toolbox.CreateRange(-1, 0);

        CoreBounds.RangeX = tinyRange;
        CoreBounds.RangeY = tinyRange;
        Bounds.RangeX = tinyRange;
        Bounds.RangeY = tinyRange;
    }


    /// <summary>
    /// The defaults are written inside GetDelayedUpdate, and ResetModified is called last.
    /// Resolution is 60000 when HasD20 is set and 35000 otherwise.
    /// </summary>
    public override void New()
    {
        using (GetDelayedUpdate())
        {
            base.New();

            HcdEnergies = new CollisionEnergies(InstrumentValues, new decimal[] {DefaultNce});
            if (HasD20)
            {
                Resolution = 60000;
            }
            else
            {
                Resolution = 35000;
            }
            AgcTarget = 200000;
            MaxInjectTime = 100;
            Inclusion = 1;
            Loop_Count = 5;

            IsolationRange.Start = InstrumentValues.IsolationWidthDummy;
            IsolationRange.End = InstrumentValues.IsolationWidthDefault;

            ResetModified();
        }
    }


    public override string PublicName
    {
        get
        {
            return "Targeted-SIM / dd-MS² MS² component";
        }
    }


    /// <summary>
    /// When the parent is a QuanQualFullscan, its MasterId is saved as DdMasterId after the base
    /// preparation.
    /// </summary>
    public override void SerializationPrepare(ICounter counter)
    {
        base.SerializationPrepare(counter);

        QuanQualFullscan fullscan = Parent as QuanQualFullscan;

        if (fullscan != null)
        {
            DdMasterId = fullscan.MasterId;
        }
    }


    /// <summary>
    /// IsolationRange.Start is always reset to the dummy width instead of being read; only End is
    /// loaded, from "Isolation_high" in m/z.
    /// </summary>
    protected override void DeserializeValues(ISerializationDictionary values)
    {
        base.DeserializeValues(values);

        IsolationRange.Start = InstrumentValues.IsolationWidthDummy;
        ISerializationAttributes attributes;
        IsolationRange.End = values.RetrieveDecimal("Isolation_high", out attributes, UnitsMz);
    }


    /// <summary>
    /// Runs the parent sync that the handlers skip while InDeserialization is set, and always
    /// returns true.
    /// </summary>
    public override bool FinishDeserialization()
    {
        base.FinishDeserialization();

        Parent_ContentChanged();
        return true;
    }


    /// <summary>
    /// The three paint methods are empty, so the node draws no link, item or icon.
    /// </summary>
    public override void PaintLink(Graphics g, IActivityNode parent, IActivityNode child, Region region, decimal scale)
    {
    }


    public override void PaintItem(Graphics g, IActivityNode node, Region region, decimal scale)
    {
    }


    public override void PaintIcon(Graphics g, IActivityNode node, IArea position, INodeVisualState state, decimal scale)
    {
    }
}

}
