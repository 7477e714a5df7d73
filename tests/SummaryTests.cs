/*
 * Checks the instrument summary and the per-experiment reports in Report and Text modes, starting
 * from a host set to CI with methane and an ion source temperature of 280. Report mode writes
 * tab-separated name, value and unit lines, and Text mode writes an indented line per setting.
 */
using System.Linq;
using Brimerel.MethodEditor.Generic;
using Brimerel.MethodEditor.Host;
using Xunit;

namespace HighRise.Tests
{
	/// <summary>The instrument's summary and each experiment's report.</summary>
	public class SummaryTests
	{
		private static Host CiMethane()
		{
			var host = new Host();
			// Ionization mode comes first, since under EI the gas type is held at None; each edit
			// must be taken.
			foreach (var edit in new[] { "IonizationMode=CI", "CIGasType=Methane", "IonSourceTempValue=280" })
				Assert.Null(Host.Property(host.Settings, edit.Split('=')[0]).SetText(edit.Split('=')[1]));
			return host;
		}

		[Fact]
		public void SummaryAndReportsOfAMethod()
		{
			var host = CiMethane();
			foreach (var name in new[] { "Full MS — SIM", "Full MS / dd-MS² (TopN)", "Targeted-SIM", "PRM", "Targeted-SIM / dd-MS²" }) host.Add(name);
			var report = host.Toolbox.Summarize(SummaryMode.Report);
			Assert.StartsWith("{\\b EI/CI Source}", report);
			Assert.Contains("Ion source temp\t280\t°C\t", report);
			Assert.Contains("Ionization mode\tCI\t", report);
			Assert.Contains("CI gas type\tMethane\t", report);
			// Reports follow the order the experiments were added, so index 3 is PRM and index 4
			// is Targeted-SIM / dd-MS².
			var reports = host.Toolbox.Method.Experiments.Select(HostToolbox.Report).ToList();
			Assert.Contains("  (N)CE / stepped (N)CE\t35", reports[3]);
			Assert.Contains("dd-MS²\n", reports[4].Replace("\r", ""));
			Assert.Contains("  Resolution\t60,000", reports[4]);
		}

		[Fact]
		public void ReportModeHasALinePerSettingAndTextModeIndentedLines()
		{
			var host = CiMethane();
			var culture = System.Threading.Thread.CurrentThread.CurrentCulture;
			// Report mode is run under German culture; the expected 2.00 shows the decimal point
			// is kept.
			System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("de-DE");
			var report = host.Toolbox.Summarize(SummaryMode.Report).Replace("\r", "").Split('\n');
			System.Threading.Thread.CurrentThread.CurrentCulture = culture;
			Assert.Equal(14, report.Count(l => l.Length > 0));
			Assert.Contains("CI gas flow\t2.00\tmL/min\t", report);
			Assert.Contains("Emission current\t50.0\tμA\t", report);
			var text = host.Toolbox.Summarize(SummaryMode.Text).Replace("\r", "").Split('\n');
			Assert.Equal("EI/CI Source", text[0]);
			Assert.Contains("  Ion source temp 280 °C", text);
			Assert.Contains("  CI gas type Methane", text);
			// Text mode writes the flow with one decimal, 2.0, where Report mode writes 2.00.
			Assert.Contains("  CI gas flow 2.0 mL/min", text);
		}

		[Fact]
		public void TopNReportHasItsMsMsAndDdGroupsAndFollowsChanges()
		{
			var host = new Host();
			var topN = host.Add("Full MS / dd-MS² (TopN)");
			Assert.Null(Host.Set(topN, "AgcTargetMsMs", "200000"));
			var lines = HostToolbox.Report(topN).Replace("\r", "").Split('\n');
			// Unindented lines are the group headers, and they match the grid categories.
			Assert.Equal(new[] { "General", "Full MS", "dd-MS² / dd-SIM", "dd Settings" }, lines.Where(l => l.Length > 0 && !l.StartsWith(" ")));
			Assert.Contains("  AGC target\t2e5", lines);
			Assert.Contains("  TopN\t5", lines);
			Assert.Contains("  Intensity threshold\t4.0e+4", lines);
		}
	}
}
