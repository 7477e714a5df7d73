// Stand-in for the Brimerel Method Editor host: the Prometheus images and instrument data
// (Brimerel.Prometheus, Brimerel.Prometheus.Data, Brimerel.Exactive.Data) that the plug-in names.
using System.Drawing;

namespace Brimerel.Prometheus
{
	/// <summary>The experiments' images: blank placeholders; each call gives a new image the caller owns.</summary>
	public static class Resources
	{
		public static Image MethodFullMs { get { return new Bitmap(48, 48); } }
		public static Image MethodTopN { get { return new Bitmap(48, 48); } }
		public static Image MethodTopNs { get { return new Bitmap(48, 48); } }
		public static Image MethodTargetedSimFullMs { get { return new Bitmap(48, 48); } }
		public static Image MethodQuanPrm { get { return new Bitmap(48, 48); } }
		public static Image MethodQuanQual { get { return new Bitmap(48, 48); } }
		public static Image MethodQuanQuals { get { return new Bitmap(48, 48); } }
		public static Image Highrise70 { get { return new Bitmap(70, 70); } }
	}
}

namespace Brimerel.Prometheus.Data
{
	public enum InstrumentType { HighRise }

	public static class SpecificInstrument
	{
		public static string GetName(InstrumentType type) { return type.ToString(); }
	}

	/// <summary>The options of the connected instrument, such as the D20 resolution option.</summary>
	public class InstrumentProperties
	{
		public InstrumentProperties(bool hasD20) { HasD20 = hasD20; }
		public bool HasD20 { get; private set; }
		public static InstrumentProperties Singleton { get; set; }
		public static bool SingletonAssigned { get { return Singleton != null; } }
	}
}

namespace Brimerel.Exactive.Data
{
	public static class Experiment
	{
		/// <summary>Which experiments the instrument is restricted to; None offers all.</summary>
		public enum Selection { None, Restricted }
	}
}
