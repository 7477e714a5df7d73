// Stand-in for the Brimerel Method Editor host: the toolbox interfaces and the serialization values
// (Brimerel.MethodEditor.Link.Toolbox[.Serialization]), written from the HighRise plug-in's calls.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using Brimerel.MethodEditor.Link.PropertyGrids;
using Brimerel.MethodEditor.Link.Toolbox.Serialization;

namespace Brimerel.MethodEditor.Link.Toolbox
{
	public interface IRange
	{
		decimal Start { get; set; }
		decimal End { get; set; }
	}
	public interface IPosition { }
	public interface ISpan { }
	public interface IImageManager { }
	public interface IArea
	{
		IRange RangeX { get; set; }
		IRange RangeY { get; set; }
	}

	/// <summary>The host's services to a plug-in.</summary>
	public interface IToolbox
	{
		object InstrumentValues { get; }
		bool EstablishLink(IAction parent, IAction child, bool compound = false);
		void Destroy(IAction node);
		void SelectionUpdated(bool changed);
		IUiRange CreateTimeRangePresenter(decimal minimum, decimal maximum, int fractions, decimal minimumWidth, bool reserved,
			string unit, IList<IValueReplacement> startReplacements = null, IList<IValueReplacement> endReplacements = null);
		IUiRange CreateRangePresenter(decimal minimum, decimal maximum, int fractions, decimal minimumWidth, bool reserved,
			IList<IUnit> units, IList<IValueReplacement> startReplacements, IList<IValueReplacement> endReplacements,
			object startNames = null, object endNames = null);
		IList<IUnit> CreateUnitList(string units);
		IUnit CreateUnit(string name, decimal factor, StringComparison comparison);
		IRange CreateRange(decimal start, decimal end);
		T FindUp<T>(IAction node) where T : class;
		ISerializeToolbox SerializeToolbox { get; }
		IChromeleon Chromeleon { get; }
	}

	public interface ISerializeToolbox
	{
		ISerializationObject Encapsulate(string name, object value, IUnit unit);
		IUnit Unit(string name);
		ISerializationDictionary ToDictionary(IList<ISerializationObject> objects);
	}

	/// <summary>Writes the plain text summary: indented "name value unit" lines.</summary>
	public interface IChromeleon
	{
		IDisposable Object(CultureInfo culture, StringBuilder builder, string name, string caption, int level);
		void Property(CultureInfo culture, StringBuilder builder, string name, string value, int level);
		void Property(CultureInfo culture, StringBuilder builder, string name, decimal value, string unit, string dependsOn, int level);
	}
}

namespace Brimerel.MethodEditor.Link.Toolbox.Serialization
{
	public interface IUnit
	{
		string Name { get; }
		decimal Factor { get; }
	}

	/// <summary>A unit with its factor to the base unit; "ms;s=1000" lists the base unit first.</summary>
	public class Unit : IUnit
	{
		public Unit(string name, decimal factor) { Name = name; Factor = factor; }
		public string Name { get; private set; }
		public decimal Factor { get; private set; }

		public static IList<IUnit> ParseUnits(string units)
		{
			return (units ?? "").Split(';').Select(part =>
			{
				var pair = part.Split('=');
				return (IUnit)new Unit(pair[0].Trim(), pair.Length > 1 ? decimal.Parse(pair[1], CultureInfo.InvariantCulture) : 1m);
			}).ToList();
		}

		public override string ToString() { return Name; }
	}

	public interface ICounter { int Next(); }

	public class Counter : ICounter
	{
		private int m_last;
		public int Next() { return ++m_last; }
	}

	public interface ISerializationAttributes
	{
		string Unit { get; }
	}

	public interface ISerializationObject : ISerializationAttributes
	{
		string Name { get; }
		Type Type { get; }
		object Value { get; }
	}

	public class SerializationObject : ISerializationObject
	{
		public SerializationObject(string name, object value, string unit)
		{
			Name = name; Value = value; Unit = unit; Type = value == null ? typeof(string) : value.GetType();
		}
		public string Name { get; private set; }
		public Type Type { get; private set; }
		public object Value { get; private set; }
		public string Unit { get; private set; }
	}

	public interface ISerializationDictionary : IDictionary<string, ISerializationObject>
	{
		decimal RetrieveDecimal(string name, out ISerializationAttributes attributes, IList<IUnit> units);
		int RetrieveInt(string name, out ISerializationAttributes attributes, IList<IUnit> units);
		bool RetrieveBool(string name, out ISerializationAttributes attributes);
		int? OptRetrieveOptInt(string name, out ISerializationAttributes attributes, IList<IUnit> units);
	}

	/// <summary>Values read from or to be written to a method file, by name.</summary>
	public class SerializationDictionary : Dictionary<string, ISerializationObject>, ISerializationDictionary
	{
		public SerializationDictionary(IEnumerable<ISerializationObject> objects)
		{
			foreach (var o in objects) this[o.Name] = o;
		}

		public decimal RetrieveDecimal(string name, out ISerializationAttributes attributes, IList<IUnit> units)
		{
			var o = this[name];
			attributes = o;
			var value = Convert.ToDecimal(o.Value, CultureInfo.InvariantCulture);
			var unit = units == null ? null : units.FirstOrDefault(u => string.Equals(u.Name, o.Unit, StringComparison.OrdinalIgnoreCase));
			return unit == null ? value : value * unit.Factor;
		}

		public int RetrieveInt(string name, out ISerializationAttributes attributes, IList<IUnit> units)
		{
			return (int)RetrieveDecimal(name, out attributes, units);
		}

		public bool RetrieveBool(string name, out ISerializationAttributes attributes)
		{
			var o = this[name];
			attributes = o;
			return Convert.ToBoolean(o.Value, CultureInfo.InvariantCulture);
		}

		public int? OptRetrieveOptInt(string name, out ISerializationAttributes attributes, IList<IUnit> units)
		{
			attributes = null;
			return ContainsKey(name) ? RetrieveInt(name, out attributes, units) : (int?)null;
		}
	}
}
