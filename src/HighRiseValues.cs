/*
 * Holds the EI/CI source settings of a HighRise instrument method on top of the shared
 * InstrumentValues state, and moves them between memory, serialized segment dictionaries, audit
 * entries, summaries and a property grid. The public constructor fills every setting with its
 * default and snapshots the result into a private backup instance. GetStorageState later compares
 * the live values against that backup to produce Cfr21Entry records, and it can refresh the
 * backup. GetSegmentSettings writes segment 0, while SetSegmentSettings first resets the instance
 * to defaults and then reads each key back, keeping the default when a key is absent. The nested
 * Settings view exposes the same fields to a property grid, reading and writing the parent
 * directly, with ShowIf attributes choosing which entries appear.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Xml;
using System.Drawing;
using System.ComponentModel;
using System.Diagnostics;
using Brimerel.Prometheus.Data;
using Brimerel.MethodEditor.Link;
using Brimerel.MethodEditor.Generic;
using Brimerel.MethodEditor.Link.Data;
using Brimerel.MethodEditor.Link.Toolbox;
using Brimerel.MethodEditor.Link.Toolbox.Serialization;
using Brimerel.MethodEditor.Link.PropertyGrids;

namespace Brimerel.MethodEditor.HighRise
{
    /// <summary>
    /// container for all HighRise specific method settings
    /// </summary>
    public class HighRiseValues : InstrumentValues, ICopyTo<HighRiseValues>
    {
        #region GC Method Values

        /// <summary>
        /// These auto-properties accept any value. The minimum and maximum limits are only declared
        /// to the property grid through the NumericCheck attributes on the Settings view, so code
        /// that sets these properties directly bypasses them.
        /// </summary>
        internal decimal StartDelayValue { get; set; }
        internal decimal MSTransferLineTempValue { get; set; }
        internal decimal IonSourceTempValue { get; set; }
        internal IonizationModeType IonizationModeValue { get; set; }
        /// <summary>
        /// Reads are filtered by ionization mode, but the raw gas type in m_CIGasTypeValue is kept.
        /// Example: set Methane, switch the mode to EI, and this getter returns None; switch back
        /// to CI and it returns Methane again without the user re-entering it.
        /// </summary>
        internal CIGasType CIGasTypeValue
        {
            get
            {
                // when ionization mode is EI, the GasType should be none
                if (IonizationModeValue == IonizationModeType.EI)
                    return CIGasType.None;
                else 
                    return m_CIGasTypeValue;
            }
            set
            {
                // The value is stored even while the mode is EI, so a gas type chosen earlier
                // survives a round trip through EI.
                m_CIGasTypeValue = value;
            }
        }
        /// <summary>
        /// The setter stores the raw flow and the getter clamps it on every read to the range
        /// allowed for the effective gas type. A stored value is therefore never lost when the gas
        /// type changes. Example: a stored 6.0 reads as 4.98 under Methane, as 6.0 under Isobutane
        /// (limit 7.23), and as 3.61 under CarbonDioxide.
        /// </summary>
        internal decimal CIGasFlowValue
        {
            get
            {
                // This switch goes through the CIGasTypeValue getter rather than the raw field, so
                // EI mode always lands in the None case whatever gas type is stored.
                switch (CIGasTypeValue)
                {
                    // CIGasFlowMinValue has no initializer and so holds 0M. With no gas, the flow
                    // therefore reads as 0, which matches the read-only 0.0 to 0.0 range that the
                    // Settings view shows for None.
                    case CIGasType.None:
                        return CIGasFlowMinValue;
                    case CIGasType.Methane:
                        // Each gas clamps to a lower bound of 0.3 and its own upper bound. These
                        // bounds must stay in step with the NumericCheck ranges on the matching
                        // CIGasFlowValue* properties of the Settings view. Example for Methane: a
                        // stored 0.1 reads as 0.3, and 5.0 reads as 4.98.
                        return (m_CIGasFlowValue < 0.3M) ? 0.3M : ((m_CIGasFlowValue > 4.98M) ? 4.98M : m_CIGasFlowValue);
                    case CIGasType.Ammonia:
                        return (m_CIGasFlowValue < 0.3M) ? 0.3M : ((m_CIGasFlowValue > 5.41M) ? 5.41M : m_CIGasFlowValue);
                    case CIGasType.Isobutane:
                        return (m_CIGasFlowValue < 0.3M) ? 0.3M : ((m_CIGasFlowValue > 7.23M) ? 7.23M : m_CIGasFlowValue);
                    case CIGasType.CarbonDioxide:
                        return (m_CIGasFlowValue < 0.3M) ? 0.3M : ((m_CIGasFlowValue > 3.61M) ? 3.61M : m_CIGasFlowValue);
                    case CIGasType.Other:
                        // For Other, the upper bound comes from the CIGasFlowMaxValue field (7.5)
                        // instead of a literal, and it matches the "7.5" limit on
                        // CIGasFlowValueOther.
                        return (m_CIGasFlowValue < 0.3M) ? 0.3M : ((m_CIGasFlowValue > CIGasFlowMaxValue) ? CIGasFlowMaxValue : m_CIGasFlowValue);
                    default:
                        if (System.Diagnostics.Debugger.IsAttached)
                            System.Diagnostics.Debugger.Launch();
                        return 2.0M;
                }
            }
            set
            {
                m_CIGasFlowValue = value;
            }
        }
        /// <summary>
        /// Each Use* flag pairs with the value that follows it. When the flag is true, the Settings
        /// view hides the explicit value. The flag is written to the dictionary inverted, as 0 for
        /// true.
        /// </summary>
        internal bool UseTuneEmissionCurrentValue { get; set; }
        internal decimal EmissionCurrentValue { get; set; }
        internal bool UseTuneElectronEnergyValue { get; set; }
        internal decimal ElectronEnergyValue { get; set; }
        internal bool UseTuneCLTOffsetValue { get; set; }
        internal decimal CLTOffsetValue { get; set; }
        /// <summary>
        /// Stored as the CalGasLevelType enum and serialized as its int value (Off 0, EI 1, CI 2).
        /// </summary>
        internal CalGasLevelType CalGasLevelValue { get; set; }
        #endregion

        #region GC Constants and Statics

        /// <summary>
        /// This category text groups every source property in the grid. It also heads the summary
        /// block written by Summarize, in both report and text form.
        /// </summary>
        public const string CategoryGCSettings = "EI/CI Source";

        /// <summary>
        /// These unit strings serve as the unit tags written by GetSegmentSettings, as the unit
        /// names accepted in SetSegmentSettings, and as the Units of the NumericCheck attributes.
        /// Changing one changes all three uses at once.
        /// </summary>
        public const string UnitTemperature = "°C";
        public const string UnitTimeMin = "min";
        public const string UnitCurrent = "μA";
        public const string UnitFlow = "mL/min";
        public const string UnitEnergy = "eV";
        public const string UnitVoltage = "V";

        /// <summary>
        /// Every default and limit below is an instance field, not a constant, and fields left
        /// without an initializer hold 0M. Because C# runs field initializers before the base
        /// constructor, these values are already set when the constructor body copies them in.
        /// </summary>
        private decimal StartDelayDefaultValue = 3.00M;
        private decimal StartDelayMinValue = 0.00M;
        private decimal StartDelayMaxValue = 50.00M;       
        /// <summary>
        /// The Xml*Name constants are the dictionary keys read and written for segment 0. Renaming
        /// one means values saved under the old key are no longer found, and SetSegmentSettings
        /// falls back to the default. The Ui*Name constants supply grid labels, audit entry names
        /// and summary labels.
        /// </summary>
        private const string XmlStartDelayValueName = "Filament_on_delay";
        private const string UiStartDelayValueName = "Filament on delay";

        private decimal MSTransferLineTempDefaultValue = 250M;        
        private decimal MSTransferLineTempMaxValue = 400M;           
        private const string XmlMSTransferLineTempValueName = "MS_xfer_temp_val";
        private const string UiMSTransferLineTempValueName = "MS transfer line temp";
        /// <summary>
        /// No initializer, so the lower limit offered to the grid is 0M.
        /// </summary>
        private decimal MSTransferLineTempMinValue;
       

        private decimal IonSourceTempDefaultValue = 200M;
        private decimal IonSourceTempMaxValue = 350M;              
        private const string XmlIonSourceTempValueName = "Ion_src_temp_val";
        private const string UiIonSourceTempValueName = "Ion source temp";
        private decimal IonSourceTempMinValue;
        
        private const string XmlIonizationModeValueName = "Ionization_mode_val";
        private const string UiIonizationModeValueName = "Ionization mode";
        public const string IonizationModeType_EI = "EI";        
        public const string IonizationModeType_CI = "CI";
        private IonizationModeType IonizationModeDefaultValue = IonizationModeType.EI;
        /// <summary>
        /// Left at 0, which is the int value of IonizationModeType.EI. This keeps it in step with
        /// IonizationModeDefaultValue when SetSegmentSettings falls back on a missing key.
        /// </summary>
        private int IonizationModeDefaultValueInt;

        private const string XmlCIGasTypeValueName = "CI_gas_value";
        private const string UiCIGasTypeValueName = "CI gas type";
        public const string CIGasType_None = "None";
        public const string CIGasType_Methane = "Methane";
        public const string CIGasType_Ammonia = "Ammonia";
        public const string CIGasType_Isobutane = "Isobutane";
        public const string CIGasType_CarbonDioxide = "CarbonDioxide";
        public const string CIGasType_Other = "Other";
        private CIGasType CIGasTypeDefaultValue = CIGasType.None;
        private int CIGasTypeDefaultValueInt;
        /// <summary>
        /// Raw backing store read by the CIGasTypeValue getter only when the mode is not EI. CopyTo
        /// copies this field, not the filtered getter, so the hidden choice carries over to copies.
        /// </summary>
        private CIGasType m_CIGasTypeValue;

        private const string XmlCIGasFlowValueName = "CI_gas_flow_val";
        private const string UiCIGasFlowValueName = "CI gas flow";
        private decimal CIGasFlowDefaultValue = 2.0M;       
        private decimal CIGasFlowMaxValue = 7.5M;
        /// <summary>
        /// 0M by default. It is returned as the flow whenever the effective gas type is None.
        /// </summary>
        private decimal CIGasFlowMinValue;       
        private decimal m_CIGasFlowValue = 2.0M; // allow local memory for the db Tune value       

        private const string XmlUseTuneEmissionCurrentValueName = "Use_tune_emission_curr_val";
        private const string UiUseTuneEmissionCurrentValueName = "Use tune emission current";

        private const string XmlEmissionCurrentValueName = "Emission_cur_val";
        private const string UiEmissionCurrentValueName = "Emission current";
        private decimal EmissionCurrentDefaultValue = 50M;
        private decimal EmissionCurrentMaxValue = 350M;
        private decimal EmissionCurrentMinValue;
       
        private const string XmlUseTuneElectronEnergyValueName = "Use_tune_elec_energy_val";
        private const string UiUseTuneElectronEnergyValueName = "Use tune electron energy";

        private const string XmlElectronEnergyValueName = "Electron_energy_val";
        private const string UiElectronEnergyValueName = "Electron energy";
        private decimal ElectronEnergyDefaultValue = 70M;
        private decimal ElectronEnergyMaxValue = 150M;
        private decimal ElectronEnergyMinValue;

        private const string XmlUseTuneCLTOffsetName = "Use_tune_C_trap_energy_offset_val";
        private const string UiUseTuneCLTOffsetName = "Use tune file C-Trap energy offset";

        private const string XmlCLTOffsetName = "C_trap_energy_offset_val";
        private const string UiCLTOffsetName = "C-Trap energy offset";
        /// <summary>
        /// Defaults to 0M, which lies inside the -5 to 5 range declared just below.
        /// </summary>
        private decimal CLTOffsetDefaultValue;
        private decimal CLTOffsetMinValue = -5M;
        private decimal CLTOffsetMaxValue = 5M;

        private const string XmlCalGasLevelValueName = "Cal_gas_level_val";
        private const string UiCalGasLevelValueName = "Cal gas level";
        public const string CalGasLevelType_Off = "Off";
        public const string CalGasLevelType_EI = "EI";
        public const string CalGasLevelType_CI = "CI";
        private CalGasLevelType CalGasLevelDefaultValue = CalGasLevelType.Off;
        /// <summary>
        /// Left at 0, matching CalGasLevelType.Off, the value used when the key is missing on load.
        /// </summary>
        private int CalGasLevelDefaultValueInt;


        #endregion


        #region All Constants and Statics

        /// <summary>
        /// The reported mode and the default mode are set to different enum members. Both are
        /// returned unchanged by the CollisionEnergyMode overrides further down.
        /// </summary>
        internal const CollisionEnergyMode CollisionEnergyModeConst = CollisionEnergyMode.NormalizedCollisionEnergy;
        internal const CollisionEnergyMode CollisionEnergyModeDefaultConst = CollisionEnergyMode.CollisionEnergyEV;
        internal const int NormalizedCollisionEnergyExperimentFractions = 1;
        internal const decimal NormalizedCollisionEnergyMinimumConst = 1M;
        internal const decimal NormalizedCollisionEnergyMaximumConst = 200M;

        internal const string InstrumentName = "HighRise";
        /// <summary>
        /// Created lazily by the Singleton getter and shared by every caller. It is built without a
        /// backup and without instrument properties.
        /// </summary>
        private static HighRiseValues m_singleton = null;
        /// <summary>
        /// Snapshot of the settings as last saved or reset. GetStorageState diffs against it, and
        /// Dispose releases it. Only instances built with createCopy true receive one.
        /// </summary>
        HighRiseValues m_backup;
        /// <summary>
        /// A single-entry list: only HighRise tune files are accepted beyond the instrument's own
        /// type.
        /// </summary>
        private static InstrumentType[] g_acceptedTuneFileInstrumentTypes = new InstrumentType[]
        {
            InstrumentType.HighRise
        };


        /// <summary>
        /// Resolution choices offered by the Resolutions getter when the instrument has D20. The
        /// list and its increased-resolution twin below differ only by the final 240000 entry, and
        /// each value is shown with the N0 format, for example 120000 as "120,000" in an invariant
        /// culture.
        /// </summary>
        public static NumericSelectionAttribute[] Resolutions_D20_Gc = new NumericSelectionAttribute[]
        {
            new NumericSelectionAttribute(7500, "{0:N0}"),
            new NumericSelectionAttribute(15000, "{0:N0}"),
            new NumericSelectionAttribute(30000, "{0:N0}"),
            new NumericSelectionAttribute(60000, "{0:N0}"),
            new NumericSelectionAttribute(120000, "{0:N0}")            
        };

        /// <summary>
        /// Chosen instead of the list above when HasIncreasedResolution is true.
        /// </summary>
        public static NumericSelectionAttribute[] Resolutions_D20_Gc_IncreasedResolution = new NumericSelectionAttribute[]
        {
            new NumericSelectionAttribute(7500, "{0:N0}"),
            new NumericSelectionAttribute(15000, "{0:N0}"),
            new NumericSelectionAttribute(30000, "{0:N0}"),
            new NumericSelectionAttribute(60000, "{0:N0}"),
            new NumericSelectionAttribute(120000, "{0:N0}"),
            new NumericSelectionAttribute(240000, "{0:N0}") 
        };

        #endregion

        #region HighRiseValues constructors

        /// <summary>
        /// Assigns every source setting its default through the property setters, then optionally
        /// makes the backup. Building the backup with createCopy false stops it from creating a
        /// backup of its own.
        /// </summary>
        private HighRiseValues(bool createCopy, InstrumentProperties properties)
            : base(properties)
        {
            // set the instrument default settings
            StartDelayValue = StartDelayDefaultValue;
            MSTransferLineTempValue = MSTransferLineTempDefaultValue;
            IonSourceTempValue = IonSourceTempDefaultValue;
            IonizationModeValue = IonizationModeDefaultValue;
            CIGasTypeValue = CIGasTypeDefaultValue;            
            // Goes through the setter, so m_CIGasFlowValue becomes 2.0 here. Because the default
            // gas type is None, the getter still reports 0 until a gas is chosen.
            CIGasFlowValue = CIGasFlowDefaultValue;
            UseTuneEmissionCurrentValue = true;
            EmissionCurrentValue = EmissionCurrentDefaultValue;
            UseTuneElectronEnergyValue = true;
            ElectronEnergyValue = ElectronEnergyDefaultValue;
            UseTuneCLTOffsetValue = true;
            CLTOffsetValue = CLTOffsetDefaultValue;
            CalGasLevelValue = CalGasLevelDefaultValue;

            // The backup receives the defaults just assigned, so a fresh instance compares equal
            // to its backup and GetStorageState reports no edits for it.
            if (createCopy)
            {
                // don't try to copy the m_backup value -> would lead to an unending recursion
                m_backup = new HighRiseValues(false, properties);
                // m_backup is typed HighRiseValues, so this resolves to the HighRiseValues
                // overload, which also copies the inherited state through base.CopyTo.
                CopyTo(m_backup);
            }
        }

        /// <summary>
        /// The public path always creates a backup, which GetStorageState needs. SystemTemplatePath
        /// is assigned only after the chained constructor has run, so the backup copied there does
        /// not receive it from this assignment.
        /// </summary>
        public HighRiseValues(string systemTemplatePath, InstrumentProperties properties)
            : this(true, properties)
        {
            SystemTemplatePath = systemTemplatePath;
        }

        #endregion

        #region IDispose implementation

        /// <summary>
        /// <see cref="IDisposable.Dispose"/>
        /// </summary>
        /// <param name="disposeEvenManagedStuff">whether to use managed stuff (in addition to unmanaged stuff)</param>
        protected override void Dispose(bool disposeEvenManagedStuff)
        {
            // Only the managed path touches the backup, since the backup is a managed object with
            // its own Dispose.
            if (disposeEvenManagedStuff)
            {
                if (m_backup != null)
                {
                    // Any exception thrown while disposing the backup is swallowed, so this
                    // instance still clears its reference and runs the base disposal.
                    try
                    {
                        m_backup.Dispose();
                    }
                    catch
                    {
                    }
                    m_backup = null;
                }
            }
            // Runs last on every path, whichever flag was passed.
            base.Dispose(disposeEvenManagedStuff);
        }

        #endregion

        #region ICopyTo<InstrumentValues> & ICopyTo<HighRiseValues> Members

        /// <summary>
        /// <see cref="InstrumentValues.CopyTo(InstrumentValues)"/>
        /// </summary>
        /// <param name="o"><see cref="InstrumentValues.CopyTo(InstrumentValues)"/></param>
        public override void CopyTo(InstrumentValues o)
        {
            // When the target is not a HighRiseValues, the cast yields null, the source fields are
            // skipped, and only the base state is copied.
            HighRiseValues highRiseValues = o as HighRiseValues;
            if (highRiseValues != null)
            {
                // copy all settings
                highRiseValues.StartDelayValue = StartDelayValue;
                highRiseValues.MSTransferLineTempValue = MSTransferLineTempValue;
                highRiseValues.IonSourceTempValue = IonSourceTempValue;
                highRiseValues.IonizationModeValue = IonizationModeValue;
                // The raw fields are copied instead of the getters. A copy made in EI mode
                // therefore keeps the stored gas type and the unclamped flow, and reading them
                // through the target's getters gives the same results as reading them here.
                highRiseValues.CIGasTypeValue = m_CIGasTypeValue;
                highRiseValues.CIGasFlowValue = m_CIGasFlowValue;
                highRiseValues.UseTuneEmissionCurrentValue = UseTuneEmissionCurrentValue;
                highRiseValues.EmissionCurrentValue = EmissionCurrentValue;
                highRiseValues.UseTuneElectronEnergyValue = UseTuneElectronEnergyValue;
                highRiseValues.ElectronEnergyValue = ElectronEnergyValue;
                highRiseValues.UseTuneCLTOffsetValue = UseTuneCLTOffsetValue;
                highRiseValues.CLTOffsetValue = CLTOffsetValue;
                highRiseValues.CalGasLevelValue = CalGasLevelValue;
            }
            // Runs for any target type, after the HighRiseValues fields have been written.
            base.CopyTo(o);
        }

        /// <summary>
        /// <see cref="InstrumentValues.CopyTo(InstrumentValues)"/>
        /// </summary>
        /// <param name="o"><see cref="InstrumentValues.CopyTo(InstrumentValues)"/></param>
        public void CopyTo(HighRiseValues o)
        {
            // With a null target, nothing is written here, but the null is still passed on to
            // base.CopyTo.
            if (o != null)
            {
                // copy all settings
                o.StartDelayValue = StartDelayValue;
                o.MSTransferLineTempValue = MSTransferLineTempValue;
                o.IonSourceTempValue = IonSourceTempValue;
                o.IonizationModeValue = IonizationModeValue;
                o.CIGasTypeValue = m_CIGasTypeValue;
                o.CIGasFlowValue = m_CIGasFlowValue;
                o.UseTuneEmissionCurrentValue = UseTuneEmissionCurrentValue;
                o.EmissionCurrentValue = EmissionCurrentValue;
                o.UseTuneElectronEnergyValue = UseTuneElectronEnergyValue;
                o.ElectronEnergyValue = ElectronEnergyValue;
                o.UseTuneCLTOffsetValue = UseTuneCLTOffsetValue;
                o.CLTOffsetValue = CLTOffsetValue;
                o.CalGasLevelValue = CalGasLevelValue;
            }
            // Copies the inherited state as well. SetSegmentSettings relies on this to reset
            // everything, which is why it saves and restores m_toolbox around its call.
            base.CopyTo(o);
        }
        #endregion

        #region bind instrument specific attributes to their properties

        /// <summary>
        /// retrieves the HighRiseValues instance
        /// </summary>
        /// <returns>HighRiseValues instance</returns>
        public static HighRiseValues Singleton
        {
            get
            {
                // Lazy creation without locking: the first caller builds the shared instance.
                if (m_singleton == null)
                {
                    //create a new instrument value container for binding etc. 'pp
                    m_singleton = new HighRiseValues(false, null);
                    // Set explicitly, because the private constructor does not assign a template
                    // path.
                    m_singleton.SystemTemplatePath = "";
                }
                // return container
                return m_singleton;
            }
        }
        #endregion

        #region HighRiseValues overrides

        /// <summary>
        /// which tune file instrument types can be used to import settings (in addition to the own type)
        /// </summary>
        public override InstrumentType[] AcceptedTuneFileInstrumentTypes { get { return g_acceptedTuneFileInstrumentTypes; } }

        /// <summary>
        /// the default for the <see cref="Priority.ExperimentMassToleranceValue"/>
        /// </summary>
        public override decimal DefaultMassTolerancePpm { get { return 5M; } }

        /// <summary>
        /// the default instrument image
        /// </summary>
        public override Image InstrumentImage70x70 { get { return Brimerel.Prometheus.Resources.Highrise70; } }

        /// <summary>
        /// the instrument name as needed for the instrument method xml
        /// </summary>
        public override string InstrumentNameMethod { get { return InstrumentName; } }

        /// <summary>
        /// the instrument name as to be displayed in ui components
        /// </summary>
        public override string InstrumentNameUi { get { return SpecificInstrument.GetName(InstrumentType.HighRise); } }

        /// <summary>
        /// the available/ allowed automatic gain control targets
        /// </summary>
        public override NumericSelectionAttribute[] AgcTargets
        {
            get
            {
                // Each call builds a new array. The "0e0" format writes one mantissa digit with an
                // exponent, for example 20000 as "2e4" and 1000000 as "1e6".
                return new NumericSelectionAttribute[]
                {
                    new NumericSelectionAttribute(20000, "{0:0e0}"),
                    new NumericSelectionAttribute(50000, "{0:0e0}"),
                    new NumericSelectionAttribute(100000, "{0:0e0}"),
                    new NumericSelectionAttribute(200000, "{0:0e0}"),
                    new NumericSelectionAttribute(500000, "{0:0e0}"),
                    new NumericSelectionAttribute(1000000, "{0:0e0}"),
                    new NumericSelectionAttribute(3000000, "{0:0e0}"),
                    new NumericSelectionAttribute(5000000, "{0:0e0}")
                };
            }
        }

        /// <summary>
        /// specifies in which ui components the corresponding instrument specific components are to be visible
        /// </summary>
        public override EditorElements Visible
        {
            get
            {
                // The flags are OR-combined, and the trailing 0 has no effect on the result.
                return
                    EditorElements.Status | EditorElements.Instrument |
                    EditorElements.Ion | EditorElements.Ion_CAD | EditorElements.Ion_MSn |
                    EditorElements.Scan |
                    EditorElements.Global |
                    EditorElements.Global_MethodCaption |
                    EditorElements.Global_SamplePrep | EditorElements.Ion_MSAcq |
                    EditorElements.Global |
                    0;
            }
        }

        /// <summary>
        /// used to hide "number of averaged scans" in the acquisition tables
        /// </summary>
        /// <param name="table"><see cref="InstrumentValues.GetVisibleTableColumns"/></param>
        /// <param name="standardValue"><see cref="InstrumentValues.GetVisibleTableColumns"/></param>
        /// <returns><see cref="InstrumentValues.GetVisibleTableColumns"/></returns>
        public override TableField GetVisibleTableColumns(EditorElements table, TableField standardValue)
        {
            // The three acquisition tables share the same adjustment. Every other table gets the
            // base decision unchanged.
            switch (table)
            {
                case EditorElements.AcquireExperimentsTable:
                case EditorElements.AcquirePrioritiesTable:
                case EditorElements.AcquireMeasurements:
                    // Clears only the ScansAveraged bit and leaves the other standard columns as
                    // they were.
                    return standardValue & ~TableField.ScansAveraged;
            }
            return base.GetVisibleTableColumns(table, standardValue);
        }

        /// <summary>
        /// used to define whether the instrument properties are visible and defines the handling in case of further experiments
        /// </summary>
        public override EditorProperties Properties { get { return EditorProperties.IsVisible; } }

        /// <summary>
        /// <see cref="InstrumentValues.CollisionEnergyMode"/>
        /// </summary>
        public override CollisionEnergyMode CollisionEnergyMode { get { return CollisionEnergyModeConst; } }

        /// <summary>
        /// <see cref="InstrumentValues.CollisionEnergyMode"/>
        /// </summary>
        public override CollisionEnergyMode CollisionEnergyModeDefault { get { return CollisionEnergyModeDefaultConst; } }

        /// <summary>
        /// <see cref="InstrumentValues.GetCollisionEnergyMinimum(CollisionEnergyMode collisionEnergyMode)"/>
        /// </summary>
        /// <param name="mode"><see cref="InstrumentValues.GetCollisionEnergyMinimum(CollisionEnergyMode collisionEnergyMode)"/></param>
        /// <returns><see cref="InstrumentValues.GetCollisionEnergyMinimum(CollisionEnergyMode collisionEnergyMode)"/></returns>
        public override decimal GetCollisionEnergyMinimum(CollisionEnergyMode mode)
        {
            // The mode argument is ignored, so the same 1 to 200 range is reported for every
            // collision energy mode.
            return NormalizedCollisionEnergyMinimumConst;
        }

        /// <summary>
        /// <see cref="InstrumentValues.GetCollisionEnergyMaximum(CollisionEnergyMode collisionEnergyMode)"/>
        /// </summary>
        /// <param name="mode"><see cref="InstrumentValues.GetCollisionEnergyMaximum(CollisionEnergyMode collisionEnergyMode)"/></param>
        /// <returns><see cref="InstrumentValues.GetCollisionEnergyMaximum(CollisionEnergyMode collisionEnergyMode)"/></returns>
        public override decimal GetCollisionEnergyMaximum(CollisionEnergyMode mode)
        {
            return NormalizedCollisionEnergyMaximumConst;
        }

        /// <summary>
        /// <see cref="InstrumentValues.GetAdductsAndDefaults(out string[], out string[], out string[], out string[], out string, out string)"/>
        /// </summary>
        /// <param name="adductsPositive"><see cref="InstrumentValues.GetAdductsAndDefaults(out string[], out string[], out string[], out string[], out string, out string)"/></param>
        /// <param name="lossesPositive"><see cref="InstrumentValues.GetAdductsAndDefaults(out string[], out string[], out string[], out string[], out string, out string)"/></param>
        /// <param name="adductsNegative"><see cref="InstrumentValues.GetAdductsAndDefaults(out string[], out string[], out string[], out string[], out string, out string)"/></param>
        /// <param name="lossesNegative"><see cref="InstrumentValues.GetAdductsAndDefaults(out string[], out string[], out string[], out string[], out string, out string)"/></param>
        /// <param name="defaultPositive"><see cref="InstrumentValues.GetAdductsAndDefaults(out string[], out string[], out string[], out string[], out string, out string)"/></param>
        /// <param name="defaultNegative"><see cref="InstrumentValues.GetAdductsAndDefaults(out string[], out string[], out string[], out string[], out string, out string)"/></param>
        public override void GetAdductsAndDefaults(out string[] adductsPositive, out string[] lossesPositive, out string[] adductsNegative, out string[] lossesNegative, out string defaultPositive, out string defaultNegative)
        {
            // The positive adduct list begins with an empty entry. The positive losses and
            // negative adducts are empty arrays, not null.
            adductsPositive = new string[] { "", "H", "C2H5", "C3H5", "C4H9", "NH4" };
            lossesPositive = new string[] { };
            adductsNegative = new string[] { };
            // The negative loss list starts with an empty entry followed by "H". Both defaults are
            // empty strings.
            lossesNegative = new string[] { "", "H" };
            defaultPositive = "";
            defaultNegative = "";
        }

        /// <summary>
        /// <see cref="InstrumentValues.GetSegmentSettingsUi(int, object)"/>
        /// </summary>
        /// <param name="segmentNumber"><see cref="InstrumentValues.GetSegmentSettingsUi(int, object)"/></param>
        /// <param name="parent"><see cref="InstrumentValues.GetSegmentSettingsUi(int, object)"/></param>
        /// <returns><see cref="InstrumentValues.GetSegmentSettingsUi(int, object)"/></returns>
        public override IParentNode GetSegmentSettingsUi(int segmentNumber, object parent)
        {
            // Each call creates a new Settings view bound to this instance and the given parent
            // node. The segment number is not used.
            return new Settings(this, parent);
        }

        /// <summary>
        /// <see cref="InstrumentValues.GetSegmentSettings(int)"/>
        /// </summary>
        /// <param name="segmentNumber"><see cref="InstrumentValues.GetSegmentSettings(int)"/></param>
        /// <returns><see cref="InstrumentValues.GetSegmentSettings(int)"/></returns>
        public override ISerializationDictionary GetSegmentSettings(int segmentNumber)
        {
            // Only segment 0 carries source settings. Any other segment, or a missing Toolbox,
            // yields null and not an empty dictionary.
            if (Toolbox == null || segmentNumber != 0) return null;

            List<ISerializationObject> got = new List<ISerializationObject>();

            // Feature load sets and generic global settings come first in the list. The source
            // values are appended after them.
            GetFeatureLoadSets(got);
            GlobalSettings.Serialize(got, Toolbox);
            
            got.Add(Toolbox.SerializeToolbox.Encapsulate(XmlStartDelayValueName, StartDelayValue, Toolbox.SerializeToolbox.Unit(UnitTimeMin)));
            got.Add(Toolbox.SerializeToolbox.Encapsulate(XmlMSTransferLineTempValueName, MSTransferLineTempValue, Toolbox.SerializeToolbox.Unit(UnitTemperature)));
            got.Add(Toolbox.SerializeToolbox.Encapsulate(XmlIonSourceTempValueName, IonSourceTempValue, Toolbox.SerializeToolbox.Unit(UnitTemperature)));
            // Enums are written as their int values with no unit, so the numbering of the enums at
            // the end of the class is part of the stored format.
            got.Add(Toolbox.SerializeToolbox.Encapsulate(XmlIonizationModeValueName, (int)IonizationModeValue, null));
            // Uses the filtered getters. In EI mode the gas is written as None (0) and the flow as
            // 0, even though the raw gas type and flow stay in memory.
            got.Add(Toolbox.SerializeToolbox.Encapsulate(XmlCIGasTypeValueName, (int)CIGasTypeValue, null));
            got.Add(Toolbox.SerializeToolbox.Encapsulate(XmlCIGasFlowValueName, CIGasFlowValue, Toolbox.SerializeToolbox.Unit(UnitFlow)));
            // The flag is inverted on write: true becomes 0 and false becomes 1.
            // SetSegmentSettings reads 0 back as true, so a round trip preserves the value.
            got.Add(Toolbox.SerializeToolbox.Encapsulate(XmlUseTuneEmissionCurrentValueName, (UseTuneEmissionCurrentValue) ? 0 : 1, null));            
            got.Add(Toolbox.SerializeToolbox.Encapsulate(XmlEmissionCurrentValueName, EmissionCurrentValue, Toolbox.SerializeToolbox.Unit(UnitCurrent)));
            got.Add(Toolbox.SerializeToolbox.Encapsulate(XmlUseTuneElectronEnergyValueName, (UseTuneElectronEnergyValue) ? 0 : 1, null));            
            got.Add(Toolbox.SerializeToolbox.Encapsulate(XmlElectronEnergyValueName, ElectronEnergyValue, Toolbox.SerializeToolbox.Unit(UnitEnergy)));
            got.Add(Toolbox.SerializeToolbox.Encapsulate(XmlUseTuneCLTOffsetName, (UseTuneCLTOffsetValue) ? 0 : 1, null));            
            got.Add(Toolbox.SerializeToolbox.Encapsulate(XmlCLTOffsetName, CLTOffsetValue, Toolbox.SerializeToolbox.Unit(UnitVoltage)));
            got.Add(Toolbox.SerializeToolbox.Encapsulate(XmlCalGasLevelValueName, (int)CalGasLevelValue, null));
            
            // The collected objects are turned into the dictionary the caller receives.
            return Toolbox.SerializeToolbox.ToDictionary(got);
        }

        /// <summary>
        /// <see cref="InstrumentValues.SetSegmentSettingsPrepare(IList{XmlNode})"/>
        /// </summary>
        /// <param name="xmlNodes"><see cref="InstrumentValues.SetSegmentSettingsPrepare(IList{XmlNode})"/></param>
        /// <returns><see cref="InstrumentValues.SetSegmentSettingsPrepare(IList{XmlNode})"/></returns>
        public override ISerializationDictionary SetSegmentSettingsPrepare(IList<XmlNode> xmlNodes)
        {
            // Preparation is delegated entirely to the global settings. The source keys are read
            // later, in SetSegmentSettings.
            return GlobalSettings.DeserializePrepare(xmlNodes, Toolbox);
        }

        /// <summary>
        /// <see cref="InstrumentValues.SetSegmentSettings(int, ISerializationDictionary)"/>
        /// </summary>
        /// <param name="segmentNumber"><see cref="InstrumentValues.SetSegmentSettings(int, ISerializationDictionary)"/></param>
        /// <param name="values"><see cref="InstrumentValues.SetSegmentSettings(int, ISerializationDictionary)"/></param>
        public override void SetSegmentSettings(int segmentNumber, ISerializationDictionary values)
        {
            // Other segment numbers are ignored silently, mirroring GetSegmentSettings.
            if (segmentNumber != 0) return;            

            // preserve the toolbox which is redefined by CopyTo
            IToolbox tb = m_toolbox;
            // A fresh default instance copied over this one resets every field, including the
            // inherited ones, so keys missing from values cannot leave behind settings from before
            // the load.
            new HighRiseValues(SystemTemplatePath, InstrumentProperties).CopyTo(this);
            m_toolbox = tb;
            // Feature load sets are applied and licenses checked before the global settings and
            // source values are read.
            SetFeatureLoadSets(values);
            CheckLicenses();

            GlobalSettings.Deserialize(values, Toolbox);

            // Each numeric setting follows the same pattern: assign the default, then overwrite it
            // only if its key is present. This pattern repeats for every numeric setting below.
            StartDelayValue = StartDelayDefaultValue;
            if (values.ContainsKey(XmlStartDelayValueName))
            {
                ISerializationAttributes attributes;
                // The accepted unit list holds only the expected unit, with factor 1.0 and
                // case-insensitive matching, so the stored number is taken as is.
                StartDelayValue = values.RetrieveDecimal(XmlStartDelayValueName, out attributes,
                    new List<IUnit>() {Toolbox.CreateUnit(UnitTimeMin, 1.0M, StringComparison.InvariantCultureIgnoreCase)});
            }

            MSTransferLineTempValue = MSTransferLineTempDefaultValue;
            if (values.ContainsKey(XmlMSTransferLineTempValueName))
            {
                ISerializationAttributes attributes;
                MSTransferLineTempValue = values.RetrieveDecimal(XmlMSTransferLineTempValueName, out attributes,
                    new List<IUnit>() { Toolbox.CreateUnit(UnitTemperature, 1.0M, StringComparison.InvariantCultureIgnoreCase) });
            }

            IonSourceTempValue = IonSourceTempDefaultValue;
            if (values.ContainsKey(XmlIonSourceTempValueName))
            {
                ISerializationAttributes attributes;
                IonSourceTempValue = values.RetrieveDecimal(XmlIonSourceTempValueName, out attributes,
                    new List<IUnit>() { Toolbox.CreateUnit(UnitTemperature, 1.0M, StringComparison.InvariantCultureIgnoreCase) });
            }

            ISerializationAttributes attributesIM;
            // A missing key falls back to the default int, 0 (EI). A stored int is cast straight
            // to the enum without checking its range.
            IonizationModeValue = (IonizationModeType)values.OptRetrieveOptInt(XmlIonizationModeValueName, out attributesIM, null).GetValueOrDefault(IonizationModeDefaultValueInt);            
            ISerializationAttributes attributesGT;        
            CIGasTypeValue = (CIGasType)values.OptRetrieveOptInt(XmlCIGasTypeValueName, out attributesGT, null).GetValueOrDefault(CIGasTypeDefaultValueInt);
            
            // The raw flow is stored here, and clamping happens later on read. The order relative
            // to the gas type assignment above therefore does not change what is kept.
            CIGasFlowValue = CIGasFlowDefaultValue;
            if (values.ContainsKey(XmlCIGasFlowValueName))
            {
                ISerializationAttributes attributesTD;
                CIGasFlowValue = values.RetrieveDecimal(XmlCIGasFlowValueName, out attributesTD,
                    new List<IUnit>() { Toolbox.CreateUnit(UnitFlow, 1.0M, StringComparison.InvariantCultureIgnoreCase) });
            }

            // Each Use* flag starts as true and changes only when its key holds a bool or an int.
            // A value of any other type leaves it true.
            UseTuneEmissionCurrentValue = true;
            if (values.ContainsKey(XmlUseTuneEmissionCurrentValueName))
            {
                // Two stored forms are accepted. A bool is taken directly, and an int is inverted
                // the same way GetSegmentSettings wrote it, with 0 meaning true.
                ISerializationObject o;
                // compatibility to 2.9
                if (values.TryGetValue(XmlUseTuneEmissionCurrentValueName, out o) && o.Type == typeof(bool))
                {
                    ISerializationAttributes attributesTEC;
                    UseTuneEmissionCurrentValue = values.RetrieveBool(XmlUseTuneEmissionCurrentValueName, out attributesTEC);
                }
                // preferred: int value
                else if (o.Type == typeof(int))
                {
                    ISerializationAttributes attributesTEC;
                    // Example: a stored int 1 reads as false, so the explicit emission current
                    // becomes visible in the grid.
                    UseTuneEmissionCurrentValue = (values.RetrieveInt(XmlUseTuneEmissionCurrentValueName, out attributesTEC, null) == 0) ? true : false;
                }
            }

            EmissionCurrentValue = EmissionCurrentDefaultValue;
            if (values.ContainsKey(XmlEmissionCurrentValueName))
            {
                ISerializationAttributes attributesEC;
                EmissionCurrentValue = values.RetrieveDecimal(XmlEmissionCurrentValueName, out attributesEC,
                    new List<IUnit>() { Toolbox.CreateUnit(UnitCurrent, 1.0M, StringComparison.InvariantCultureIgnoreCase) });
            }

            UseTuneElectronEnergyValue = true;
            if (values.ContainsKey(XmlUseTuneElectronEnergyValueName))
            {
                ISerializationObject o;
                // compatibility to 2.9
                if (values.TryGetValue(XmlUseTuneElectronEnergyValueName, out o) && o.Type == typeof(bool))
                {
                    ISerializationAttributes attributesTEE;
                    UseTuneElectronEnergyValue = values.RetrieveBool(XmlUseTuneElectronEnergyValueName, out attributesTEE);
                }
                // preferred: int value
                else if (o.Type == typeof(int))
                {
                    ISerializationAttributes attributesTEE;
                    UseTuneElectronEnergyValue = (values.RetrieveInt(XmlUseTuneElectronEnergyValueName, out attributesTEE, null) == 0) ? true : false;
                }
            }

            ElectronEnergyValue = ElectronEnergyDefaultValue;
            if (values.ContainsKey(XmlElectronEnergyValueName))
            {
                ISerializationAttributes attributesEE;
                ElectronEnergyValue = values.RetrieveDecimal(XmlElectronEnergyValueName, out attributesEE,
                    new List<IUnit>() { Toolbox.CreateUnit(UnitEnergy, 1.0M, StringComparison.InvariantCultureIgnoreCase) });
            }

            UseTuneCLTOffsetValue = true;
            if (values.ContainsKey(XmlUseTuneCLTOffsetName))
            {
                ISerializationObject o;
                // compatibility to 2.9
                if (values.TryGetValue(XmlUseTuneCLTOffsetName, out o) && o.Type == typeof(bool))
                {
                    ISerializationAttributes attributesTCLTO;
                    UseTuneCLTOffsetValue = values.RetrieveBool(XmlUseTuneCLTOffsetName, out attributesTCLTO);
                }
                // preferred: int value
                else if (o.Type == typeof(int))
                {
                    ISerializationAttributes attributesTCLTO;
                    UseTuneCLTOffsetValue = (values.RetrieveInt(XmlUseTuneCLTOffsetName, out attributesTCLTO, null) == 0) ? true : false;
                }
            }

            CLTOffsetValue = CLTOffsetDefaultValue;
            if (values.ContainsKey(XmlCLTOffsetName))
            {
                ISerializationAttributes attributesTCLTO;
                CLTOffsetValue = values.RetrieveDecimal(XmlCLTOffsetName, out attributesTCLTO,
                    new List<IUnit>() { Toolbox.CreateUnit(UnitVoltage, 1.0M, StringComparison.InvariantCultureIgnoreCase) });
            }

            // Missing key: the default int 0 (Off) is used. Any stored int is cast to the enum as
            // is.
            ISerializationAttributes attributesCGL;
            CalGasLevelValue = (CalGasLevelType)values.OptRetrieveOptInt(XmlCalGasLevelValueName, out attributesCGL, null).GetValueOrDefault(CalGasLevelDefaultValueInt);

            // Every successful load of segment 0 ends by setting this role, whatever the role was
            // before.
            UserRole = UserRole.ExpertExperimentDesigner;
        }

        /// <summary>
        /// <see cref="InstrumentValues.GetStorageState(int, Cfr21Entry.Type, IList{Cfr21Entry}, Cfr21Entry.Type)"/>
        /// </summary>
        /// <param name="segmentNumber"><see cref="InstrumentValues.GetStorageState(int, Cfr21Entry.Type, IList{Cfr21Entry}, Cfr21Entry.Type)"/></param>
        /// <param name="desired"><see cref="InstrumentValues.GetStorageState(int, Cfr21Entry.Type, IList{Cfr21Entry}, Cfr21Entry.Type)"/></param>
        /// <param name="items"><see cref="InstrumentValues.GetStorageState(int, Cfr21Entry.Type, IList{Cfr21Entry}, Cfr21Entry.Type)"/></param>
        /// <param name="reset"><see cref="InstrumentValues.GetStorageState(int, Cfr21Entry.Type, IList{Cfr21Entry}, Cfr21Entry.Type)"/></param>
        public override void GetStorageState(
            int segmentNumber, Cfr21Entry.Type desired, IList<Cfr21Entry> items, Cfr21Entry.Type reset)
        {
            // Numbers in the audit entries are formatted with the invariant culture so they do not
            // depend on the user's locale.
            System.Globalization.CultureInfo ic = System.Globalization.CultureInfo.InvariantCulture;

            // Segments other than 0 produce no entries and leave the backup untouched.
            if (segmentNumber != 0) return;

            if ((desired & Cfr21Entry.Type.FeatureError) != 0)
            {
                ApplyFeatureErrorConditions(items);
            }

            if ((desired & Cfr21Entry.Type.GlobalSettings) != 0)
            {
                // Uses m_backup, which exists on instances built with the public constructor. The
                // generic global settings are diffed first, and the source values follow.
                GlobalSettings.GetModifications(m_backup.GlobalSettings, items, new SummaryHelper(ic, Toolbox), View);

                // Each setting adds one edited entry naming the new value, then the old one.
                // Example: a start delay changed from the default 3.00 to 4.5 gives the new text
                // "4.5" and the old text "3.00", because a decimal keeps its scale when formatted.
                if (StartDelayValue != m_backup.StartDelayValue)
                    items.Add(new Cfr21Entry(Cfr21Entry.CauseEdited, Cfr21Entry.BaseGC + UiStartDelayValueName,
                        StartDelayValue.ToString(System.Globalization.NumberFormatInfo.InvariantInfo),
                        m_backup.StartDelayValue.ToString(System.Globalization.NumberFormatInfo.InvariantInfo)));

                if (MSTransferLineTempValue != m_backup.MSTransferLineTempValue)
                    items.Add(new Cfr21Entry(Cfr21Entry.CauseEdited, Cfr21Entry.BaseGC + UiMSTransferLineTempValueName,
                        MSTransferLineTempValue.ToString(System.Globalization.NumberFormatInfo.InvariantInfo),
                        m_backup.MSTransferLineTempValue.ToString(System.Globalization.NumberFormatInfo.InvariantInfo)));

                if (IonSourceTempValue != m_backup.IonSourceTempValue)
                    items.Add(new Cfr21Entry(Cfr21Entry.CauseEdited, Cfr21Entry.BaseGC + UiIonSourceTempValueName,
                        IonSourceTempValue.ToString(System.Globalization.NumberFormatInfo.InvariantInfo),
                        m_backup.IonSourceTempValue.ToString(System.Globalization.NumberFormatInfo.InvariantInfo)));

                // Enums are written with plain ToString, which produces the member name, for
                // example "CI" against "EI".
                if (IonizationModeValue != m_backup.IonizationModeValue)
                    items.Add(new Cfr21Entry(Cfr21Entry.CauseEdited, Cfr21Entry.BaseGC + UiIonizationModeValueName,
                        IonizationModeValue.ToString(),
                        m_backup.IonizationModeValue.ToString()));

                // Both sides go through the filtered getter, so a gas type that changes while the
                // mode stays EI is not reported, since both read None.
                if (CIGasTypeValue != m_backup.CIGasTypeValue)
                    items.Add(new Cfr21Entry(Cfr21Entry.CauseEdited, Cfr21Entry.BaseGC + UiCIGasTypeValueName,
                        CIGasTypeValue.ToString(),
                        m_backup.CIGasTypeValue.ToString()));

                if (CIGasFlowValue != m_backup.CIGasFlowValue)
                    items.Add(new Cfr21Entry(Cfr21Entry.CauseEdited, Cfr21Entry.BaseGC + UiCIGasFlowValueName,
                        CIGasFlowValue.ToString(System.Globalization.NumberFormatInfo.InvariantInfo),
                        m_backup.CIGasFlowValue.ToString(System.Globalization.NumberFormatInfo.InvariantInfo)));

                // bool.ToString ignores the format provider and gives "True" or "False".
                if (UseTuneEmissionCurrentValue != m_backup.UseTuneEmissionCurrentValue)
                    items.Add(new Cfr21Entry(Cfr21Entry.CauseEdited, Cfr21Entry.BaseGC + UiUseTuneEmissionCurrentValueName,
                        UseTuneEmissionCurrentValue.ToString(System.Globalization.NumberFormatInfo.InvariantInfo),
                        m_backup.UseTuneEmissionCurrentValue.ToString(System.Globalization.NumberFormatInfo.InvariantInfo)));

                if (EmissionCurrentValue != m_backup.EmissionCurrentValue)
                    items.Add(new Cfr21Entry(Cfr21Entry.CauseEdited, Cfr21Entry.BaseGC + UiEmissionCurrentValueName,
                        EmissionCurrentValue.ToString(System.Globalization.NumberFormatInfo.InvariantInfo),
                        m_backup.EmissionCurrentValue.ToString(System.Globalization.NumberFormatInfo.InvariantInfo)));

                if (UseTuneElectronEnergyValue != m_backup.UseTuneElectronEnergyValue)
                    items.Add(new Cfr21Entry(Cfr21Entry.CauseEdited, Cfr21Entry.BaseGC + UiUseTuneElectronEnergyValueName,
                        UseTuneElectronEnergyValue.ToString(System.Globalization.NumberFormatInfo.InvariantInfo),
                        m_backup.UseTuneElectronEnergyValue.ToString(System.Globalization.NumberFormatInfo.InvariantInfo)));

                if (ElectronEnergyValue != m_backup.ElectronEnergyValue)
                    items.Add(new Cfr21Entry(Cfr21Entry.CauseEdited, Cfr21Entry.BaseGC + UiElectronEnergyValueName,
                        ElectronEnergyValue.ToString(System.Globalization.NumberFormatInfo.InvariantInfo),
                        m_backup.ElectronEnergyValue.ToString(System.Globalization.NumberFormatInfo.InvariantInfo)));

                if (UseTuneCLTOffsetValue != m_backup.UseTuneCLTOffsetValue)
                    items.Add(new Cfr21Entry(Cfr21Entry.CauseEdited, Cfr21Entry.BaseGC + UiUseTuneCLTOffsetName,
                        UseTuneCLTOffsetValue.ToString(System.Globalization.NumberFormatInfo.InvariantInfo),
                        m_backup.UseTuneCLTOffsetValue.ToString(System.Globalization.NumberFormatInfo.InvariantInfo)));

                if (CLTOffsetValue != m_backup.CLTOffsetValue)
                    items.Add(new Cfr21Entry(Cfr21Entry.CauseEdited, Cfr21Entry.BaseGC + UiCLTOffsetName,
                        CLTOffsetValue.ToString(System.Globalization.NumberFormatInfo.InvariantInfo),
                        m_backup.CLTOffsetValue.ToString(System.Globalization.NumberFormatInfo.InvariantInfo)));

                if (CalGasLevelValue != m_backup.CalGasLevelValue)
                    items.Add(new Cfr21Entry(Cfr21Entry.CauseEdited, Cfr21Entry.BaseGC + UiCalGasLevelValueName,
                        CalGasLevelValue.ToString(),
                        m_backup.CalGasLevelValue.ToString()));
            }

            // Resetting copies the current values into the backup, so the next call reports only
            // later edits. This can happen whether or not entries were requested in desired.
            if ((reset & Cfr21Entry.Type.GlobalSettings) != 0) CopyTo(m_backup);
        }

        /// <summary>
        /// <see cref="InstrumentValues.Summarize(int, StringBuilder, CultureInfo, SummaryMode, int)"/>
        /// </summary>
        /// <param name="segmentNumber"><see cref="InstrumentValues.Summarize(int, StringBuilder, CultureInfo, SummaryMode, int)"/></param>
        /// <param name="builder"><see cref="InstrumentValues.Summarize(int, StringBuilder, CultureInfo, SummaryMode, int)"/></param>
        /// <param name="culture"><see cref="InstrumentValues.Summarize(int, StringBuilder, CultureInfo, SummaryMode, int)"/></param>
        /// <param name="summaryMode"><see cref="InstrumentValues.Summarize(int, StringBuilder, CultureInfo, SummaryMode, int)"/></param>
        /// <param name="indentionLevel"><see cref="InstrumentValues.Summarize(int, StringBuilder, CultureInfo, SummaryMode, int)"/></param>
        public override void Summarize(int segmentNumber, StringBuilder builder, CultureInfo culture, SummaryMode summaryMode, int indentionLevel)
        {
            // Only segment 0 is summarized. Other segments add nothing to the builder.
            if (segmentNumber != 0) return;

            // The callback runs at several positions of the global settings summary. The source
            // block is emitted only at the position after the generic settings.
            GlobalSettings.Summarize(builder, culture, summaryMode, indentionLevel, Toolbox, View, delegate(SummaryHelper helper, int level, GlobalSettings.Position position)
            {
                if (position == GlobalSettings.Position.AfterGenericGlobalSettings)
                    switch (summaryMode)
                    {
                        case SummaryMode.Report:
                            // Report mode writes a bold group header with the category text.
                            // GetSummaryText is given View's type and a property name string, and
                            // these strings match property names declared on Settings, so renaming
                            // those properties changes what the lookup finds.
                            builder.AppendLine("{\\b " + CategoryGCSettings + "}\t\u000c\t\u000c");
                            builder.AppendLine(helper.GetSummaryText(StartDelayValue, View.GetType(),
                                "StartDelayValue"));
                            builder.AppendLine(helper.GetSummaryText(MSTransferLineTempValue, View.GetType(),
                                "MSTransferLineTempValue"));
                            builder.AppendLine(helper.GetSummaryText(IonSourceTempValue, View.GetType(),
                                "IonSourceTempValue"));
                            builder.AppendLine(UiIonizationModeValueName + "\t" +
                                               GetIonizationMode(IonizationModeValue) + "\t");
                            builder.AppendLine(UiCIGasTypeValueName + "\t" + GetCIGasType(CIGasTypeValue) + "\t");
                            // The flow is formatted with two decimals in the given culture, for
                            // example 2.0 as "2.00", followed by the unit. The filtered getter is
                            // used, so EI mode shows 0.00.
                            builder.AppendLine(UiCIGasFlowValueName + "\t" + string.Format(culture, "{0:0.00}", CIGasFlowValue) +
                                               "\t" + UnitFlow + "\t");
                            builder.AppendLine(UiUseTuneEmissionCurrentValueName + "\t" +
                                               UseTuneEmissionCurrentValue.ToString() + "\t");
                            builder.AppendLine(helper.GetSummaryText(EmissionCurrentValue, View.GetType(),
                                "EmissionCurrentValue"));
                            builder.AppendLine(UiUseTuneElectronEnergyValueName + "\t" +
                                               UseTuneElectronEnergyValue.ToString() + "\t");
                            builder.AppendLine(helper.GetSummaryText(ElectronEnergyValue, View.GetType(),
                                "ElectronEnergyValue"));
                            builder.AppendLine(UiUseTuneCLTOffsetName + "\t" +
                                               UseTuneCLTOffsetValue.ToString() + "\t");
                            builder.AppendLine(helper.GetSummaryText(CLTOffsetValue, View.GetType(),
                                "CLTOffsetValue"));
                            builder.AppendLine(UiCalGasLevelValueName + "\t" +
                                               GetCalGasLevel(CalGasLevelValue) + "\t");
                            break;
                        case SummaryMode.Text:
                            // Text mode opens a named object scope, and every source property is
                            // emitted one indent level deeper. The using block closes the scope
                            // even if an emit throws.
                            using (Toolbox.Chromeleon.Object(culture, builder, CategoryGCSettings,
                                CategoryGCSettings, indentionLevel))
                            {
                                helper.EmitChromeleonComponents(StartDelayValue, View.GetType(), "StartDelayValue",
                                    indentionLevel + 1);
                                helper.EmitChromeleonComponents(MSTransferLineTempValue, View.GetType(),
                                    "MSTransferLineTempValue", indentionLevel + 1);
                                helper.EmitChromeleonComponents(IonSourceTempValue, View.GetType(),
                                    "IonSourceTempValue", indentionLevel + 1);
                                Toolbox.Chromeleon.Property(culture, builder, UiIonizationModeValueName,
                                    GetIonizationMode(IonizationModeValue),
                                    indentionLevel + 1);
                                Toolbox.Chromeleon.Property(culture, builder, UiCIGasTypeValueName,
                                    GetCIGasType(CIGasTypeValue),
                                    indentionLevel + 1);
                                // Unlike the other entries, the flow is written with its unit and
                                // the ionization mode label as extra arguments.
                                Toolbox.Chromeleon.Property(culture, builder, UiCIGasFlowValueName, CIGasFlowValue,
                                    UnitFlow,
                                    UiIonizationModeValueName, indentionLevel + 1);
                                Toolbox.Chromeleon.Property(culture, builder, UiUseTuneEmissionCurrentValueName,
                                    UseTuneEmissionCurrentValue.ToString(), indentionLevel + 1);
                                helper.EmitChromeleonComponents(EmissionCurrentValue, View.GetType(),
                                    "EmissionCurrentValue",
                                    indentionLevel + 1);
                                Toolbox.Chromeleon.Property(culture, builder, UiUseTuneElectronEnergyValueName,
                                    UseTuneElectronEnergyValue.ToString(), indentionLevel + 1);
                                helper.EmitChromeleonComponents(ElectronEnergyValue, View.GetType(),
                                    "ElectronEnergyValue",
                                    indentionLevel + 1);
                                Toolbox.Chromeleon.Property(culture, builder, UiUseTuneCLTOffsetName,
                                    UseTuneCLTOffsetValue.ToString(), indentionLevel + 1);
                                helper.EmitChromeleonComponents(CLTOffsetValue, View.GetType(), "CLTOffsetValue",
                                    indentionLevel + 1);
                                Toolbox.Chromeleon.Property(culture, builder, UiCalGasLevelValueName,
                                    GetCalGasLevel(CalGasLevelValue), indentionLevel + 1);
                            }
                            break;
                    }
            });
        }

        #endregion        

        #region values - properties mapping (backing store)

        /// <summary>
        /// Trims the text and compares it case-sensitively with the EI and CI constants. Any other
        /// text, "ei" included, maps to EI.
        /// </summary>
        private HighRiseValues.IonizationModeType FindIonizationMode(string text)
        {
            switch (text.Trim())
            {
                case IonizationModeType_EI:
                    return IonizationModeType.EI;
                case IonizationModeType_CI:
                    return IonizationModeType.CI;
                default:
                    return IonizationModeType.EI;
            }
        }

        /// <summary>
        /// Reverse of FindIonizationMode. An int outside the enum yields an empty string, which the
        /// summaries then print as blank.
        /// </summary>
        private string GetIonizationMode(IonizationModeType mode)
        {
            switch (mode)
            {
                case IonizationModeType.EI:
                    return IonizationModeType_EI;
                case IonizationModeType.CI:
                    return IonizationModeType_CI;
                default:
                    return "";
            }
        }

        /// <summary>
        /// Same matching as for the ionization mode. Unrecognized text, for example "methane" in
        /// lower case, falls back to None.
        /// </summary>
        private HighRiseValues.CIGasType FindCIGasType(string text)
        {
            switch (text.Trim())
            {
                case CIGasType_None:
                    return CIGasType.None;
                case CIGasType_Methane:
                    return CIGasType.Methane;
                case CIGasType_Ammonia:
                    return CIGasType.Ammonia;
                case CIGasType_Isobutane:
                    return CIGasType.Isobutane;
                case CIGasType_CarbonDioxide:
                    return CIGasType.CarbonDioxide;
                case CIGasType_Other:
                    return CIGasType.Other;                
                default:
                    return CIGasType.None;
            }
        }

        /// <summary>
        /// Maps each gas type to its constant. The text matches the Description attribute on the
        /// enum member.
        /// </summary>
        private string GetCIGasType(CIGasType mode)
        {
            switch (mode)
            {
                case CIGasType.None:
                    return CIGasType_None;
                case CIGasType.Methane:
                    return CIGasType_Methane;
                case CIGasType.Ammonia:
                    return CIGasType_Ammonia;
                case CIGasType.Isobutane:
                    return CIGasType_Isobutane;
                case CIGasType.CarbonDioxide:
                    return CIGasType_CarbonDioxide;
                case CIGasType.Other:
                    return CIGasType_Other;
                default:
                    return "";
            }
        }

        /// <summary>
        /// Trimmed case-sensitive match. Unknown text maps to Off, the same value used when the key
        /// is missing on load.
        /// </summary>
        private HighRiseValues.CalGasLevelType FindCalGasLevel(string text)
        {                      

            switch (text.Trim())
            {
                case CalGasLevelType_Off:
                    return CalGasLevelType.Off;
                case CalGasLevelType_EI:
                    return CalGasLevelType.EI;
                case CalGasLevelType_CI:
                    return CalGasLevelType.CI;
                default:
                    return CalGasLevelType.Off;
            }
        }

        /// <summary>
        /// Reverse mapping used by the summaries. Values outside the enum give an empty string.
        /// </summary>
        private string GetCalGasLevel(CalGasLevelType mode)
        {
            switch (mode)
            {
                case CalGasLevelType.Off:
                    return CalGasLevelType_Off;
                case CalGasLevelType.EI:
                    return CalGasLevelType_EI;
                case CalGasLevelType.CI:
                    return CalGasLevelType_CI;
                default:
                    return "";
            }
        }
        #endregion

        #region other getter / setter        
        /// <summary>
        /// <see cref="InstrumentValues.ResolutionDefault"/>
        /// </summary>
        public override int ResolutionDefault { get { return 35000; } }
        /// <summary>
        /// <see cref="InstrumentValues.ResolutionD20Default"/>
        /// </summary>
        public override int ResolutionD20Default { get { return 60000; } }
        /// <summary>
        /// <see cref="InstrumentValues.DefaultChargeStateDefault"/>
        /// </summary>
        public override int DefaultChargeStateDefault { get { return 1; } }
        /// <summary>
        /// <see cref="InstrumentValues.MassRangeDefaultMinimum"/>
        /// </summary>
        public override decimal MassRangeDefaultMinimum { get { return 50.0M; } }
        /// <summary>
        /// <see cref="InstrumentValues.MassRangeDefaultMaximum"/>
        /// </summary>
        public override decimal MassRangeDefaultMaximum { get { return 500.0M; } }

        /// <summary>
        /// <see cref="InstrumentValues.MassRangeMinimum"/>
        /// </summary>
        public override decimal MassRangeMinimum { get { return 30.0M; } }
        /// <summary>
        /// <see cref="InstrumentValues.MassRangeMaximum"/>
        /// </summary>
        public override decimal MassRangeMaximum { get { return 3000.0M; } }
        /// <summary>
        /// <see cref="InstrumentValues.MassRangeLowerStitchedScanMaximum"/>
        /// </summary>
        public override decimal MassRangeLowerStitchedScanMaximum { get { return 50.0M; } }
       
        /// <summary>
        /// the available/ allowed resolution settings depending on the access rights
        /// </summary>
        public override NumericSelectionAttribute[] Resolutions
        {
            get
            {
                // The instance's own properties are checked first. If they are null or report no
                // D20, the globally assigned instrument properties are consulted next.
                InstrumentProperties props = InstrumentProperties;

                // Both branches pick between the same two D20 lists, and only
                // HasIncreasedResolution decides whether 240000 is offered.
                if (props != null && props.HasD20)
                {
                    if (!HasIncreasedResolution)
                        return Resolutions_D20_Gc;
                    else
                        return Resolutions_D20_Gc_IncreasedResolution;
                }
                else if (InstrumentProperties.SingletonAssigned
                    &&
                    InstrumentProperties.Singleton.HasD20)
                {
                    if (!HasIncreasedResolution)
                        return Resolutions_D20_Gc;
                    else
                        return Resolutions_D20_Gc_IncreasedResolution;
                }

                // When neither source reports D20, an attached debugger is broken into and the
                // inherited D30 list is returned.
                if (System.Diagnostics.Debugger.IsAttached)
                    System.Diagnostics.Debugger.Break();
                return Resolutions_D30;
            }
        }

        /// <summary>
        /// What ui should be intended
        /// </summary>
        protected override GlobalSettingsElements RelevantGlobalSettings
        {
            get
            {
                // These five elements are always relevant. The checks below add further elements
                // only when the matching editor element is set in Visible.
                GlobalSettingsElements res =
                       GlobalSettingsElements.Instrument | GlobalSettingsElements.HfConDevice | GlobalSettingsElements.AdPar |
                       GlobalSettingsElements.TuneFile | GlobalSettingsElements.SynchroDevice;

                // Each check tests a single bit of Visible, so the result follows the flag set
                // returned by that property.
                if ((Visible & EditorElements.AcquireExperimentList) != 0)
                    res |= GlobalSettingsElements.ExperimentList;
                if ((Visible & EditorElements.AcquirePrioritiesTable) != 0)
                    res |= GlobalSettingsElements.PriorityList;
                if ((Visible & EditorElements.AcquireMeasurements) != 0)
                    res |= GlobalSettingsElements.InstrumentDataStorage;
                if ((Visible & EditorElements.Global_ContactClosures) != 0)
                    res |= GlobalSettingsElements.ContactClosures;
                
                return res;
            }
        }

        /// <summary>
        /// <see cref="InstrumentValues.CreateGlobalSettingsView"/>
        /// </summary>
        /// <returns><see cref="InstrumentValues.CreateGlobalSettingsView"/></returns>
        protected override GlobalSettingsView CreateGlobalSettingsView()
        {
            // Same view type as GetSegmentSettingsUi, but created without a parent node.
            return new Settings(this, null);
        }

        #endregion

        #region property grid view

        /// <summary>
        /// property grid view of the EI/CI source settings
        /// </summary>
        private class Settings : GlobalSettingsView, IParentNode
        {
            /// <summary>
            /// The node handed in at construction and returned by Node. It can be null, as when the
            /// view is created by CreateGlobalSettingsView.
            /// </summary>
            private object m_parentNode;
            /// <summary>
            /// The owner whose fields every property reads and writes. Edits in the grid change the
            /// owner immediately, with no separate copy to commit.
            /// </summary>
            private HighRiseValues m_parent;

            /// <summary>
            /// The owner goes to the base view as well as being kept here for the property
            /// accessors.
            /// </summary>
            internal Settings(HighRiseValues parent, object parentNode)
                : base(parent)
            {
                m_parent = parent;
                m_parentNode = parentNode;
            }

            /// <summary>
            /// The hidden Minimum and Maximum properties are looked up by name through the
            /// NumericCheck attributes, so each must keep the exact name quoted there.
            /// </summary>
            [Browsable(false)]
            internal decimal StartDelayMaximum { get { return m_parent.StartDelayMaxValue; } }

            [Browsable(false)]
            internal decimal StartDelayMinimum { get { return m_parent.StartDelayMinValue; } }

            /// <summary>
            /// Limits come from StartDelayMinimum and StartDelayMaximum, which are 0 and 50
            /// minutes.
            /// </summary>
            [Category(CategoryGCSettings)]
            [DisplayName(UiStartDelayValueName)]
            [DescriptionName(UiStartDelayValueName, typeof(HighRiseDescriptions))]
            [NumericCheck("StartDelayMinimum", "StartDelayMaximum", 2, Units = UnitTimeMin)]
            [Lend(typeof(ISegmentView), ParentCollect = true)]
            public decimal StartDelayValue
            {
                get { return m_parent.StartDelayValue; }
                set { m_parent.StartDelayValue = value; }
            }

            [Browsable(false)]
            internal decimal MSTransferLineTempMaximum { get { return m_parent.MSTransferLineTempMaxValue; } }

            [Browsable(false)]
            internal decimal MSTransferLineTempMinimum { get { return m_parent.MSTransferLineTempMinValue; } }

            [Category(CategoryGCSettings)]
            [DisplayName(UiMSTransferLineTempValueName)]
            [DescriptionName(UiMSTransferLineTempValueName, typeof(HighRiseDescriptions))]
            [NumericCheck("MSTransferLineTempMinimum", "MSTransferLineTempMaximum", 0, Units = UnitTemperature)]
            [Lend(typeof(ISegmentView), ParentCollect = true)]
            public decimal MSTransferLineTempValue
            {
                get { return m_parent.MSTransferLineTempValue; }
                set { m_parent.MSTransferLineTempValue = value; }
            }

            [Browsable(false)]
            internal decimal IonSourceTempMaximum { get { return m_parent.IonSourceTempMaxValue; } }

            [Browsable(false)]
            internal decimal IonSourceTempMinimum { get { return m_parent.IonSourceTempMinValue; } }

            [Category(CategoryGCSettings)]
            [DisplayName(UiIonSourceTempValueName)]
            [DescriptionName(UiIonSourceTempValueName, typeof(HighRiseDescriptions))]
            [NumericCheck("IonSourceTempMinimum", "IonSourceTempMaximum", 0, Units = UnitTemperature)]
            [Lend(typeof(ISegmentView), ParentCollect = true)]
            public decimal IonSourceTempValue
            {
                get { return m_parent.IonSourceTempValue; }
                set { m_parent.IonSourceTempValue = value; }
            }

            /// <summary>
            /// Changing the mode notifies the toolbox, and RefreshProperties.All makes the grid
            /// re-read the ShowIf conditions that swap between the editable and read-only gas type
            /// entries.
            /// </summary>
            [Category(CategoryGCSettings)]
            [DisplayName(UiIonizationModeValueName)]
            [DescriptionName(UiIonizationModeValueName, typeof(HighRiseDescriptions))]
            [Lend(typeof(ISegmentView), ParentCollect = true)]
            [RefreshProperties(RefreshProperties.All)]
            public HighRiseValues.IonizationModeType IonizationMode
            {
                get { return m_parent.IonizationModeValue; }
                set
                {
                    m_parent.IonizationModeValue = value;
                    // Raised after the owner has been updated, so listeners already see the new
                    // mode.
                    m_parent.Toolbox.SelectionUpdated(true);
                }
            }

            /// <summary>
            /// Exposes the mode as an int for the ShowIf comparisons against "0", the value of EI.
            /// </summary>
            [Browsable(false)]
            internal int IonizationModeInt { get { return (int)IonizationMode; } }

            /// <summary>
            /// Visible only in CI mode. In EI mode the read-only CIGasTypeNone below is shown
            /// instead under the same display name.
            /// </summary>
            [Category(CategoryGCSettings)]
            [DisplayName(UiCIGasTypeValueName)]
            [DescriptionName(UiCIGasTypeValueName, typeof(HighRiseDescriptions))]
            [Lend(typeof(ISegmentView), ParentCollect = true)]
            [ShowIf("IonizationModeInt", ShowIfComparison.NotEqual, "0")]
            [RefreshProperties(RefreshProperties.All)]
            public HighRiseValues.CIGasType CIGasType
            {
                get { return m_parent.CIGasTypeValue; }
                set
                {
                    m_parent.CIGasTypeValue = value;
                    m_parent.Toolbox.SelectionUpdated(true);
                }
            }

            /// <summary>
            /// Shown in EI mode. Its getter goes through the filtered owner property, so it always
            /// displays None there.
            /// </summary>
            [Category(CategoryGCSettings)]
            [DisplayName(UiCIGasTypeValueName)]
            [DescriptionName(UiCIGasTypeValueName, typeof(HighRiseDescriptions))]
            [Lend(typeof(ISegmentView), ParentCollect = true)]
            [ShowIf("IonizationModeInt", ShowIfComparison.Equal, "0")]
            [ReadOnly(true)]
            public HighRiseValues.CIGasType CIGasTypeNone
            {
                get { return m_parent.CIGasTypeValue; }
            }

            /// <summary>
            /// Reads through CIGasType and therefore through the filtered getter, so it is 0 in EI
            /// mode. This makes the None flow entry the one shown.
            /// </summary>
            [Browsable(false)]
            internal int CIGasTypeInt { get { return (int)this.CIGasType; } }

            /// <summary>
            /// Exactly one flow property is visible at a time, chosen by comparing CIGasTypeInt
            /// with the enum values 0 to 5. This one has no setter and shows the 0 flow that the
            /// owner getter returns for None.
            /// </summary>
            [Category(CategoryGCSettings)]
            [DisplayName(UiCIGasFlowValueName)]
            [DescriptionName(UiCIGasFlowValueName, typeof(HighRiseDescriptions))]
            [NumericCheck("0.0", "0.0", 2, Units = UnitFlow)]
            [Lend(typeof(ISegmentView), ParentCollect = true)]
            [ShowIf("CIGasTypeInt", ShowIfComparison.Equal, "0")]
            [ReadOnly(true)]
            public decimal CIGasFlowValueNone
            {
                get { return m_parent.CIGasFlowValue; }
            }

            /// <summary>
            /// The "0.3" to "4.98" limits repeat the Methane clamp in the owner's CIGasFlowValue
            /// getter. If one side changes, the other has to change with it.
            /// </summary>
            [Category(CategoryGCSettings)]
            [DisplayName(UiCIGasFlowValueName)]
            [DescriptionName(UiCIGasFlowValueName, typeof(HighRiseDescriptions))]
            [NumericCheck("0.3", "4.98", 2, Units = UnitFlow)]
            [ShowIf("CIGasTypeInt", ShowIfComparison.Equal, "1")]
            [Lend(typeof(ISegmentView), ParentCollect = true)]
            public decimal CIGasFlowValueMethane
            {
                get { return m_parent.CIGasFlowValue; }
                set { m_parent.CIGasFlowValue = value; }
            }

            [Category(CategoryGCSettings)]
            [DisplayName(UiCIGasFlowValueName)]
            [DescriptionName(UiCIGasFlowValueName, typeof(HighRiseDescriptions))]
            [NumericCheck("0.3", "5.41", 2, Units = UnitFlow)]
            [ShowIf("CIGasTypeInt", ShowIfComparison.Equal, "2")]
            [Lend(typeof(ISegmentView), ParentCollect = true)]
            public decimal CIGasFlowValueAmmonia
            {
                get { return m_parent.CIGasFlowValue; }
                set { m_parent.CIGasFlowValue = value; }
            }

            [Category(CategoryGCSettings)]
            [DisplayName(UiCIGasFlowValueName)]
            [DescriptionName(UiCIGasFlowValueName, typeof(HighRiseDescriptions))]
            [NumericCheck("0.3", "7.23", 2, Units = UnitFlow)]
            [ShowIf("CIGasTypeInt", ShowIfComparison.Equal, "3")]
            [Lend(typeof(ISegmentView), ParentCollect = true)]
            public decimal CIGasFlowValueIsobutane
            {
                get { return m_parent.CIGasFlowValue; }
                set { m_parent.CIGasFlowValue = value; }
            }

            [Category(CategoryGCSettings)]
            [DisplayName(UiCIGasFlowValueName)]
            [DescriptionName(UiCIGasFlowValueName, typeof(HighRiseDescriptions))]
            [NumericCheck("0.3", "3.61", 2, Units = UnitFlow)]
            [ShowIf("CIGasTypeInt", ShowIfComparison.Equal, "4")]
            [Lend(typeof(ISegmentView), ParentCollect = true)]
            public decimal CIGasFlowValueCarbonDioxide
            {
                get { return m_parent.CIGasFlowValue; }
                set { m_parent.CIGasFlowValue = value; }
            }

            /// <summary>
            /// The "7.5" limit matches CIGasFlowMaxValue, which the owner getter uses as the upper
            /// clamp for Other.
            /// </summary>
            [Category(CategoryGCSettings)]
            [DisplayName(UiCIGasFlowValueName)]
            [DescriptionName(UiCIGasFlowValueName, typeof(HighRiseDescriptions))]
            [NumericCheck("0.3", "7.5", 2, Units = UnitFlow)]
            [ShowIf("CIGasTypeInt", ShowIfComparison.Equal, "5")]
            [Lend(typeof(ISegmentView), ParentCollect = true)]
            public decimal CIGasFlowValueOther
            {
                get { return m_parent.CIGasFlowValue; }
                set { m_parent.CIGasFlowValue = value; }
            }

            /// <summary>
            /// The Use* toggles appear only to the Service role. Other roles keep whatever the
            /// flags were loaded or defaulted to, true unless a saved method says otherwise.
            /// </summary>
            [Browsable(false)]
            internal bool ShowUseTuneEmissionCurrentValue
            {
                get { return m_parent.UserRole == UserRole.Service; }
            }

            [Category(CategoryGCSettings)]
            [DisplayName(UiUseTuneEmissionCurrentValueName)]
            [DescriptionName(UiUseTuneEmissionCurrentValueName, typeof(HighRiseDescriptions))]
            [Lend(typeof(ISegmentView), ParentCollect = true)]
            [ShowIf("ShowUseTuneEmissionCurrentValue")]
            [RefreshProperties(RefreshProperties.All)]
            public bool UseTuneEmissionCurrentValue
            {
                get { return m_parent.UseTuneEmissionCurrentValue; }
                set
                {
                    m_parent.UseTuneEmissionCurrentValue = value;
                    m_parent.Toolbox.SelectionUpdated(true);
                }
            }

            [Browsable(false)]
            internal decimal EmissionCurrentMaximum { get { return m_parent.EmissionCurrentMaxValue; } }

            [Browsable(false)]
            internal decimal EmissionCurrentMinimum { get { return m_parent.EmissionCurrentMinValue; } }

            /// <summary>
            /// Inverse of the flag, used as the ShowIf condition for the explicit emission current,
            /// so the value appears only when the tune setting is not used.
            /// </summary>
            [Browsable(false)]
            public bool NotUseTuneEmissionCurrent { get { return !m_parent.UseTuneEmissionCurrentValue; } }

            /// <summary>
            /// Shown only when the tune value is not used, with limits taken from
            /// EmissionCurrentMinimum and EmissionCurrentMaximum, which are 0 and 350.
            /// </summary>
            [Category(CategoryGCSettings)]
            [DisplayName(UiEmissionCurrentValueName)]
            [DescriptionName(UiEmissionCurrentValueName, typeof(HighRiseDescriptions))]
            [NumericCheck("EmissionCurrentMinimum", "EmissionCurrentMaximum", 1, Units = UnitCurrent)]
            [Lend(typeof(ISegmentView), ParentCollect = true)]
            [ShowIf("NotUseTuneEmissionCurrent")]
            public decimal EmissionCurrentValue
            {
                get { return m_parent.EmissionCurrentValue; }
                set { m_parent.EmissionCurrentValue = value; }
            }

            [Browsable(false)]
            internal bool ShowUseTuneElectronEnergyValue
            {
                get { return m_parent.UserRole == UserRole.Service; }
            }

            [Category(CategoryGCSettings)]
            [DisplayName(UiUseTuneElectronEnergyValueName)]
            [DescriptionName(UiUseTuneElectronEnergyValueName, typeof(HighRiseDescriptions))]
            [Lend(typeof(ISegmentView), ParentCollect = true)]
            [ShowIf("ShowUseTuneElectronEnergyValue")]
            [RefreshProperties(RefreshProperties.All)]
            public bool UseTuneElectronEnergyValue
            {
                get { return m_parent.UseTuneElectronEnergyValue; }
                set
                {
                    m_parent.UseTuneElectronEnergyValue = value;
                    m_parent.Toolbox.SelectionUpdated(true);
                }
            }

            [Browsable(false)]
            internal decimal ElectronEnergyMaximum { get { return m_parent.ElectronEnergyMaxValue; } }

            [Browsable(false)]
            internal decimal ElectronEnergyMinimum { get { return m_parent.ElectronEnergyMinValue; } }

            [Browsable(false)]
            public bool NotUseTuneElectronEnergy { get { return !m_parent.UseTuneElectronEnergyValue; } }

            [Category(CategoryGCSettings)]
            [DisplayName(UiElectronEnergyValueName)]
            [DescriptionName(UiElectronEnergyValueName, typeof(HighRiseDescriptions))]
            [NumericCheck("ElectronEnergyMinimum", "ElectronEnergyMaximum", 0, Units = UnitEnergy)]
            [Lend(typeof(ISegmentView), ParentCollect = true)]
            [ShowIf("NotUseTuneElectronEnergy")]
            public decimal ElectronEnergyValue
            {
                get { return m_parent.ElectronEnergyValue; }
                set { m_parent.ElectronEnergyValue = value; }
            }

            [Browsable(false)]
            internal bool ShowUseTuneCLTOffsetValue
            {
                get { return m_parent.UserRole == UserRole.Service; }
            }

            [Category(CategoryGCSettings)]
            [DisplayName(UiUseTuneCLTOffsetName)]
            [DescriptionName(UiUseTuneCLTOffsetName, typeof(HighRiseDescriptions))]
            [Lend(typeof(ISegmentView), ParentCollect = true)]
            [ShowIf("ShowUseTuneCLTOffsetValue")]
            [RefreshProperties(RefreshProperties.All)]
            public bool UseTuneCLTOffsetValue
            {
                get { return m_parent.UseTuneCLTOffsetValue; }
                set
                {
                    m_parent.UseTuneCLTOffsetValue = value;
                    m_parent.Toolbox.SelectionUpdated(true);
                }
            }

            [Browsable(false)]
            internal decimal CLTOffsetMaximum { get { return m_parent.CLTOffsetMaxValue; } }

            [Browsable(false)]
            internal decimal CLTOffsetMinimum { get { return m_parent.CLTOffsetMinValue; } }

            [Browsable(false)]
            public bool NotUseTuneCLTOffset { get { return !m_parent.UseTuneCLTOffsetValue; } }

            [Category(CategoryGCSettings)]
            [DisplayName(UiCLTOffsetName)]
            [DescriptionName(UiCLTOffsetName, typeof(HighRiseDescriptions))]
            [NumericCheck("CLTOffsetMinimum", "CLTOffsetMaximum", 1, Units = UnitVoltage)]
            [Lend(typeof(ISegmentView), ParentCollect = true)]
            [ShowIf("NotUseTuneCLTOffset")]
            public decimal CLTOffsetValue
            {
                get { return m_parent.CLTOffsetValue; }
                set { m_parent.CLTOffsetValue = value; }
            }

            /// <summary>
            /// Besides the Service role, the level is also shown to other roles whenever it is not
            /// Off, so a level loaded from a method never stays hidden.
            /// </summary>
            [Browsable(false)]
            internal bool ShowCalGasLevel
            {
                get { return m_parent.UserRole == UserRole.Service || m_parent.CalGasLevelValue != CalGasLevelType.Off; }
            }

            [Category(CategoryGCSettings)]
            [DisplayName(UiCalGasLevelValueName)]
            [DescriptionName(UiCalGasLevelValueName, typeof(HighRiseDescriptions))]
            [Lend(typeof(ISegmentView), ParentCollect = true)]
            [ShowIf("ShowCalGasLevel")]
            public HighRiseValues.CalGasLevelType CalGasLevel
            {
                get { return m_parent.CalGasLevelValue; }
                set { m_parent.CalGasLevelValue = value; }
            }

            /// <summary>
            /// Gives the parent node passed to the constructor to IParentNode consumers.
            /// </summary>
            public object Node { get { return m_parentNode; } }
        }

        #endregion

        #region enumerations

        /// <summary>
        /// These int values are stored in method files and compared as strings "0" to "5" in the
        /// ShowIf attributes of the flow properties. Renumbering a member breaks both. Each
        /// Description matches the text produced by GetCIGasType.
        /// </summary>
        public enum CIGasType : int
        {
            [Description(CIGasType_None)]
            None = 0,
            [Description(CIGasType_Methane)]
            Methane = 1,
            [Description(CIGasType_Ammonia)]
            Ammonia = 2,
            [Description(CIGasType_Isobutane)]
            Isobutane = 3,
            [Description(CIGasType_CarbonDioxide)]
            CarbonDioxide = 4,
            [Description(CIGasType_Other)]
            Other = 5,
        }

        /// <summary>
        /// Serialized as int by GetSegmentSettings, and 0 (Off) is what a missing key loads as.
        /// </summary>
        public enum CalGasLevelType : int
        {
            [Description(CalGasLevelType_Off)]
            Off = 0,
            [Description(CalGasLevelType_EI)]
            EI = 1,
            [Description(CalGasLevelType_CI)]
            CI = 2,
        }

        /// <summary>
        /// EI must stay 0. The ShowIf conditions compare IonizationModeInt with "0", and the
        /// default int used on load is 0.
        /// </summary>
        public enum IonizationModeType : int
        {
            [Description(IonizationModeType_EI)]
            EI = 0,
            [Description(IonizationModeType_CI)]
            CI = 1,
        }

        #endregion
    }
}
