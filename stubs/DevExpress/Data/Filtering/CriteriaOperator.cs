// Stand-in for DevExpress criteria (DevExpress.Data.Filtering); not the real library: a criteria tree that prints
// itself as parseable text and evaluates itself against one record (Fit), for the forms the add-on uses.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace DevExpress.Data.Filtering
{
    /// <summary>
    /// Only Not and IsNull here. The DevExpress enum also has BitwiseNot, Plus and Minus.
    /// </summary>
    public abstract class CriteriaOperator
    {
        /// <summary>Parses criteria text; each `?` takes the next parameter. Null or empty text gives null (no condition).</summary>
        public static CriteriaOperator Parse(string criteria, params object[] parameters)
        {
            return string.IsNullOrWhiteSpace(criteria) ? null : new CriteriaParser(criteria, parameters).ParseAll();
        }

        /// <summary>Joins the operands with AND; null operands are left out, a single one comes back as it is.</summary>
        public static CriteriaOperator And(params CriteriaOperator[] operands)
        {
            var list = (operands ?? new CriteriaOperator[0]).Where(o => !ReferenceEquals(o, null)).ToList();
            if (list.Count == 0) return null;
            return list.Count == 1 ? list[0] : new GroupOperator(GroupOperatorType.And, list.ToArray());
        }

        public UnaryOperator Not() => new UnaryOperator(UnaryOperatorType.Not, this);

        public UnaryOperator IsNull() => new UnaryOperator(UnaryOperatorType.IsNull, this);

        public UnaryOperator IsNotNull() => new UnaryOperator(UnaryOperatorType.Not, IsNull());

        /// <summary>Here the same text as ToString.</summary>
        public string LegacyToString() => ToString();

        /// <summary>True when the record whose values getValue returns (by property name) meets the criteria.</summary>
        public bool Fit(Func<string, object> getValue) => Evaluate(getValue) is bool b && b;

        internal abstract object Evaluate(Func<string, object> getValue);

        /// <summary>Text of an operand inside a larger criteria; groups get parentheses.</summary>
        internal static string Inner(CriteriaOperator op) => op is GroupOperator ? "(" + op + ")" : Convert.ToString(op);

        // SQL-like comparison: null when either side is null (or DBNull), otherwise <0, 0, >0. Numbers compare across types, a string is read as number or date when the other
        // side is one, everything else compares as ordinal text.
        internal static int? Compare(object a, object b)
        {
            a = a is DBNull ? null : a;
            b = b is DBNull ? null : b;
            if (a == null || b == null) return null;
            if ((IsNumber(a) || IsNumber(b)) && ToNumber(a, out var n1) && ToNumber(b, out var n2)) return n1.CompareTo(n2);
            if ((a is DateTime || b is DateTime) && ToDate(a, out var d1) && ToDate(b, out var d2)) return d1.CompareTo(d2);
            return string.CompareOrdinal(Convert.ToString(a, CultureInfo.InvariantCulture), Convert.ToString(b, CultureInfo.InvariantCulture));
        }

        static bool IsNumber(object v) => v is int || v is long || v is short || v is byte || v is sbyte || v is uint || v is ulong
            || v is ushort || v is decimal || v is double || v is float || v is bool;

        static bool ToNumber(object v, out decimal d)
        {
            d = 0;
            if (v is bool b) { d = b ? 1 : 0; return true; }
            if (v is string s) return decimal.TryParse(s.Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out d);
            if (!IsNumber(v)) return false;
            try { d = Convert.ToDecimal(v, CultureInfo.InvariantCulture); return true; }
            catch (OverflowException) { return false; }
        }

        internal static bool ToDate(object v, out DateTime d)
        {
            d = default;
            if (v is DateTime t) { d = t; return true; }
            return v is string s && DateTime.TryParse(s, CultureInfo.InvariantCulture, DateTimeStyles.None, out d);
        }
    }

    public enum UnaryOperatorType { Not, IsNull }

    public class UnaryOperator : CriteriaOperator
    {
        public UnaryOperator(UnaryOperatorType operatorType, CriteriaOperator operand)
        {
            OperatorType = operatorType;
            Operand = operand;
        }

        public UnaryOperatorType OperatorType { get; set; }
        public CriteriaOperator Operand { get; set; }

        internal override object Evaluate(Func<string, object> getValue)
        {
            var value = Operand?.Evaluate(getValue);
            if (OperatorType == UnaryOperatorType.IsNull) return value == null || value is DBNull;
            return !(value is bool b && b);
        }

        /// <summary>
        /// IsNull prints as the function form IsNull([A]) here, while DevExpress prints this
        /// operator as [A] Is Null. The stub's parser reads both forms back as the same operator.
        /// </summary>
        public override string ToString() =>
            OperatorType == UnaryOperatorType.IsNull ? $"IsNull({Operand})" : "Not " + Inner(Operand);
    }

    /// <summary>
    /// Only the six comparisons here. The DevExpress enum also has arithmetic and bitwise types
    /// such as Plus, Minus, Multiply, Divide, Modulo and BitwiseAnd, which this stub can neither
    /// build nor print. Signs is indexed in this order.
    /// </summary>
    public enum BinaryOperatorType { Equal, NotEqual, Greater, GreaterOrEqual, Less, LessOrEqual }

    public class BinaryOperator : CriteriaOperator
    {
        static readonly string[] Signs = { "=", "<>", ">", ">=", "<", "<=" };

        public BinaryOperator(CriteriaOperator leftOperand, CriteriaOperator rightOperand, BinaryOperatorType type)
        {
            LeftOperand = leftOperand;
            RightOperand = rightOperand;
            OperatorType = type;
        }

        public CriteriaOperator LeftOperand { get; set; }
        public CriteriaOperator RightOperand { get; set; }
        public BinaryOperatorType OperatorType { get; set; }

        internal override object Evaluate(Func<string, object> getValue)
        {
            var c = Compare(LeftOperand?.Evaluate(getValue), RightOperand?.Evaluate(getValue));
            if (c == null) return false;
            switch (OperatorType)
            {
                case BinaryOperatorType.Equal: return c == 0;
                case BinaryOperatorType.NotEqual: return c != 0;
                case BinaryOperatorType.Greater: return c > 0;
                case BinaryOperatorType.GreaterOrEqual: return c >= 0;
                case BinaryOperatorType.Less: return c < 0;
                default: return c <= 0;
            }
        }

        public override string ToString() => $"{Inner(LeftOperand)} {Signs[(int)OperatorType]} {Inner(RightOperand)}";
    }

    public enum GroupOperatorType { And, Or }

    public class GroupOperator : CriteriaOperator
    {
        public GroupOperator(GroupOperatorType type, params CriteriaOperator[] operands)
        {
            OperatorType = type;
            Operands = new List<CriteriaOperator>(operands);
        }

        public GroupOperatorType OperatorType { get; set; }
        public List<CriteriaOperator> Operands { get; }

        internal override object Evaluate(Func<string, object> getValue) =>
            OperatorType == GroupOperatorType.And ? Operands.All(o => o.Fit(getValue)) : Operands.Any(o => o.Fit(getValue));

        public override string ToString() =>
            string.Join(OperatorType == GroupOperatorType.And ? " And " : " Or ", Operands.Select(Inner));
    }

    public class InOperator : CriteriaOperator
    {
        public InOperator(string propertyName, IEnumerable values)
            : this(new OperandProperty(propertyName), values.Cast<object>().Select(v => v as CriteriaOperator ?? new OperandValue(v)))
        {
        }

        public InOperator(CriteriaOperator leftOperand, IEnumerable<CriteriaOperator> operands)
        {
            LeftOperand = leftOperand;
            Operands = new List<CriteriaOperator>(operands);
        }

        public CriteriaOperator LeftOperand { get; set; }
        public List<CriteriaOperator> Operands { get; }

        internal override object Evaluate(Func<string, object> getValue)
        {
            var value = LeftOperand?.Evaluate(getValue);
            return Operands.Any(o => Compare(value, o.Evaluate(getValue)) == 0);
        }

        public override string ToString() => $"{Inner(LeftOperand)} In ({string.Join(", ", Operands.Select(Inner))})";
    }

    public class OperandProperty : CriteriaOperator
    {
        public OperandProperty(string propertyName)
        {
            PropertyName = propertyName;
        }

        public string PropertyName { get; set; }

        internal override object Evaluate(Func<string, object> getValue)
        {
            var value = getValue(PropertyName);
            return value is DBNull ? null : value;
        }

        public override string ToString() => "[" + PropertyName + "]";
    }

    public class OperandValue : CriteriaOperator
    {
        public OperandValue(object value)
        {
            Value = value;
        }

        public object Value { get; set; }

        internal override object Evaluate(Func<string, object> getValue) => Value is DBNull ? null : Value;

        public override string ToString()
        {
            switch (Value)
            {
                case null: return "null";
                case DBNull _: return "null";
                case bool b: return b ? "True" : "False";
                case DateTime d:
                    return "#" + d.ToString(d.TimeOfDay == TimeSpan.Zero ? "yyyy-MM-dd" : "yyyy-MM-dd HH:mm:ss.FFFFFFF", CultureInfo.InvariantCulture) + "#";
                case decimal m: return m.ToString(CultureInfo.InvariantCulture) + "m";
                case double f: return f.ToString("R", CultureInfo.InvariantCulture);
                case float f: return f.ToString("R", CultureInfo.InvariantCulture);
                case int _: case long _: case short _: case byte _: case sbyte _: case uint _: case ulong _: case ushort _:
                    return Convert.ToString(Value, CultureInfo.InvariantCulture);
                default: return "'" + Convert.ToString(Value, CultureInfo.InvariantCulture).Replace("'", "''") + "'";
            }
        }
    }

    /// <summary>
    /// Only GetMonth and GetYear here. DevExpress defines many more functions (string, math and
    /// other date functions), and their names are rejected by the stub's parser.
    /// </summary>
    public enum FunctionOperatorType { GetMonth, GetYear }

    public class FunctionOperator : CriteriaOperator
    {
        public FunctionOperator(FunctionOperatorType operatorType, params CriteriaOperator[] operands)
        {
            OperatorType = operatorType;
            Operands = new List<CriteriaOperator>(operands);
        }

        public FunctionOperatorType OperatorType { get; set; }
        public List<CriteriaOperator> Operands { get; }

        internal override object Evaluate(Func<string, object> getValue)
        {
            if (!ToDate(Operands[0].Evaluate(getValue), out var date)) return null;
            return OperatorType == FunctionOperatorType.GetMonth ? date.Month : date.Year;
        }

        public override string ToString() => $"{OperatorType}({string.Join(", ", Operands.Select(Inner))})";
    }
}
