using System.Collections.Generic;
using Brimerel.MethodEditor.Link;
using Brimerel.MethodEditor.Link.Toolbox.Serialization;
using Brimerel.MethodEditor.Generic;
using Brimerel.MethodEditor.Generic.Editors;

namespace Brimerel.MethodEditor.HighRise.Editors
{
    /// <summary>
    ///   Set of collision energies converter. The range is from exactly zero.
    /// </summary>
    public class CollisionEnergyConverter0 : Generic.Editors.CollisionEnergyConverter
    {
        private IList<IUnit> m_units = Unit.ParseUnits(";eV");

        /// <summary>
        ///   Initializes a new instance of the <see cref = "CollisionEnergyConverter0" /> class.
        /// </summary>
        public CollisionEnergyConverter0()
        {
            FractionalDigits = 1;
            Minimum = 1;
            Maximum = 200;
            // Unlike CollisionEnergyConverter, the count may be zero, so an empty set is in range.
            // The value bounds stay 1 to 200.
            CountMinimum = 0;
            CountMaximum = 3;
            DefaultEnergyType = CalculateDefaultEnergyType(CollisionEnergyMode.HigherEnergyCollisionalDissociation, 
                                                           CollisionEnergyMode.NormalHcd);
            // These strings represent a missing element in the UI: a horizontal bar and a hyphen.
            MissingElementsUiRepresentations = new[] { "\u2015", "-" };
        }

        /// <summary>
        ///   Gets the collision energy units.
        /// </summary>
        protected override IList<IUnit> Units
        {
            get { return m_units; }
        }
    }
}
