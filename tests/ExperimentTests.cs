/*
 * Drives each of the five experiment templates through the Host helper. A template is dropped onto
 * the method's segment, then its property grid is read and edited as text, and the node's own
 * properties, descriptions and children are checked. Host.Set returns null when the grid takes a
 * text and a reason when it refuses one, so NotNull marks a refused edit. The user role set on
 * host.Values changes which grid rows are visible, which is why several tests raise it before
 * reading Host.Shown.
 */
using System.Linq;
using Brimerel.MethodEditor.Generic;
using Brimerel.MethodEditor.HighRise;
using Brimerel.MethodEditor.Link;
using Xunit;

namespace HighRise.Tests
{
	/// <summary>The experiments in the property grid and composing a method.</summary>
	public class ExperimentTests
	{
		[Fact]
		public void FullMsSimNewCopyHasItsDefaultsAndGrid()
		{
			var host = new Host();
			var fs = host.Add("Full MS — SIM");
			Assert.Equal("1e6", Host.Text(fs, "AgcTarget"));
			Assert.Equal("auto", Host.Text(fs, "MaxInjectTime"));
			Assert.Equal("50-500 m/z", Host.Text(fs, "MassRange"));
			// The isolation range starts out matching the 50–500 mass range, and the later edit to
			// 100–1200 is expected to move its end to 1200 as well.
			Assert.Equal(new[] { 50m, 500m }, new[] { fs.IsolationRange.Start, fs.IsolationRange.End });
			Assert.True(Host.Property(fs.PropertyContent, "PolarityPositive").IsReadOnly);
			Assert.Equal("Full MS or SIM scan without HCD", fs.Get(DescriptionType.Text));
			Assert.NotNull(Host.Set(fs, "Microscans", "2"));
			// Both edits are refused, so the resolution still reads its default of 60,000.
			Assert.NotNull(Host.Set(fs, "Resolution", "240000"));
			Assert.Equal("60,000", Host.Text(fs, "Resolution"));
			Assert.Null(Host.Set(fs, "MassRange", "100-1200"));
			Assert.Equal(1200m, fs.IsolationRange.End);
			// Microscans and SpectrumDataType are checked only after switching to the service
			// role.
			host.Values.UserRole = UserRole.Service;
			Assert.Contains("Microscans", Host.Shown(fs.PropertyContent));
			Assert.Contains("SpectrumDataType", Host.Shown(fs.PropertyContent));
		}

		[Fact]
		public void TopNGridEditsScanRangesAndTheLentMsMsSettings()
		{
			var host = new Host();
			host.Values.UserRole = UserRole.Expert;
			var topN = host.Add("Full MS / dd-MS² (TopN)");
			// A range count of 3 adds two compound children, the first taking MassRange2, so the
			// container's own range makes the third, as the "Top10 in 3 scan ranges" description
			// confirms.
			Assert.Null(Host.Set(topN, "RangeCount", "3"));
			Assert.Null(Host.Set(topN, "MassRange2", "100-200"));
			// Loop_CountMsMs is written on the container and read back as TopN_CountMsMs, both 10.
			Assert.Null(Host.Set(topN, "Loop_CountMsMs", "10"));
			Assert.Equal(2, topN.CompoundChildren.Count);
			Assert.Equal(200m, ((PrometheusAction)topN.CompoundChildren[0]).MassRange.End);
			Assert.Equal("10", Host.Text(topN, "TopN_CountMsMs"));
			Assert.Equal("Top10 in 3 scan ranges", topN.Get(DescriptionType.Description));
			var categories = Brimerel.MethodEditor.Link.PropertyGrids.PropertyGrid.Read(topN.PropertyContent).Select(p => p.Category).Distinct();
			// Categories are compared in order of first appearance, so a reordered grid fails
			// here.
			Assert.Equal(new[] { "General", "Full MS", "dd-MS² / dd-SIM", "dd Settings" }, categories);
			Assert.DoesNotContain("PickOtherIfIdle", Host.Shown(topN.PropertyContent));
			// PickOtherIfIdle stays hidden until Tags is turned on.
			Assert.Null(Host.Set(topN, "Tags", "on"));
			Assert.Contains("PickOtherIfIdle", Host.Shown(topN.PropertyContent));
			Assert.Null(Host.Set(topN, "HcdEnergyMsMs", "25;30;35"));
			// The three energies land on the MsMs child, Children[0], not on the container.
			Assert.Equal(3, ((PrometheusAction)topN.Children[0]).HcdEnergies.Count);
		}

		[Fact]
		public void TargetedSimMultiplexedShowsItsScanRange()
		{
			var host = new Host();
			host.Values.UserRole = UserRole.Expert;
			var sim = host.Add("Targeted-SIM");
			Assert.Equal(new[] { "5e4", "auto", "on" }, new[] { "AgcTarget", "MaxInjectTime", "Inclusion" }.Select(p => Host.Text(sim, p)));
			// MassRange is hidden at the default multiplex count and shown once it is 2; the name
			// and short description then carry that count.
			Assert.DoesNotContain("MassRange", Host.Shown(sim.PropertyContent));
			Assert.Null(Host.Set(sim, "MsxCount", "2"));
			Assert.Contains("MassRange", Host.Shown(sim.PropertyContent));
			Assert.Equal("Targeted-SIM multiplexed 2 times", sim.Get(DescriptionType.Name));
			Assert.Equal("Targeted Single Ion Monitoring multiplexed 2 times with optional HCD requires an inclusion list",
				sim.Get(DescriptionType.ShortDescription));
		}

		[Fact]
		public void PrmHasItsDefaultsAndTakesOneToThreeEnergies()
		{
			var prm = new Host().Add("PRM");
			Assert.Equal(new[] { "35", "30,000", "2e5", "100 ms", "on" },
				new[] { "HcdEnergyMsMs", "Resolution", "AgcTarget", "MaxInjectTime", "MsxIsochronousInjections" }.Select(p => Host.Text(prm, p)));
			// Three energies are taken; 0.5 is refused and the earlier 30;35;40 text is kept.
			Assert.Null(Host.Set(prm, "HcdEnergyMsMs", "30;35;40"));
			Assert.NotNull(Host.Set(prm, "HcdEnergyMsMs", "0.5"));
			Assert.Equal("30;35;40", Host.Text(prm, "HcdEnergyMsMs"));
			Assert.StartsWith("Parallel Reaction Monitoring", prm.Get(DescriptionType.LongDescription));
		}

		[Fact]
		public void TargetedSimDdMsMsShowsItsMsMsChildInTheContainerGrid()
		{
			var host = new Host();
			var qq = host.Add("Targeted-SIM / dd-MS²");
			// The container grid carries the MsMs child's settings under names ending in MsMs.
			Assert.Equal(new[] { "60,000", "35", "5", "2e5", "100 ms" },
				new[] { "ResolutionMsMs", "HcdEnergyMsMs", "Loop_CountMsMs", "AgcTargetMsMs", "MaxInjectTimeMsMs" }.Select(p => Host.Text(qq, p)));
			Assert.Equal("Targeted-SIM scan followed by data dependent MS/MS scans", qq.Get(DescriptionType.Overview));
		}

		[Fact]
		public void ExperimentsDropOnlyOntoTheSegment()
		{
			var host = new Host();
			var topN = host.Add("Full MS / dd-MS² (TopN)");
			var fs = host.Add("Full MS — SIM");
			// Both drops land on the segment, giving it two children.
			Assert.Equal(2, host.Toolbox.Method.Segment.Children.Count);
			// Dropping a fresh template copy onto an existing experiment is refused and leaves its
			// children as they were: TopN keeps only its MsMs child, and Full MS — SIM keeps none.
			Assert.False(host.Toolbox.EstablishLink(topN, host.Template("Full MS — SIM").CreateCopy()));
			Assert.False(host.Toolbox.EstablishLink(fs, host.Template("PRM").CreateCopy()));
			Assert.Single(topN.Children);
			Assert.Empty(fs.Children);
		}
	}
}
