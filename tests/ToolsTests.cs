/*
 * Checks the tool list the factory offers: five visible templates in the General group, and a
 * hidden tool for each XML name in a .1 and a .2 version. Setting ExperimentSelection through the
 * Host constructor restricts the templates.
 */
using System.Linq;
using Brimerel.Exactive.Data;
using Brimerel.MethodEditor.Generic;
using Xunit;

namespace HighRise.Tests
{
	public class ToolsTests
	{
		[Fact]
		public void FactoryOffersFiveTemplatesAndAHiddenToolPerXmlName()
		{
			var host = new Host();
			Assert.Equal("HighRise", host.Factory.Name);
			Assert.Same(host.Toolbox, host.Values.Toolbox);
			var templates = host.Tools.Where(t => !t.Hidden).ToList();
			Assert.All(templates, t => Assert.Equal("General", t.Group));
			Assert.Equal(new[] { "Full MS — SIM", "Full MS / dd-MS² (TopN)", "Targeted-SIM", "PRM", "Targeted-SIM / dd-MS²" },
				templates.Select(t => ((PrometheusAction)t.Node).PublicName));
			// The two data dependent containers each carry exactly one .2 MsMs child.
			Assert.Equal("TopN_MsMs.2", ((PrometheusAction)templates[1].Node.Children.Single()).SerializationName);
			Assert.Equal("QuanQualMsMs.2", ((PrometheusAction)templates[4].Node.Children.Single()).SerializationName);
			var hidden = host.Tools.Where(t => t.Hidden).Select(t => ((PrometheusAction)t.Node).SerializationName);
			var expected = new[] { "Fullscan", "TopN", "TopNComponent", "TopN_MsMs", "TargetedSimFullscan", "TargetedHcdFullscan", "QuanQualFullscan", "QuanQualMsMs" }
				.SelectMany(n => new[] { n + ".1", n + ".2" });
			// Both lists are sorted, so the order of the hidden tools is not checked.
			Assert.Equal(expected.OrderBy(n => n), hidden.OrderBy(n => n));
		}

		[Fact]
		public void ExperimentSelectionLeavesOutTheDataDependentTemplates()
		{
			var host = new Host(v => v.ExperimentSelection = Experiment.Selection.Restricted);
			// The restricted selection drops both templates whose names contain dd-MS².
			Assert.Equal(new[] { "Full MS — SIM", "Targeted-SIM", "PRM" },
				host.Tools.Where(t => !t.Hidden).Select(t => ((PrometheusAction)t.Node).PublicName));
		}
	}
}
