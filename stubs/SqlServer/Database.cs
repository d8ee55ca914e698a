// Stand-in for SQL Server: the repository database's table tblConfiguration and its stored
// procedure sp_SetConfigSetting, kept in memory and saved to a plain XML data file after each
// change. It runs the statement shapes the admin tool sends: select, insert, update and delete
// with "where col = value and ...", and "if [not] exists (select ...) ... else ...".
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml.Linq;

namespace SqlServerStandIn
{
    class SqlError : Exception
    {
        public readonly int Number;
        public SqlError(int number, string message) : base(message) { Number = number; }
    }

    // A statement's outcome: Columns and Rows for a select, Count for the rows it touched.
    class Result
    {
        public int[] Columns;
        public List<object[]> Rows;
        public long Count;
    }

    class Database
    {
        public static readonly string[] ColumnNames = { "ConfigName", "ConfigValue", "ConfigValue2", "ConfigOwner", "ServerID" };
        public static readonly Type[] ColumnTypes = { typeof(string), typeof(byte[]), typeof(string), typeof(string), typeof(int) };
        const string TableName = "tblConfiguration";

        readonly string _path;
        readonly List<object[]> _rows = new List<object[]>();

        public Database(string path)
        {
            _path = path;
            if (!File.Exists(path))
                return;
            foreach (XElement row in XDocument.Load(path).Root.Elements(TableName).Elements("Row"))
            {
                var values = new object[ColumnNames.Length];
                for (int c = 0; c < values.Length; c++)
                {
                    XElement e = row.Element(ColumnNames[c]);
                    if (e != null)
                        values[c] = ColumnTypes[c] == typeof(byte[]) ? Convert.FromBase64String(e.Value) : Coerce(c, e.Value);
                }
                _rows.Add(values);
            }
        }

        void Save()
        {
            var table = new XElement(TableName, _rows.Select(row => new XElement("Row",
                Enumerable.Range(0, ColumnNames.Length).Where(c => row[c] != null).Select(c => new XElement(ColumnNames[c],
                    row[c] is byte[] b ? Convert.ToBase64String(b) : Convert.ToString(row[c], CultureInfo.InvariantCulture))))));
            new XDocument(new XElement("Repository", table)).Save(_path);
        }

        public List<Result> Execute(string sql, Dictionary<string, object> parameters)
        {
            lock (this)
            {
                var parser = new Parser(this, sql, parameters);
                var statements = new List<Func<Result>>();
                while (!parser.AtEnd)
                    if (!parser.Skip(";"))
                        statements.Add(parser.Statement());
                return statements.Select(s => s()).Where(r => r != null).ToList();
            }
        }

        public List<Result> Call(string proc, Dictionary<string, object> p)
        {
            if (!proc.Equals("sp_SetConfigSetting", StringComparison.OrdinalIgnoreCase))
                throw new SqlError(2812, "Could not find stored procedure '" + proc + "'.");
            foreach (string name in new[] { "@ConfigName", "@ConfigValue2", "@ServerID" })
                if (!p.ContainsKey(name))
                    throw new SqlError(201, "Procedure or function 'sp_SetConfigSetting' expects parameter '" + name + "', which was not supplied.");
            lock (this)
            {
                var where = new[] { Tuple.Create(0, p["@ConfigName"]), Tuple.Create(4, p["@ServerID"]) };
                var set = new[] { Tuple.Create(2, p["@ConfigValue2"]) };
                Result r = Update(set, where);
                return new List<Result> { r.Count > 0 ? r : Insert(new[] { 0, 2, 4 }, new[] { p["@ConfigName"], p["@ConfigValue2"], p["@ServerID"] }) };
            }
        }

        static object Coerce(int column, object value)
        {
            if (value == null)
                return null;
            Type t = ColumnTypes[column];
            if (t == typeof(byte[]))
            {
                if (value is byte[]) return value;
                throw new SqlError(257, "Implicit conversion from data type " + SqlType(value) + " to varbinary(max) is not allowed.");
            }
            if (value is byte[])
                throw new SqlError(257, "Implicit conversion from data type varbinary to " + (t == typeof(int) ? "int" : "nvarchar") + " is not allowed.");
            if (t == typeof(string))
                return Convert.ToString(value, CultureInfo.InvariantCulture);
            if (value is string s && !int.TryParse(s.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out _))
                throw new SqlError(245, "Conversion failed when converting the nvarchar value '" + s + "' to data type int.");
            return Convert.ToInt32(value, CultureInfo.InvariantCulture);
        }

        static string SqlType(object v) => v is string ? "nvarchar" : "int";

        bool Matches(object[] row, Tuple<int, object>[] where)
        {
            foreach (var w in where)
            {
                object want = Coerce(w.Item1, w.Item2), have = row[w.Item1];
                if (want == null || have == null)
                    return false;
                if (have is string hs ? !string.Equals(hs.TrimEnd(), ((string)want).TrimEnd(), StringComparison.OrdinalIgnoreCase)
                    : have is byte[] hb ? !hb.SequenceEqual((byte[])want) : !have.Equals(want))
                    return false;
            }
            return true;
        }

        Result Select(int[] columns, Tuple<int, object>[] where)
        {
            var rows = _rows.Where(r => Matches(r, where)).Select(r => (object[])r.Clone()).ToList();
            return new Result { Columns = columns, Rows = rows, Count = rows.Count };
        }

        Result Insert(int[] columns, object[] values)
        {
            var row = new object[ColumnNames.Length];
            for (int i = 0; i < columns.Length; i++)
                row[columns[i]] = Coerce(columns[i], values[i]);
            _rows.Add(row);
            Save();
            return new Result { Count = 1 };
        }

        Result Update(Tuple<int, object>[] set, Tuple<int, object>[] where)
        {
            var rows = _rows.Where(r => Matches(r, where)).ToList();
            var values = set.Select(s => Coerce(s.Item1, s.Item2)).ToArray();
            foreach (object[] row in rows)
                for (int i = 0; i < set.Length; i++)
                    row[set[i].Item1] = values[i];
            if (rows.Count > 0) Save();
            return new Result { Count = rows.Count };
        }

        Result Delete(Tuple<int, object>[] where)
        {
            int count = _rows.RemoveAll(r => Matches(r, where));
            if (count > 0) Save();
            return new Result { Count = count };
        }

        // Parses one statement into a closure that runs it, so an if's branches run only when chosen.
        class Parser
        {
            readonly Database _db;
            readonly Dictionary<string, object> _parameters;
            readonly List<string> _tokens = new List<string>();
            int _pos;

            public Parser(Database db, string sql, Dictionary<string, object> parameters)
            {
                _db = db;
                _parameters = parameters;
                for (int i = 0; i < sql.Length;)
                {
                    char ch = sql[i];
                    int start = i;
                    if (char.IsWhiteSpace(ch)) { i++; continue; }
                    if (ch == '\'' || ((ch == 'N' || ch == 'n') && i + 1 < sql.Length && sql[i + 1] == '\''))
                    {
                        i = sql.IndexOf('\'', i) + 1;
                        while (true)
                        {
                            int end = sql.IndexOf('\'', i);
                            if (end < 0) throw new SqlError(105, "Unclosed quotation mark after the character string '" + sql.Substring(i) + "'.");
                            i = end + 1;
                            if (i < sql.Length && sql[i] == '\'') i++;
                            else break;
                        }
                    }
                    else if (ch == '[')
                        i = sql.IndexOf(']', i) < 0 ? sql.Length : sql.IndexOf(']', i) + 1;
                    else if (char.IsLetterOrDigit(ch) || ch == '@' || ch == '_' || ch == '-' && i + 1 < sql.Length && char.IsDigit(sql[i + 1]))
                        for (i++; i < sql.Length && (char.IsLetterOrDigit(sql[i]) || sql[i] == '_'); i++) { }
                    else
                        i++;
                    _tokens.Add(sql.Substring(start, i - start));
                }
            }

            public bool AtEnd => _pos >= _tokens.Count;

            string Peek => AtEnd ? "" : _tokens[_pos];

            public bool Skip(string word)
            {
                if (!Peek.Equals(word, StringComparison.OrdinalIgnoreCase)) return false;
                _pos++;
                return true;
            }

            void Expect(string word)
            {
                if (!Skip(word)) throw Syntax();
            }

            SqlError Syntax() => AtEnd ? new SqlError(102, "Incorrect syntax near the end of the statement.")
                : new SqlError(102, "Incorrect syntax near '" + Peek + "'.");

            string Name()
            {
                string t = Peek;
                if (t == "" || !(char.IsLetter(t[0]) || t[0] == '_' || t[0] == '[')) throw Syntax();
                _pos++;
                return t.Trim('[', ']');
            }

            void Table()
            {
                string t = Name();
                if (!t.Equals(TableName, StringComparison.OrdinalIgnoreCase))
                    throw new SqlError(208, "Invalid object name '" + t + "'.");
            }

            int Column()
            {
                string c = Name();
                int i = Array.FindIndex(ColumnNames, n => n.Equals(c, StringComparison.OrdinalIgnoreCase));
                if (i < 0) throw new SqlError(207, "Invalid column name '" + c + "'.");
                return i;
            }

            object Value()
            {
                string t = Peek;
                _pos++;
                if (t.StartsWith("@"))
                {
                    if (!_parameters.TryGetValue(t, out object v)) throw new SqlError(137, "Must declare the scalar variable \"" + t + "\".");
                    return v;
                }
                if (t.EndsWith("'") && t.Length > 1)
                    return t.Substring(t.IndexOf('\'') + 1, t.Length - t.IndexOf('\'') - 2).Replace("''", "'");
                // A literal outside the int range, or one with a decimal point, fails here as a
                // syntax error, whereas SQL Server reads it as bigint or decimal.
                if (int.TryParse(t, NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture, out int n)) return n;
                if (t.Equals("null", StringComparison.OrdinalIgnoreCase)) return null;
                _pos--;
                throw Syntax();
            }

            Tuple<int, object>[] Where()
            {
                var list = new List<Tuple<int, object>>();
                if (Skip("where"))
                    do
                    {
                        int c = Column();
                        Expect("=");
                        list.Add(Tuple.Create(c, Value()));
                    } while (Skip("and"));
                return list.ToArray();
            }

            public Func<Result> Statement()
            {
                if (Skip("select")) return Select();
                if (Skip("insert"))
                {
                    Skip("into");
                    Table();
                    Expect("(");
                    var columns = new List<int>();
                    do columns.Add(Column()); while (Skip(","));
                    Expect(")");
                    Expect("values");
                    Expect("(");
                    var values = new List<object>();
                    do values.Add(Value()); while (Skip(","));
                    Expect(")");
                    // When there are fewer columns than values, this stub still raises 109 with
                    // the "more columns" text, whereas SQL Server reports that case as error 110,
                    // saying there are fewer columns than values.
                    if (values.Count != columns.Count)
                        throw new SqlError(109, "There are more columns in the INSERT statement than values specified in the VALUES clause.");
                    return () => _db.Insert(columns.ToArray(), values.ToArray());
                }
                if (Skip("update"))
                {
                    Table();
                    Expect("set");
                    var set = new List<Tuple<int, object>>();
                    do
                    {
                        int c = Column();
                        Expect("=");
                        set.Add(Tuple.Create(c, Value()));
                    } while (Skip(","));
                    var where = Where();
                    return () => _db.Update(set.ToArray(), where);
                }
                if (Skip("delete"))
                {
                    Skip("from");
                    Table();
                    var where = Where();
                    return () => _db.Delete(where);
                }
                if (Skip("if"))
                {
                    bool not = Skip("not");
                    Expect("exists");
                    Expect("(");
                    Expect("select");
                    Func<Result> test = Select();
                    Expect(")");
                    Func<Result> then = Statement(), otherwise = Skip("else") ? Statement() : () => null;
                    return () => (test().Rows.Count > 0) != not ? then() : otherwise();
                }
                throw Syntax();
            }

            Func<Result> Select()
            {
                var columns = new List<int>();
                if (Skip("*")) columns.AddRange(Enumerable.Range(0, ColumnNames.Length));
                else do columns.Add(Column()); while (Skip(","));
                Expect("from");
                Table();
                var where = Where();
                return () => _db.Select(columns.ToArray(), where);
            }
        }
    }
}
