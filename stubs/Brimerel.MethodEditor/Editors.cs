// Stand-in for the Brimerel Method Editor host: the collision energy editors (Brimerel.MethodEditor.Generic.Editors)
// that the plug-in's converters derive from. Not the Method Editor itself.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing.Design;
using System.Globalization;
using System.Linq;
using Brimerel.MethodEditor.Link.Toolbox.Serialization;

namespace Brimerel.MethodEditor.Generic.Editors
{
	/// <summary>The drop-down editor of collision energies; the stand-in has no UI.</summary>
	public class CollisionEnergyEditor : UITypeEditor { }

	/// <summary>Converts collision energies to and from "e1;e2;e3" within the count and value limits.</summary>
	public abstract class CollisionEnergyConverter : TypeConverter
	{
		protected CollisionEnergyConverter() { MissingElementsUiRepresentations = new string[0]; }

		public int FractionalDigits { get; set; }
		public decimal Minimum { get; set; }
		public decimal Maximum { get; set; }
		public int CountMinimum { get; set; }
		public int CountMaximum { get; set; }
		public CollisionEnergyMode DefaultEnergyType { get; set; }
		/// <summary>The texts that stand for no energy at all; the first one is shown.</summary>
		public string[] MissingElementsUiRepresentations { get; set; }
		protected abstract IList<IUnit> Units { get; }

		protected CollisionEnergyMode CalculateDefaultEnergyType(CollisionEnergyMode activation, CollisionEnergyMode kind)
		{
			return activation | kind;
		}

		public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType) { return sourceType == typeof(string); }

		public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
		{
			var energies = (CollisionEnergies)value;
			if (energies.Count == 0) return MissingElementsUiRepresentations.FirstOrDefault() ?? "";
			return string.Join(";", energies.Select(e => e.ToString("0." + new string('#', FractionalDigits), CultureInfo.InvariantCulture)));
		}

		public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
		{
			var text = ((string)value).Trim();
			var parts = MissingElementsUiRepresentations.Contains(text) || text.Length == 0 ? new string[0] : text.Split(';', ',');
			if (parts.Length < CountMinimum || parts.Length > CountMaximum)
				throw new ArgumentException(string.Format(CultureInfo.InvariantCulture, "{0} to {1} energies", CountMinimum, CountMaximum));
			var energies = parts.Select(part =>
			{
				var trimmed = part.Trim();
				var unit = Units.Where(u => u.Name.Length > 0 && trimmed.EndsWith(u.Name, StringComparison.OrdinalIgnoreCase)).FirstOrDefault();
				var number = decimal.Parse(unit == null ? trimmed : trimmed.Substring(0, trimmed.Length - unit.Name.Length), NumberStyles.Float, CultureInfo.InvariantCulture);
				if (number < Minimum || number > Maximum)
					throw new ArgumentOutOfRangeException(null, string.Format(CultureInfo.InvariantCulture, "energies from {0} to {1}", Minimum, Maximum));
				return Math.Round(number, FractionalDigits);
			}).ToArray();
			var view = context != null ? context.Instance as PrometheusActionView : null;
			return new CollisionEnergies(view != null ? view.Node.InstrumentValues : null, energies);
		}
	}
}
