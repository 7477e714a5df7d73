/*
 * Checks the source settings grid that Host.Settings exposes and the description lookup behind
 * grid help texts. The private Text and Set helpers read and edit rows of that settings grid the
 * same way Host does for experiments. Ionization mode drives the rest: CI opens the gas rows, each
 * gas has its own flow limits, and switching back to EI resets the gas and forces positive
 * polarity on experiments. The user role decides which tune switches and values are shown.
 */
using System.Linq;
using Brimerel.MethodEditor.Generic;
using Brimerel.MethodEditor.HighRise;
using Xunit;
using Mode = Brimerel.MethodEditor.HighRise.HighRiseValues.IonizationModeType;
using Gas = Brimerel.MethodEditor.HighRise.HighRiseValues.CIGasType;

namespace HighRise.Tests
{
	/// <summary>The EI/CI source settings and the property descriptions.</summary>
	public class SettingsTests
	{
		private static string Text(Host host, string name) { return Host.Property(host.Settings, name).Text; }
		private static string Set(Host host, string name, string text) { return Host.Property(host.Settings, name).SetText(text); }

		[Fact]
		public void SourceSettingsGridHasItsDefaultsAndTakesCi()
		{
			var host = new Host();
			Assert.Equal(new[] { "3.00 min", "250 °C", "200 °C", "EI", "None", "50.0 μA", "70 eV", "0.0 V", "Off" },
				new[] { "StartDelayValue", "MSTransferLineTempValue", "IonSourceTempValue", "IonizationMode", "CIGasTypeNone",
					"EmissionCurrentValue", "ElectronEnergyValue", "CLTOffsetValue", "CalGasLevel" }.Select(p => Text(host, p)));
			// CalGasLevel has a value but is hidden for the default role.
			Assert.DoesNotContain("CalGasLevel", Host.Shown(host.Settings));
			Assert.Null(Set(host, "IonizationMode", "CI"));
			Assert.Null(Set(host, "CIGasType", "Isobutane"));
			Assert.Null(Set(host, "CIGasFlowValueIsobutane", "7"));
			Assert.Null(Set(host, "CIGasType", "Methane"));
			// Switching to methane brings the flow down to 4.98, the methane maximum, and 6 is
			// refused.
			Assert.Equal("4.98 mL/min", Text(host, "CIGasFlowValueMethane"));
			Assert.NotNull(Set(host, "CIGasFlowValueMethane", "6"));
			Assert.Contains("CIGasFlowValueMethane", Host.Shown(host.Settings));
		}

		[Fact]
		public void DescriptionNamesFindTheirTexts()
		{
			var host = new Host();
			host.Values.UserRole = UserRole.Expert;
			var topN = host.Add("Full MS / dd-MS² (TopN)");
			Host.Set(topN, "RangeCount", "3");
			Assert.StartsWith("Scan range in m/z to be used (30 to 3000)", Host.Property(topN.PropertyContent, "MassRange3").Description);
			Assert.EndsWith("Enter \"–\" for data dependent SIM scans.", Host.Property(topN.PropertyContent, "HcdEnergyMsMs").Description);
			Assert.StartsWith("Set the optimal flow", Host.Property(host.Settings, "CIGasFlowValueMethane").Description);
		}

		[Fact]
		public void CiGasFlowIsClampedPerGas()
		{
			var values = new Host().Values;
			values.IonizationModeValue = Mode.CI;
			// Select is lazy, so the lambda, with its 0.3 minimum check, runs for each gas in
			// order only when Assert.Equal enumerates maxima.
			var maxima = new[] { Gas.Methane, Gas.Ammonia, Gas.Isobutane, Gas.CarbonDioxide, Gas.Other }.Select(gas =>
			{
				values.CIGasTypeValue = gas;
				values.CIGasFlowValue = 0.1m;
				Assert.Equal(0.3m, values.CIGasFlowValue);
				values.CIGasFlowValue = 100m;
				return values.CIGasFlowValue;
			});
			Assert.Equal(new[] { 4.98m, 5.41m, 7.23m, 3.61m, 7.5m }, maxima);
			// With no gas the flow reads 0.
			values.CIGasTypeValue = Gas.None;
			Assert.Equal(0m, values.CIGasFlowValue);
		}

		[Fact]
		public void EiForcesGasNoneAndPositivePolarity()
		{
			var host = new Host();
			Assert.Null(Set(host, "IonizationMode", "CI"));
			Assert.Null(Set(host, "CIGasType", "Ammonia"));
			var fs = host.Add("Full MS — SIM");
			Assert.Null(Host.Set(fs, "Polarity", "Negative"));
			// Going back to EI sets the gas to None, but a CopyTo copy switched to CI shows
			// Ammonia again, so the earlier gas choice is carried over.
			Assert.Null(Set(host, "IonizationMode", "EI"));
			Assert.Equal(Gas.None, host.Values.CIGasTypeValue);
			var copy = new Host().Values;
			host.Values.CopyTo(copy);
			copy.IonizationModeValue = Mode.CI;
			Assert.Equal(Gas.Ammonia, copy.CIGasTypeValue);
			// The experiment set to negative under CI is forced positive and its editable Polarity
			// row is hidden, leaving the read-only PolarityPositive row.
			Assert.Equal(InstrumentPolarity.Positive, fs.Polarity);
			Assert.Equal("Positive", Host.Text(fs, "PolarityPositive"));
			Assert.DoesNotContain("Polarity", Host.Shown(fs.PropertyContent));
		}

		[Fact]
		public void UseTuneSwitchesShowForServiceAndTheirValuesWhenOff()
		{
			var host = new Host();
			var switches = new[] { "UseTuneEmissionCurrentValue", "UseTuneElectronEnergyValue", "UseTuneCLTOffsetValue" };
			var values = new[] { "EmissionCurrentValue", "ElectronEnergyValue", "CLTOffsetValue" };
			// Intersect keeps the order of Host.Shown, so the Equal checks also check grid order.
			Assert.Empty(Host.Shown(host.Settings).Intersect(switches.Concat(values)));
			host.Values.UserRole = UserRole.Service;
			Assert.Equal(switches.Concat(new[] { "CalGasLevel" }), Host.Shown(host.Settings).Intersect(switches.Concat(values).Concat(new[] { "CalGasLevel" })));
			// Turning each switch off reveals its value row; back in the standard role the values
			// stay shown while the switches are hidden.
			foreach (var name in switches) Assert.Null(Set(host, name, "False"));
			Assert.Equal(values, Host.Shown(host.Settings).Intersect(values));
			host.Values.UserRole = UserRole.Standard;
			Assert.Equal(values, Host.Shown(host.Settings).Intersect(values.Concat(switches)));
		}

		[Fact]
		public void DescriptionLookupFallsBackToTheBase()
		{
			var descriptions = new HighRiseDescriptions();
			// Unknown names fall back to the base descriptions, a numbered name finds its
			// unnumbered text, and the MsMs suffix gives a different text.
			Assert.Equal(new InstrumentDescriptions().Lookup("Runtime"), descriptions.Lookup("Runtime"));
			Assert.Equal(descriptions.Lookup("Scan range"), descriptions.Lookup("Scan range 8"));
			Assert.NotEqual(descriptions.Lookup("(N)CE / stepped (N)CE"), descriptions.Lookup("(N)CE / stepped (N)CE" + HighRiseDescriptions.MsMs));
		}
	}
}
