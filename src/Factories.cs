namespace Brimerel.MethodEditor.HighRise
{
    using System.Collections.Generic;
    using Brimerel.MethodEditor.Link.Management;

    /// <summary>
    /// Each plugin that needs to surface factories does so through a class that implements
    /// IFactoryProvider.
    /// </summary>
    public class Factories : IFactoryProvider
    {
        // Prevents unwanted construction of this helper class
        private Factories()
        {
        }
        /// <returns>IList of the provider interfaces (i.e. each assembly that needs to be tracked).</returns>
        public static List<IFactoryProvider> Get()
        {
            // If there were multiple assemblies being tracked, each would be constructed here.
            return new List<IFactoryProvider>(new IFactoryProvider[] { new Factories() });
        }
        /// <summary>
        /// Each read builds a new list holding a new HighRiseFactory, so callers never share a
        /// factory instance through this property.
        /// </summary>
        public IList<IFactory> MethodEditorFactories
        {
            get
            {
                return new List<IFactory>(new IFactory[] { new HighRiseFactory() });
            }
        }
    }
}
