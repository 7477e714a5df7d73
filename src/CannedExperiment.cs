namespace Brimerel.MethodEditor.HighRise
{
    using System.Drawing;
    using Brimerel.MethodEditor.Generic;
    using Brimerel.MethodEditor.Link;
    using Brimerel.MethodEditor.Link.Toolbox;

    /// <summary>
    /// Hands a shared default image to the adapter-driven layout and painting; the image is owned
    /// by this instance and disposed with it.
    /// </summary>
    internal abstract class CannedExperiment : HighRiseAction, ICannedExperiment
    {
        CannedExperimentAdapter m_adapter;
        Image m_defaultImage;
        public CannedExperiment(IToolbox toolbox, InstrumentValues instrumentValues, Image defaultImage)
            : base(toolbox, instrumentValues)
        {
            m_defaultImage = defaultImage;
            // The adapter is given this instance while constructors of derived classes have not
            // yet run.
            m_adapter = new CannedExperimentAdapter(this);
        }

        /// <summary>
        /// Disposes the default image together with the managed resources.
        /// </summary>
        /// <param name="disposeEvenManagedStuff"></param>
        protected override void Dispose(bool disposeEvenManagedStuff)
        {
            if (disposeEvenManagedStuff)
            {
                // The field is cleared before disposing, so a repeated Dispose or a later Image
                // read gets null rather than a disposed image.
                Image image = m_defaultImage;
                m_defaultImage = null;
                image?.Dispose();
            }
            // Runs after the image is released, and also when only unmanaged cleanup is requested.
            base.Dispose(disposeEvenManagedStuff);
        }

        /// <summary>
        /// Returns the default image,
        /// since this type will never have a custom image associated with it.
        /// </summary>
        public virtual Image Image
        {
            get
            {
                return m_defaultImage;
            }
        }

        /// <summary>
        /// Lets the adapter read and replace the protected image manager of the base class.
        /// </summary>
        public IImageManager ImageManagerForAdapter
        {
            get { return base.ImageManager; }
            set { base.ImageManager = value; }
        }
        /// <summary>
        /// The call dispatches virtually, so it reaches the most derived PaintText.
        /// </summary>
        public void PaintTextForAdapter(Graphics g, IArea inner, decimal scale)
        {
            PaintText(g, inner, scale);
        }
        public override void Layout(IPosition upperLeft)
        {
            // tell adapter to prepare, then call base
            m_adapter.PrepareLayout();
            base.Layout(upperLeft);
        }
        protected override void CreateNewImageManager(ISpan size)
        {
            m_adapter.CreateNewImageManager(size);
        }
        protected override void PaintText(Graphics g, IArea inner, decimal scale)
        {
            // skip this
        }
        public override void PaintItem(Graphics g, IActivityNode node, Region region, decimal scale)
        {
            // tell adapter to do the job
            m_adapter.PaintItem(g, node, region, scale);
        }
    }
}
