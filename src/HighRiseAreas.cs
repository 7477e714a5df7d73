/*
 * Provides HighRise-specific UI metadata: two marker attributes for areas and help text for method
 * properties. HighRisePropertyDescriptions is a dictionary filled entirely in its constructor,
 * mapping property display names to help strings. HighRiseDescriptions keeps one static instance
 * of it and answers Lookup from that table first, deferring to the base InstrumentDescriptions for
 * any key it lacks. SingleInstanceExperimentAttribute is what HighRiseAction.CanLinkTo checks on
 * the parent's existing child and on itself to refuse extra children under a Segment or Template.
 */
namespace Brimerel.MethodEditor.HighRise
{
    using System;
    using Brimerel.MethodEditor.Generic;
    using Brimerel.MethodEditor.Generic.CompoundEditor;

    #region HighRiseExperimentAttribute

    /// <summary>
    /// Labels an Area as a HighRise Experiment specific area.
    /// This permits us to attach an icon in the user interface.
    /// </summary>
    public class HighRiseExperimentAttribute : Attribute
    {
    }

    /// <summary>
    /// This attribute is applied to areas that are single instance.
    /// </summary>
    public class SingleInstanceExperimentAttribute : Attribute
    {
    }

    #endregion

    #region HighRiseDescriptions

    /// <summary>
    /// Keys are exact property display names compared with the default case-sensitive ordinal
    /// comparer. Because Add throws on a duplicate key and this is built in a static initializer,
    /// repeating a name would make HighRiseDescriptions fail to initialize.
    /// </summary>
    internal class HighRisePropertyDescriptions : System.Collections.Generic.Dictionary<string, string>
    {
        /// <summary>
        /// Shared text for the plain "Scan range" entry and its eight numbered variants below.
        /// </summary>
        private const string ScanRange = "Scan range in m/z to be used (30 to 3000). Ratio of max/min cannot exceed factor 15. Minimum cannot be > 2,500 m/z. Scan range widths ≤ 50 m/z are defined as SIM scan. Scan ranges with first mass < 50 m/z may have reduced scan rates.";

        public HighRisePropertyDescriptions()
        {
            Add("Filament on delay", "Wait this long after the run starts (Contact Closure) before turning on the filament.");
            Add("MS transfer line temp", "Set the temperature of the transfer line inside the vacuum manifold. Temperatures between 200C to 280C are recommended for most applications.");
            Add("Ion source temp", "Temperatures from 200 to 350 °C are recommended for most applications. See the software manual for optimal values.");
            Add("Ionization mode", "Set to match ionization mode of the analysis. The mode must be set to CI to turn on the CI gas.");
            Add("CI gas type", "Select the CI gas needed for the analysis. Configure the selected gas on Port A or Port B within Tune.");
            Add("CI gas flow", "Set the optimal flow for the selected gas type for the analysis. See the software manual for optimal values.");
            Add("Use tune emission current", "Select True to set the filament emission current to the value saved in the tune file during the acquisition. Select False to set the emission current in the method and override the value in the tune file.");
            Add("Emission current", "Set the emission current to be used during acquisition instead of the emission current in the tune file.");
            Add("Use tune electron energy", "Select True to set the filament voltage to the value saved in the tune file during the acquisition. Select False to set the filament voltage in the method and override the value in the tune file during acquisition. When setting low electron energies, the electron lens may also need to be set to a new value in the tune file. See the software manual for optimal values.");
            Add("Electron energy", "Set the voltage of the filament to this value during the acquisition instead of the value in the tune file(s).");
            Add("Use tune file C-Trap energy offset", "Select True to set the C-Trap energy offset to the value saved in the tune file during the acquisition. Select False to set the C-Trap energy offset in the method and override the value in the tune file during acquisition.");
            Add("C-Trap energy offset", "Set the C-Trap energy offset to this value during the acquisition instead of the value in the tune file(s). Customized offsets enhance trapping of some specific ions. Negative values favor fragmentation or low m/z ions. Positive values favor less fragmentation or high m/z ions.");
            Add("Cal gas level", "This setting allows turning on the cal gas to the EI or higher CI level during the acquisition.");
            Add("(N)CE / stepped (N)CE", "Absolute collision energies [eV]. For stepped CE, up to 3 values are selectable. A switch to normalized collision energies (NCE) is possible; here, collision energies are normalized to m/z 500, z=1.");
            // Same text as the entry above plus the dash instruction; the key is that name with
            // the MsMs suffix appended.
            Add("(N)CE / stepped (N)CE_MsMs", "Absolute collision energies [eV]. For stepped CE, up to 3 values are selectable. A switch to normalized collision energies (NCE) is possible; here, collision energies are normalized to m/z 500, z=1. Enter \"–\" for data dependent SIM scans.");

            // The numbered keys 1 to 8 all map to identical text, so a grid showing several ranges
            // gives each the same help.
            Add("Scan range", ScanRange);
            Add("Scan range 1", ScanRange);
            Add("Scan range 2", ScanRange);
            Add("Scan range 3", ScanRange);
            Add("Scan range 4", ScanRange);
            Add("Scan range 5", ScanRange);
            Add("Scan range 6", ScanRange);
            Add("Scan range 7", ScanRange);
            Add("Scan range 8", ScanRange);
     
            Add("MSX isochronous ITs", "This read-only field shows 'on' to indicate that for multiplexing scans, all isolated windows are injected into the HCD cell with the same injection time.");
        }
    }

    /// <summary>
    /// Provides region specific descriptions for properties in the HighRise instrument.
    /// </summary>
    public class HighRiseDescriptions : InstrumentDescriptions
    {
        /// <summary>
        /// Suffix that selects an MS/MS variant of a description, matching the "(N)CE / stepped
        /// (N)CE_MsMs" key.
        /// </summary>
        public const string MsMs = "_MsMs";
        /// <summary>
        /// Static, so the table is built once and shared by every HighRiseDescriptions instance; it
        /// is only read after construction.
        /// </summary>
        private static HighRisePropertyDescriptions m_descriptions = new HighRisePropertyDescriptions();


        /// <summary>
        /// Returns the HighRise text when the key is known, otherwise whatever the base class
        /// returns for it.
        /// </summary>
        public override string Lookup(string key)
        {
            string property;

            // Matching is exact, so "scan range 1" misses and falls through to the base lookup; a
            // null key makes TryGetValue throw ArgumentNullException.
            if (!m_descriptions.TryGetValue(key, out property))
            {
                return base.Lookup(key);
            }

            return property;
        }
    }

    #endregion
}
