using System.Collections.Generic;
using Brimerel.MethodEditor.Link;
using Brimerel.MethodEditor.Link.Toolbox.Serialization;
using Brimerel.MethodEditor.Generic;
using Brimerel.MethodEditor.Generic.Editors;

namespace Brimerel.MethodEditor.HighRise.Editors
{
    /// <summary>
    ///   Set of collision energies converter, general.
    /// </summary>
    public class CollisionEnergyConverter : Generic.Editors.CollisionEnergyConverter
    {
        /// <summary>
        /// Units are parsed once per instance, and Units returns this same list on every call.
        /// </summary>
        private IList<IUnit> m_units = Unit.ParseUnits(";eV");

        /// <summary>
        ///   Initializes a new instance of the <see cref = "CollisionEnergyConverter" /> class.
        /// </summary>
        public CollisionEnergyConverter()
        {
            // Each energy lies between 1 and 200 and carries one fractional digit, for example
            // 35.5.
            FractionalDigits = 1;
            Minimum = 1;
            Maximum = 200;
            // A set holds one to three energies, so an empty set is outside the count range.
            CountMinimum = 1;
            CountMaximum = 3;
            DefaultEnergyType = CalculateDefaultEnergyType(CollisionEnergyMode.HigherEnergyCollisionalDissociation, 
                                CollisionEnergyMode.NormalHcd);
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
