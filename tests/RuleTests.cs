/*
 * Pins down the rules behind the experiments: clamping of dependent masses, the auto maximum
 * inject time, scan-range components, the TopN count and intensity threshold, polarity passed to
 * MsMs children, collision energy parsing, and which drops are refused. Most tests edit through
 * the grid with Host.Set and then read the node's properties directly, so both the text side and
 * the stored values are checked.
 */
using System;
using System.Globalization;
using Brimerel.MethodEditor.Generic;
using Brimerel.MethodEditor.HighRise;
using Brimerel.MethodEditor.HighRise.Editors;
using Xunit;

namespace HighRise.Tests
{
	/// <summary>The rules the experiments rest on.</summary>
	public class RuleTests
	{
		[Fact]
		public void RecheckClampsIsolationWindowFirstMassAndOffset()
		{
			var host = new Host();
			var topN = host.Add("Full MS / dd-MS² (TopN)");
			var msms = (PrometheusAction)topN.Children[0];
			msms.IsolationRange.End = 80m;
			// An isolation end of 80 is expected to come back as 50.
			Assert.Equal(50m, msms.IsolationRange.End);
			msms.MassRange.Set(50m, 100m);
			msms.DdFirstMass = 150m;
			msms.IsolationOffset = 9m;
			topN.AgcTarget = 500000;
			// These checks follow a change on the container, so they hold whether the clamp
			// happens on assignment or on that later change: the first mass is pulled to the 100
			// end of the mass range and the offset to 5.
			Assert.Equal(100m, msms.DdFirstMass);
			Assert.Equal(5m, msms.IsolationOffset);

			var sim = host.Add("Targeted-SIM");
			sim.IsolationRange.End = 30m;
			sim.MassRange.Set(100m, 110m);
			// A 30 isolation end is expected to read 10, the width of the 100–110 mass range.
			Assert.Equal(10m, sim.IsolationRange.End);

			var prm = host.Add("PRM");
			prm.MassRange.Set(50m, 400m);
			prm.DdFirstMass = 600m;
			prm.IsolationRange.End = 3m;
			// A first mass of 600 is pulled back to the 400 end of the mass range.
			Assert.Equal(400m, prm.DdFirstMass);
		}

		[Fact]
		public void AutoMaximumInjectTimeIsTheMinimum()
		{
			var fs = new Host().Add("Full MS — SIM");
			Assert.Null(Host.Set(fs, "MaxInjectTime", "75"));
			Assert.Equal("75 ms", Host.Text(fs, "MaxInjectTime"));
			Assert.Null(Host.Set(fs, "MaxInjectTime", "auto"));
			// "auto" is stored as -1 and written back as "auto", while "4 s" is refused.
			Assert.Equal(-1m, fs.MaxInjectTime);
			Assert.Equal("auto", Host.Text(fs, "MaxInjectTime"));
			Assert.NotNull(Host.Set(fs, "MaxInjectTime", "4 s"));
		}

		[Fact]
		public void ScanRangeComponentsComeAndGoWithTheContainersValues()
		{
			var host = new Host();
			host.Values.UserRole = UserRole.Expert;
			var topN = host.Add("Full MS / dd-MS² (TopN)");
			Assert.Null(Host.Set(topN, "Resolution", "30000"));
			Assert.Null(Host.Set(topN, "RangeCount", "3"));
			// The resolution is set before the count, and the new component is expected to carry
			// the container's 30000.
			Assert.Equal(30000, ((PrometheusAction)topN.CompoundChildren[1]).Resolution);
			Assert.Contains("MassRange3", Host.Shown(topN.PropertyContent));
			// With several ranges the numbered rows replace MassRange; going back to one range
			// removes the components and brings MassRange back, and 9 is refused.
			Assert.DoesNotContain("MassRange", Host.Shown(topN.PropertyContent));
			Assert.Null(Host.Set(topN, "RangeCount", "1"));
			Assert.Empty(topN.CompoundChildren);
			Assert.Contains("MassRange", Host.Shown(topN.PropertyContent));
			Assert.NotNull(Host.Set(topN, "RangeCount", "9"));
		}

		[Fact]
		public void TopNCountAndIntensityThreshold()
		{
			var host = new Host();
			host.Values.UserRole = UserRole.Expert;
			var topN = host.Add("Full MS / dd-MS² (TopN)");
			Assert.Null(Host.Set(topN, "MsxCountMsMs", "2"));
			// The default TopN reads 5 in the report test; with a multiplex count of 2 it is
			// expected to read 10.
			Assert.Equal("10", Host.Text(topN, "TopN_CountMsMs"));
			Assert.Null(Host.Set(topN, "MinimumAgcTarget", "8000"));
			// A minimum AGC target of 8000 is expected to give a threshold of 160000, while 200000
			// is refused.
			Assert.Equal(160000m, Host.Property(topN.PropertyContent, "IntensityThreshold").Value);
			Assert.NotNull(Host.Set(topN, "MinimumAgcTarget", "200000"));
			Assert.Null(Host.Set(topN, "MaxInjectTimeMsMs", "auto"));
			// An auto MsMs inject time makes the threshold read auto; an underfill ratio of 0
			// written straight onto the child then gives 0.
			Assert.Equal("auto", Host.Text(topN, "IntensityThreshold"));
			((PrometheusAction)topN.Children[0]).UnderfillRatio = 0m;
			Assert.Equal(0m, Host.Property(topN.PropertyContent, "IntensityThreshold").Value);
		}

		[Fact]
		public void MsMsChildTakesItsContainersPolarity()
		{
			var host = new Host();
			// CI is chosen first because under EI the polarity is held at positive, as the
			// settings tests show.
			host.Values.IonizationModeValue = HighRiseValues.IonizationModeType.CI;
			foreach (var name in new[] { "Full MS / dd-MS² (TopN)", "Targeted-SIM / dd-MS²" })
			{
				var container = host.Add(name);
				Assert.Null(Host.Set(container, "Polarity", "Negative"));
				// The child is expected to follow the container for both container kinds.
				Assert.Equal(InstrumentPolarity.Negative, ((PrometheusAction)container.Children[0]).Polarity);
			}
		}

		[Fact]
		public void CollisionEnergyConvertersTakeAndRefuseTexts()
		{
			var none = new CollisionEnergyConverter0();
			// The first converter reads either dash as no energies, takes up to three, and writes
			// an empty list as "―"; four energies are refused.
			Assert.Empty((CollisionEnergies)none.ConvertFromString(null, CultureInfo.InvariantCulture, "―"));
			Assert.Empty((CollisionEnergies)none.ConvertFromString(null, CultureInfo.InvariantCulture, "-"));
			Assert.Equal(3, ((CollisionEnergies)none.ConvertFromString(null, CultureInfo.InvariantCulture, "25;30;35")).Count);
			Assert.Equal("―", none.ConvertToString(null, CultureInfo.InvariantCulture, new CollisionEnergies(null, new decimal[0])));
			Assert.ThrowsAny<ArgumentException>(() => none.ConvertFromString(null, CultureInfo.InvariantCulture, "10;20;30;40"));

			var prm = new CollisionEnergyConverter();
			// The PRM converter takes 30 and 200 but refuses an empty text, the dash, 0.5, 201 and
			// four values.
			Assert.Equal(new[] { 30m, 200m }, (CollisionEnergies)prm.ConvertFromString(null, CultureInfo.InvariantCulture, "30;200"));
			foreach (var refused in new[] { "", "―", "0.5", "201", "1;2;3;4" })
				Assert.ThrowsAny<Exception>(() => prm.ConvertFromString(null, CultureInfo.InvariantCulture, refused));
		}

		[Fact]
		public void RefusedDropsLeaveTheMethodAsItWas()
		{
			var host = new Host();
			var tb = host.Toolbox;
			var topN = host.Add("Full MS / dd-MS² (TopN)");
			var qq = host.Add("Targeted-SIM / dd-MS²");
			// Each hidden tool is refused on the wrong parent; TopNComponent is taken only on the
			// TopN container and only with the third argument set.
			Assert.False(tb.EstablishLink(qq, host.Hidden("TopN_MsMs.2")));
			Assert.False(tb.EstablishLink(topN, host.Hidden("QuanQualMsMs.2")));
			Assert.False(tb.EstablishLink(topN, host.Hidden("TopN_MsMs.2")));
			Assert.False(tb.EstablishLink(tb.Method.Segment, host.Hidden("TopN_MsMs.2")));
			Assert.False(tb.EstablishLink(tb.Method.Segment, host.Hidden("TopNComponent.2")));
			Assert.False(tb.EstablishLink(topN, host.Hidden("TopNComponent.2")));
			Assert.False(tb.EstablishLink(qq, host.Hidden("TopNComponent.2"), true));
			Assert.True(tb.EstablishLink(topN, host.Hidden("TopNComponent.2"), true));
			Assert.False(tb.EstablishLink((PrometheusAction)topN.CompoundChildren[0], host.Hidden("TopN_MsMs.2")));
			// The counts confirm that the refused drops changed nothing on the segment or on the
			// children checked here.
			Assert.Equal(2, tb.Method.Segment.Children.Count);
			Assert.Single(topN.Children);
			Assert.Single(qq.Children);
			Assert.Empty(qq.CompoundChildren);
		}
	}
}
