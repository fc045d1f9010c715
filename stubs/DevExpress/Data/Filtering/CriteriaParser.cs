// Stand-in for the DevExpress criteria parser (DevExpress.Data.Filtering); not the real library: a small
// recursive-descent parser for the criteria forms the add-on writes and stores.
using System;
using System.Collections.Generic;
using System.Globalization;

namespace DevExpress.Data.Filtering
{
    // Grammar (keywords case-insensitive):
    //   or      := and (("Or" | "||") and)*
    //   and     := not (("And" | "&&") not)*
    //   not     := ("Not" | "!") not | compare
    //   compare := operand [("=" | "==" | "<>" | "!=" | "<" | "<=" | ">" | ">=") operand
    //                       | "In" "(" operand ("," operand)* ")" | "Is" ["Not"] "Null"]
    //   operand := "(" or ")" | "[" path "]" | path | Function "(" or ")" | number | 'text' | #date#
    //              | "?" | "True" | "False" | "Null"
    internal class CriteriaParser
    {
        readonly string text;
        readonly object[] parameters;
        int pos;
        int parameterIndex;

        public CriteriaParser(string text, object[] parameters)
        {
            this.text = text;
            this.parameters = parameters ?? new object[0];
        }

        public CriteriaOperator ParseAll()
        {
            var result = ParseOr();
            SkipSpaces();
            if (pos < text.Length) throw Error("end of criteria");
            return result;
        }

        CriteriaOperator ParseOr()
        {
            var left = ParseAnd();
            var list = new List<CriteriaOperator> { left };
            while (TakeWord("Or") || Take("||")) list.Add(ParseAnd());
            return list.Count == 1 ? left : new GroupOperator(GroupOperatorType.Or, list.ToArray());
        }

        CriteriaOperator ParseAnd()
        {
            var left = ParseNot();
            var list = new List<CriteriaOperator> { left };
            while (TakeWord("And") || Take("&&")) list.Add(ParseNot());
            return list.Count == 1 ? left : new GroupOperator(GroupOperatorType.And, list.ToArray());
        }

        CriteriaOperator ParseNot()
        {
            if (TakeWord("Not") || (!Peek("!=") && Take("!"))) return new UnaryOperator(UnaryOperatorType.Not, ParseNot());
            return ParseCompare();
        }

        /// <summary>
        /// There is no arithmetic, Between or Like here. After an operand only In, Is [Not] Null or
        /// a comparison sign is taken. For example, "[A] + 1 = 2" returns [A] here, and ParseAll
        /// then throws "end of criteria expected" at the plus sign, while DevExpress parses it.
        /// </summary>
        CriteriaOperator ParseCompare()
        {
            var left = ParseOperand();
            if (TakeWord("In"))
            {
                Expect("(");
                var list = new List<CriteriaOperator> { ParseOperand() };
                while (Take(",")) list.Add(ParseOperand());
                Expect(")");
                return new InOperator(left, list);
            }
            if (TakeWord("Is"))
            {
                bool not = TakeWord("Not");
                if (!TakeWord("Null")) throw Error("Null");
                var isNull = new UnaryOperator(UnaryOperatorType.IsNull, left);
                return not ? new UnaryOperator(UnaryOperatorType.Not, isNull) : (CriteriaOperator)isNull;
            }
            // Two-character signs first, so "<=" is not read as "<".
            string[] signs = { "==", "<>", "!=", "<=", ">=", "=", "<", ">" };
            BinaryOperatorType[] types = { BinaryOperatorType.Equal, BinaryOperatorType.NotEqual, BinaryOperatorType.NotEqual,
                BinaryOperatorType.LessOrEqual, BinaryOperatorType.GreaterOrEqual, BinaryOperatorType.Equal, BinaryOperatorType.Less,
                BinaryOperatorType.Greater };
            for (int i = 0; i < signs.Length; i++)
            {
                if (Take(signs[i])) return new BinaryOperator(left, ParseOperand(), types[i]);
            }
            return left;
        }

        CriteriaOperator ParseOperand()
        {
            SkipSpaces();
            if (pos >= text.Length) throw Error("operand");
            char c = text[pos];
            if (Take("("))
            {
                var inner = ParseOr();
                Expect(")");
                return inner;
            }
            if (c == '[')
            {
                int end = text.IndexOf(']', pos);
                if (end < 0) throw Error("]");
                var name = text.Substring(pos + 1, end - pos - 1);
                pos = end + 1;
                return new OperandProperty(name);
            }
            if (c == '?')
            {
                pos++;
                if (parameterIndex >= parameters.Length) throw Error("a parameter for ?");
                var value = parameters[parameterIndex++];
                return value as OperandValue ?? new OperandValue(value);
            }
            if (c == '\'') return new OperandValue(ReadText());
            if (c == '#')
            {
                int end = text.IndexOf('#', pos + 1);
                if (end < 0) throw Error("#");
                var date = DateTime.Parse(text.Substring(pos + 1, end - pos - 1), CultureInfo.InvariantCulture);
                pos = end + 1;
                return new OperandValue(date);
            }
            if (char.IsDigit(c) || c == '-' || c == '.') return new OperandValue(ReadNumber());
            if (char.IsLetter(c) || c == '_')
            {
                int start = pos;
                while (pos < text.Length && (char.IsLetterOrDigit(text[pos]) || text[pos] == '_' || text[pos] == '.')) pos++;
                var word = text.Substring(start, pos - start);
                if (Is(word, "True")) return new OperandValue(true);
                if (Is(word, "False")) return new OperandValue(false);
                if (Is(word, "Null")) return new OperandValue(null);
                if (!Take("(")) return new OperandProperty(word);
                var argument = ParseOr();
                Expect(")");
                if (Is(word, "IsNull")) return new UnaryOperator(UnaryOperatorType.IsNull, argument);
                if (Is(word, "IsNotNull")) return new UnaryOperator(UnaryOperatorType.Not, new UnaryOperator(UnaryOperatorType.IsNull, argument));
                if (Is(word, "GetMonth")) return new FunctionOperator(FunctionOperatorType.GetMonth, argument);
                if (Is(word, "GetYear")) return new FunctionOperator(FunctionOperatorType.GetYear, argument);
                pos = start;
                // DevExpress accepts its whole function set (for example Contains, StartsWith or
                // Upper). Here any name other than IsNull, IsNotNull, GetMonth and GetYear fails,
                // with pos reset to the start of the name so the message points at it.
                throw Error("a known function");
            }
            throw Error("operand");
        }

        string ReadText()
        {
            var sb = new System.Text.StringBuilder();
            pos++;
            while (true)
            {
                if (pos >= text.Length) throw Error("'");
                if (text[pos] == '\'')
                {
                    if (pos + 1 < text.Length && text[pos + 1] == '\'') { sb.Append('\''); pos += 2; continue; }
                    pos++;
                    return sb.ToString();
                }
                sb.Append(text[pos++]);
            }
        }

        // Whole numbers become int (long when too big), numbers with a point decimal; a type suffix (m, d, f, l) is skipped.
        object ReadNumber()
        {
            int start = pos;
            if (text[pos] == '-') pos++;
            while (pos < text.Length && (char.IsDigit(text[pos]) || text[pos] == '.')) pos++;
            var number = text.Substring(start, pos - start);
            if (pos < text.Length && "mMdDfFlL".IndexOf(text[pos]) >= 0) pos++;
            // A number with a point becomes decimal whether or not a suffix follows, and the
            // suffix is skipped. DevExpress reads 1.5 as double, 1.5m as decimal and 1.5f as
            // float, so a double parsed here compares and prints as decimal.
            if (number.Contains(".")) return decimal.Parse(number, CultureInfo.InvariantCulture);
            if (int.TryParse(number, NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture, out var i)) return i;
            if (long.TryParse(number, NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture, out var l)) return l;
            pos = start;
            throw Error("a number");
        }

        void SkipSpaces()
        {
            while (pos < text.Length && char.IsWhiteSpace(text[pos])) pos++;
        }

        bool Peek(string sign)
        {
            SkipSpaces();
            return string.CompareOrdinal(text, pos, sign, 0, sign.Length) == 0;
        }

        bool Take(string sign)
        {
            if (!Peek(sign)) return false;
            pos += sign.Length;
            return true;
        }

        // A keyword only when the whole word matches (so "Order" is not "Or" and "INVOICE" is not "In").
        bool TakeWord(string word)
        {
            SkipSpaces();
            int end = pos + word.Length;
            if (end > text.Length || string.Compare(text, pos, word, 0, word.Length, StringComparison.OrdinalIgnoreCase) != 0) return false;
            if (end < text.Length && (char.IsLetterOrDigit(text[end]) || text[end] == '_' || text[end] == '.')) return false;
            pos = end;
            return true;
        }

        void Expect(string sign)
        {
            if (!Take(sign)) throw Error("'" + sign + "'");
        }

        static bool Is(string word, string keyword) => string.Equals(word, keyword, StringComparison.OrdinalIgnoreCase);

        /// <summary>
        /// Errors are FormatException here. DevExpress reports a criteria syntax error with its own
        /// CriteriaParserException.
        /// </summary>
        Exception Error(string expected) =>
            new FormatException($"Criteria: {expected} expected at position {pos} in \"{text}\".");
    }
}
