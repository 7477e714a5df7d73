// Stand-in for the Brimerel Method Editor host: the property-grid attributes the plug-in's views carry,
// the range presenters, and the host's reading of them (what a grid shows, and what it takes from text).
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using Brimerel.MethodEditor.Generic;
using Brimerel.MethodEditor.Link.Toolbox;
using Brimerel.MethodEditor.Link.Toolbox.Serialization;

namespace Brimerel.MethodEditor.Link.PropertyGrids
{
	public enum ShowIfComparison { Equal = 0, EqualTo = 0, EqualsTo = 0, NotEqual, LessThanOrEqual, GreaterThan, GreaterThanOrEqual }

	/// <summary>Shows a property only while a member of the view is true, or compares as given with a value.</summary>
	[AttributeUsage(AttributeTargets.Property, AllowMultiple = true)]
	public class ShowIfAttribute : Attribute
	{
		public ShowIfAttribute(string member) : this(member, ShowIfComparison.Equal, "True") { }
		public ShowIfAttribute(string member, ShowIfComparison comparison, string value)
		{
			Member = member; Comparison = comparison; Value = value;
		}
		public string Member { get; private set; }
		public ShowIfComparison Comparison { get; private set; }
		public string Value { get; private set; }

		public bool IsMet(object owner)
		{
			var actual = Convert.ToString(PropertyGrid.MemberValue(owner, Member), CultureInfo.InvariantCulture);
			decimal a, b;
			int order = decimal.TryParse(actual, NumberStyles.Float, CultureInfo.InvariantCulture, out a)
				&& decimal.TryParse(Value, NumberStyles.Float, CultureInfo.InvariantCulture, out b)
				? a.CompareTo(b) : string.Compare(actual, Value, StringComparison.OrdinalIgnoreCase);
			switch (Comparison)
			{
				case ShowIfComparison.NotEqual: return order != 0;
				case ShowIfComparison.LessThanOrEqual: return order <= 0;
				case ShowIfComparison.GreaterThan: return order > 0;
				case ShowIfComparison.GreaterThanOrEqual: return order >= 0;
				default: return order == 0;
			}
		}
	}

	/// <summary>A child's property that is shown in the grid of a parent whose view is of the given type.</summary>
	[AttributeUsage(AttributeTargets.Property, AllowMultiple = true)]
	public class LendAttribute : Attribute
	{
		public LendAttribute(Type target) { Target = target; }
		public Type Target { get; private set; }
		public bool ParentCollect { get; set; }
	}

	/// <summary>Limits (numbers or member names), digits, units and substitute texts of a numeric property.</summary>
	[AttributeUsage(AttributeTargets.Property)]
	public class NumericCheckAttribute : Attribute
	{
		public NumericCheckAttribute(string minimum, string maximum, int fractions = 0, string defaultValue = null, string increment = null)
		{
			Minimum = minimum; Maximum = maximum; Fractions = fractions;
		}
		public string Minimum { get; private set; }
		public string Maximum { get; private set; }
		public int Fractions { get; private set; }
		public string Units { get; set; }
		public string Substitutes { get; set; }
		public string MinimumSubstitutes { get; set; }
		public string Format { get; set; }
	}

	/// <summary>One offered value and its display format; If names a member that must be true.</summary>
	[AttributeUsage(AttributeTargets.Property, AllowMultiple = true)]
	public class NumericSelectionAttribute : Attribute
	{
		public NumericSelectionAttribute(long value, string format) { Value = value; Format = format; }
		public NumericSelectionAttribute(string value, string format) : this(long.Parse(value, CultureInfo.InvariantCulture), format) { }
		public decimal Value { get; private set; }
		public string Format { get; private set; }
		public string If { get; set; }

		public string ToText(string unit)
		{
			return string.Format(CultureInfo.InvariantCulture, Format, Value, unit);
		}
	}

	[AttributeUsage(AttributeTargets.Property)]
	public class DefaultValueForAttribute : Attribute
	{
		public DefaultValueForAttribute(Type type, string member) { Type = type; Member = member; }
		public Type Type { get; private set; }
		public string Member { get; private set; }
		public bool Indirect { get; set; }
	}

	/// <summary>The order of a view's categories.</summary>
	[AttributeUsage(AttributeTargets.Class)]
	public class CategorySortAttribute : Attribute
	{
		public CategorySortAttribute(string order) { Order = order.Split(';').Distinct().ToArray(); }
		public string[] Order { get; private set; }
	}

	public interface ISegmentView { }
	public interface IParentNode { object Node { get; } }
	public interface IValueReplacement { string Text { get; } decimal Value { get; } }
	public interface IRangeReplacement { string Text { get; } decimal Start { get; } decimal End { get; } }

	/// <summary>A range as the grid shows and takes it; CreateFrom binds a presenter's limits to a range.</summary>
	public interface IUiRange : IRange
	{
		IUiRange CreateFrom(IRange range);
		IList<IRangeReplacement> GetRangeNames();
		IUiRange Parse(string text);
	}

	/// <summary>Presents a range as "start-end unit" within its limits.</summary>
	public class RangePresenter : IUiRange
	{
		private readonly Func<decimal> m_minimum, m_maximum, m_minimumWidth;
		private readonly int m_fractions;
		private readonly IList<IUnit> m_units;
		private readonly IList<IValueReplacement> m_replacements;
		private readonly List<IRangeReplacement> m_names = new List<IRangeReplacement>();

		public RangePresenter(Func<decimal> minimum, Func<decimal> maximum, Func<decimal> minimumWidth, int fractions,
			IList<IUnit> units, IList<IValueReplacement> replacements)
		{
			m_minimum = minimum; m_maximum = maximum; m_minimumWidth = minimumWidth; m_fractions = fractions;
			m_units = units ?? new List<IUnit> { new Unit("", 1m) };
			m_replacements = replacements ?? new List<IValueReplacement>();
		}

		public decimal Start { get; set; }
		public decimal End { get; set; }

		public IList<IRangeReplacement> GetRangeNames() { return m_names; }

		public IUiRange CreateFrom(IRange range)
		{
			var copy = (RangePresenter)MemberwiseClone();
			copy.Start = range.Start;
			copy.End = range.End;
			return copy;
		}

		public IUiRange Parse(string text)
		{
			text = text.Trim();
			var name = m_names.FirstOrDefault(n => string.Equals(n.Text, text, StringComparison.CurrentCultureIgnoreCase));
			var copy = (RangePresenter)MemberwiseClone();
			if (name != null)
			{
				copy.Start = name.Start; copy.End = name.End;
				return copy;
			}
			var match = Regex.Match(text, @"^([-+]?[\d.]+|[^\d\s]+?)\s*(?:-|–|to)\s*([-+]?[\d.]+|[^\d\s]+?)\s*([^\d\s]\S*)?$");
			if (!match.Success) throw new FormatException("expected start-end");
			copy.Start = ToValue(match.Groups[1].Value, match.Groups[3].Value);
			copy.End = ToValue(match.Groups[2].Value, match.Groups[3].Value);
			var error = Check(copy.Start, copy.End);
			if (error != null) throw new ArgumentOutOfRangeException(null, error);
			return copy;
		}

		private decimal ToValue(string number, string unitName)
		{
			var replacement = m_replacements.FirstOrDefault(r => r.Text == number);
			if (replacement != null) return replacement.Value;
			var unit = unitName.Length == 0 ? m_units[0] : m_units.FirstOrDefault(u => string.Equals(u.Name, unitName, StringComparison.OrdinalIgnoreCase));
			if (unit == null) throw new FormatException("unknown unit " + unitName);
			return Math.Round(decimal.Parse(number, NumberStyles.Float, CultureInfo.InvariantCulture) * unit.Factor, m_fractions);
		}

		/// <summary>Why start and end are refused, or null.</summary>
		protected virtual string Check(decimal start, decimal end)
		{
			if (start < m_minimum() || end > m_maximum()) return string.Format(CultureInfo.InvariantCulture, "outside {0}-{1}", m_minimum(), m_maximum());
			if (end < start || end - start < m_minimumWidth()) return "narrower than " + m_minimumWidth().ToString(CultureInfo.InvariantCulture);
			return null;
		}

		public override string ToString()
		{
			var name = m_names.FirstOrDefault(n => n.Start == Start && n.End == End);
			if (name != null) return name.Text;
			var format = "0." + new string('#', m_fractions);
			return (Start.ToString(format, CultureInfo.InvariantCulture) + "-" + End.ToString(format, CultureInfo.InvariantCulture)
				+ " " + m_units[0].Name).Trim();
		}
	}

	/// <summary>One property of a grid, as the host reads it from the attributes.</summary>
	public class GridProperty
	{
		private readonly List<GridProperty> m_merged = new List<GridProperty>();

		public GridProperty(object owner, PropertyInfo info) { Owner = owner; Info = info; }

		public object Owner { get; private set; }
		public PropertyInfo Info { get; private set; }
		public string Name { get { return Info.Name; } }
		public string DisplayName { get { var a = Get<DisplayNameAttribute>(); return a != null ? a.DisplayName : Name; } }
		public string Category { get { var a = Get<CategoryAttribute>(); return a != null ? a.Category : "Misc"; } }
		public bool IsVisible { get { return Info.GetCustomAttributes<ShowIfAttribute>(true).All(s => s.IsMet(Owner)); } }
		public bool IsReadOnly
		{
			get { var a = Get<ReadOnlyAttribute>(); return (a != null && a.IsReadOnly) || Info.GetSetMethod() == null; }
		}
		public object Value { get { return Info.GetValue(Owner, null); } }

		public string Description
		{
			get { var a = Get<DescriptionNameAttribute>(); return a != null ? a.Description : ""; }
		}

		/// <summary>A same-named property of a child shown as one with this one: setting it sets both.</summary>
		internal void Merge(GridProperty other) { m_merged.Add(other); }

		private T Get<T>() where T : Attribute { return Info.GetCustomAttributes<T>(true).FirstOrDefault(); }

		private TypeConverter Converter
		{
			get
			{
				var editor = Info.GetCustomAttributes<EditorAttribute>(true)
					.FirstOrDefault(e => e.EditorBaseTypeName.StartsWith(typeof(TypeConverter).FullName, StringComparison.Ordinal));
				return editor == null ? null : (TypeConverter)Activator.CreateInstance(Type.GetType(editor.EditorTypeName, true));
			}
		}

		private IEnumerable<NumericSelectionAttribute> Selections
		{
			get
			{
				return Info.GetCustomAttributes<NumericSelectionAttribute>(true)
					.Where(s => s.If == null || Convert.ToBoolean(PropertyGrid.MemberValue(Owner, s.If), CultureInfo.InvariantCulture));
			}
		}

		private IList<IUnit> Units
		{
			get { var check = Get<NumericCheckAttribute>(); return Unit.ParseUnits(check != null ? check.Units : ""); }
		}

		private decimal Limit(string limit)
		{
			decimal value;
			return decimal.TryParse(limit, NumberStyles.Float, CultureInfo.InvariantCulture, out value)
				? value : Convert.ToDecimal(PropertyGrid.MemberValue(Owner, limit), CultureInfo.InvariantCulture);
		}

		private static IEnumerable<KeyValuePair<string, string>> Pairs(string substitutes)
		{
			return (substitutes ?? "").Split(new[] { ';' }, StringSplitOptions.None)
				.Where(p => p.Contains("=")).Select(p => new KeyValuePair<string, string>(p.Split('=')[0], p.Split('=')[1]));
		}

		/// <summary>The value's text as the grid shows it.</summary>
		public string Text { get { return Format(Value); } }

		/// <summary>A value of this property as the grid would show it.</summary>
		public string Format(object value)
		{
			var converter = Converter;
			if (converter != null) return converter.ConvertToString(new Context(Owner), CultureInfo.InvariantCulture, value);
			if (value == null || value is IUiRange || value is Enum || value is bool || value is string) return Convert.ToString(value, CultureInfo.InvariantCulture);
			var number = Convert.ToDecimal(value, CultureInfo.InvariantCulture);
			var unit = Units[0].Name;
			var selection = Selections.FirstOrDefault(s => s.Value == number);
			if (selection != null) return selection.ToText(unit);
			var check = Get<NumericCheckAttribute>();
			if (check == null) return number.ToString(CultureInfo.InvariantCulture);
			if (!string.IsNullOrEmpty(check.MinimumSubstitutes) && number == Limit(check.Minimum)) return check.MinimumSubstitutes.Split(';')[0];
			var substitute = Pairs(check.Substitutes).FirstOrDefault(p => decimal.Parse(p.Value, CultureInfo.InvariantCulture) == number);
			if (substitute.Key != null) return substitute.Key;
			var digits = new string('0', check.Fractions);
			var text = check.Format == "e+" ? number.ToString("0." + digits + "e+0", CultureInfo.InvariantCulture)
				: number.ToString("F" + check.Fractions, CultureInfo.InvariantCulture);
			return (text + " " + unit).Trim();
		}

		/// <summary>Sets the property from text as the grid does; returns why it was refused, or null.</summary>
		public string SetText(string text)
		{
			if (!IsVisible) return "not shown";
			if (IsReadOnly) return "read-only";
			object value;
			try
			{
				value = Parse(text.Trim());
			}
			catch (Exception e)
			{
				return (e is TargetInvocationException ? e.InnerException : e).Message;
			}
			if (value == null) return "not a valid value";
			Info.SetValue(Owner, value, null);
			foreach (var other in m_merged) other.Info.SetValue(other.Owner, value, null);
			return null;
		}

		private object Parse(string text)
		{
			var type = Info.PropertyType;
			var converter = Converter;
			if (converter != null) return converter.ConvertFromString(new Context(Owner), CultureInfo.InvariantCulture, text);
			if (typeof(IUiRange).IsAssignableFrom(type)) return ((IUiRange)Value).Parse(text);
			if (type.IsEnum)
			{
				var name = Enum.GetNames(type).FirstOrDefault(n => string.Equals(n, text, StringComparison.OrdinalIgnoreCase));
				return name == null ? null : Enum.Parse(type, name);
			}
			if (type == typeof(bool)) return bool.Parse(text);
			var check = Get<NumericCheckAttribute>();
			var selections = Selections.ToList();
			decimal number;
			var substituted = true;
			var selection = selections.FirstOrDefault(s => string.Equals(s.ToText(Units[0].Name), text, StringComparison.OrdinalIgnoreCase));
			var substitute = check != null ? Pairs(check.Substitutes).FirstOrDefault(p => p.Key == text) : default(KeyValuePair<string, string>);
			if (selection != null) number = selection.Value;
			else if (check != null && check.MinimumSubstitutes != null && check.MinimumSubstitutes.Split(';').Contains(text, StringComparer.OrdinalIgnoreCase))
				number = Limit(check.Minimum);
			else if (substitute.Key != null)
				number = decimal.Parse(substitute.Value, CultureInfo.InvariantCulture);
			else
			{
				substituted = false;
				var match = Regex.Match(text, @"^([-+0-9.eE]+)\s*(\S*)$");
				var unit = !match.Success ? null : match.Groups[2].Value.Length == 0 ? Units[0]
					: Units.FirstOrDefault(u => string.Equals(u.Name, match.Groups[2].Value, StringComparison.OrdinalIgnoreCase));
				if (unit == null) throw new FormatException("not a number: " + text);
				number = decimal.Parse(match.Groups[1].Value, NumberStyles.Float, CultureInfo.InvariantCulture) * unit.Factor;
				if (check != null) number = Math.Round(number, check.Fractions);
			}
			if (check != null && !substituted && (number < Limit(check.Minimum) || number > Limit(check.Maximum)))
				throw new ArgumentOutOfRangeException(null, string.Format(CultureInfo.InvariantCulture, "outside {0} to {1}", Limit(check.Minimum), Limit(check.Maximum)));
			if (check == null && selections.Count > 0 && !selections.Any(s => s.Value == number)) return null;
			return Convert.ChangeType(number, type, CultureInfo.InvariantCulture);
		}

		/// <summary>The context a converter gets: the view that owns the property.</summary>
		private class Context : ITypeDescriptorContext
		{
			public Context(object instance) { Instance = instance; }
			public object Instance { get; private set; }
			public IContainer Container { get { return null; } }
			public PropertyDescriptor PropertyDescriptor { get { return null; } }
			public void OnComponentChanged() { }
			public bool OnComponentChanging() { return true; }
			public object GetService(Type serviceType) { return null; }
		}
	}

	/// <summary>The host's property grid: a view's properties, and those its children lend it.</summary>
	public static class PropertyGrid
	{
		/// <summary>The value of a view's member (property, field or method without arguments) of any visibility.</summary>
		public static object MemberValue(object owner, string name)
		{
			const BindingFlags all = BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
			for (var type = owner.GetType(); type != null; type = type.BaseType)
			{
				var property = type.GetProperty(name, all);
				if (property != null) return property.GetValue(owner, null);
				var method = type.GetMethod(name, all, null, Type.EmptyTypes, null);
				if (method != null) return method.Invoke(owner, null);
				var field = type.GetField(name, all);
				if (field != null) return field.GetValue(owner);
			}
			throw new MissingMemberException(owner.GetType().Name, name);
		}

		/// <summary>Every property of the grid, shown or not, in the order of the view's categories.</summary>
		public static IList<GridProperty> Read(object view)
		{
			var result = Own(view).ToList();
			var action = view is PrometheusActionView ? ((PrometheusActionView)view).Node : null;
			if (action != null)
				foreach (var child in action.Children.OfType<PrometheusAction>())
					foreach (var lent in Own(child.PropertyContent).Where(p => p.Info.GetCustomAttributes<LendAttribute>(true)
						.Any(l => l.ParentCollect && l.Target.IsInstanceOfType(view))))
					{
						var same = result.FirstOrDefault(p => p.Name == lent.Name);
						if (same != null) same.Merge(lent); else result.Add(lent);
					}
			var sort = view.GetType().GetCustomAttributes<CategorySortAttribute>(true).FirstOrDefault();
			var order = (sort != null ? sort.Order : new string[0]).Concat(result.Select(p => p.Category)).Distinct().ToList();
			return result.OrderBy(p => order.IndexOf(p.Category)).ToList();
		}

		private static IEnumerable<GridProperty> Own(object view)
		{
			return view.GetType().GetProperties(BindingFlags.Instance | BindingFlags.Public)
				.Where(p => p.GetIndexParameters().Length == 0 && p.GetCustomAttributes<CategoryAttribute>(true).Any()
					&& p.GetCustomAttributes<BrowsableAttribute>(true).All(b => b.Browsable))
				.Select(p => new GridProperty(view, p));
		}

		/// <summary>The shown property of the grid with this name.</summary>
		public static GridProperty Find(object view, string name)
		{
			var named = Read(view).Where(p => p.Name == name).ToList();
			return named.FirstOrDefault(p => p.IsVisible) ?? named.FirstOrDefault();
		}
	}
}
