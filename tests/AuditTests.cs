/*
 * Tests the host's audit trail against edits made since the last save. Each test builds a Host,
 * adds experiments by their display names, saves to a temporary file and then edits properties as
 * grid text. It then compares the audit entries, joined as path, after and before texts, or picks
 * them out by cause. A save is expected to empty the list again.
 */
using System.IO;
using System.Linq;
using Brimerel.MethodEditor.Generic;
using Brimerel.MethodEditor.Link.Data;
using Xunit;

namespace HighRise.Tests
{
	/// <summary>The audit trail and the storage state.</summary>
	public class AuditTests
	{
		private static void Save(Host host) { host.Toolbox.Save(Path.GetTempFileName()); }

		[Fact]
		public void EditsSinceTheLastSaveComeBackAsEntries()
		{
			var host = new Host();
			var sim = host.Add("Targeted-SIM");
			// Adding a mass first keeps Targeted-SIM from raising the empty-inclusion-list warning
			// that the last test checks, so the audit is empty right after the save.
			host.Toolbox.Method.Inclusion.Masses.Add(445.12m);
			Save(host);
			Assert.Empty(host.Toolbox.Audit());
			Assert.Null(Host.Property(host.Settings, "IonSourceTempValue").SetText("280"));
			Assert.Null(Host.Set(sim, "AgcTarget", "200000"));
			var entries = host.Toolbox.Audit();
			// Values come back in the grid's format: the AGC target typed as 200000 is reported as
			// 2e5, against 5e4 before.
			Assert.Equal(new[] { "EI/CI Source.Ion source temp|280|200", "Targeted-SIM.SIM.AGC target|2e5|5e4" },
				entries.Select(e => e.Path + "|" + e.After + "|" + e.Before));
			Assert.All(entries, e => Assert.Equal(Cfr21Entry.CauseEdited, e.Cause));
			Save(host);
			Assert.Empty(host.Toolbox.Audit());
		}

		[Fact]
		public void PrmScanRangeEditIsAnEntry()
		{
			var host = new Host();
			host.Values.UserRole = UserRole.Developer;
			host.Toolbox.Method.Inclusion.Masses.Add(445.12m);
			var prm = host.Add("PRM");
			// The range count is set before the save, so only the scan range edit should show as
			// an entry.
			Assert.Null(Host.Set(prm, "MsxCount", "2"));
			Save(host);
			Assert.Null(Host.Set(prm, "MassRange", "100-400"));
			Assert.Equal(new[] { "PRM.SIM.Scan range|100-400 m/z|50-500 m/z" },
				host.Toolbox.Audit().Select(e => e.Path + "|" + e.After + "|" + e.Before));
		}

		[Fact]
		public void TopNScanRangesAddedAndDeleted()
		{
			var host = new Host();
			host.Values.UserRole = UserRole.Expert;
			var topN = host.Add("Full MS / dd-MS² (TopN)");
			Save(host);
			Host.Set(topN, "RangeCount", "3");
			Host.Set(topN, "Loop_CountMsMs", "7");
			var entries = host.Toolbox.Audit();
			Assert.Equal(new[] { "Scan range 2", "Scan range 3" },
				entries.Where(e => e.Cause == Cfr21Entry.CauseAdded).Select(e => e.Path.Split('.').Last()));
			Assert.Contains(entries, e => e.Path.EndsWith("dd-MS² / dd-SIM.Loop count") && e.After == "7" && e.Before == "5");
			Save(host);
			Host.Set(topN, "RangeCount", "2");
			Assert.Equal(new[] { "Scan range 3" },
				host.Toolbox.Audit().Where(e => e.Cause == Cfr21Entry.CauseDeleted).Select(e => e.Path.Split('.').Last()));
		}

		[Fact]
		public void EmptyInclusionListWarnsUntilItHasRows()
		{
			var host = new Host();
			foreach (var name in new[] { "Targeted-SIM", "PRM", "Targeted-SIM / dd-MS²", "Full MS — SIM" }) host.Add(name);
			var warnings = host.Toolbox.Audit().Where(e => e.Cause == "Inclusion list is empty").ToList();
			// Kinds follow the order the experiments were added: the third gives StorageFull, and
			// the fourth gives no warning.
			Assert.Equal("Warning Warning StorageFull", string.Join(" ", warnings.Select(e => e.Kind)));
			Assert.Equal(new[] { "Targeted-SIM", "PRM", "Targeted-SIM / dd-MS²" }, warnings.Select(e => e.Path.Split('.')[0]));
			host.Toolbox.Method.Inclusion.Masses.Add(523.3m);
			Assert.Empty(host.Toolbox.Audit());
		}
	}
}
