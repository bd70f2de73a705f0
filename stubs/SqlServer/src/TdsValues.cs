// Stand-in for SQL Server, part 3 of 3: TDS values. Reads RPC parameter values (MS-TDS TYPE_INFO)
// and writes SQLite result sets as COLMETADATA + ROW tokens, typed by each column's declared type
// (int -> INT, bigint, bit, float, decimal, datetime, nvarchar, varbinary).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using Mono.Data.Sqlite;

namespace Landeria.Stubs.SqlServer
{
    public static class TdsValues
    {
        static readonly Encoding Ucs2 = Encoding.Unicode;
        static readonly byte[] Collation = { 0x09, 0x04, 0xD0, 0x00, 0x34 };
        static readonly DateTime Base1900 = new DateTime(1900, 1, 1);

        #region RPC parameters

        public static object ReadParam(BinaryReader r)
        {
            byte type = r.ReadByte();
            switch (type)
            {
                case 0x1F: return null;                                   // NULL
                case 0x30: return (int)r.ReadByte();                      // INT1
                case 0x32: return r.ReadByte() != 0;                      // BIT
                case 0x34: return (int)r.ReadInt16();                     // INT2
                case 0x38: return r.ReadInt32();                          // INT4
                case 0x7F: return r.ReadInt64();                          // INT8
                case 0x3B: return (double)r.ReadSingle();                 // FLT4
                case 0x3E: return r.ReadDouble();                         // FLT8
                case 0x3D: return ReadDateTime(r, 8);                     // DATETIME
                case 0x3A: return ReadDateTime(r, 4);                     // DATETIM4
                case 0x3C: return ReadMoney(r, 8);                        // MONEY
                case 0x7A: return ReadMoney(r, 4);                        // MONEY4
                case 0x26: case 0x68: case 0x6D: case 0x6E: case 0x6F: case 0x24:
                    {
                        r.ReadByte(); // max length
                        int len = r.ReadByte();
                        if (len == 0) return null;
                        switch (type)
                        {
                            case 0x26: return len == 1 ? r.ReadByte() : len == 2 ? r.ReadInt16() : len == 4 ? (object)r.ReadInt32() : r.ReadInt64();
                            case 0x68: return r.ReadByte() != 0;
                            case 0x6D: return len == 4 ? r.ReadSingle() : r.ReadDouble();
                            case 0x6E: return ReadMoney(r, len);
                            case 0x6F: return ReadDateTime(r, len);
                            // A uniqueidentifier parameter is handed on as its string form rather
                            // than as a Guid.
                            default: return new Guid(r.ReadBytes(16)).ToString();
                        }
                    }
                case 0x6A: case 0x6C: // DECIMALN, NUMERICN
                    {
                        r.ReadByte(); r.ReadByte();
                        int scale = r.ReadByte();
                        int len = r.ReadByte();
                        if (len == 0) return null;
                        bool positive = r.ReadByte() == 1;
                        byte[] mag = new byte[16];
                        Buffer.BlockCopy(r.ReadBytes(len - 1), 0, mag, 0, len - 1);
                        decimal d = new decimal(BitConverter.ToInt32(mag, 0), BitConverter.ToInt32(mag, 4), BitConverter.ToInt32(mag, 8), !positive, (byte)scale);
                        // Decimal and numeric parameters are handed on as double, so digits beyond
                        // double precision are lost, unlike SQL Server, which keeps them exact.
                        return (double)d;
                    }
                case 0x28: // DATEN
                    {
                        int len = r.ReadByte();
                        return len == 0 ? null : (object)ReadDate(r);
                    }
                case 0x2A: // DATETIME2N
                    {
                        int scale = r.ReadByte();
                        int len = r.ReadByte();
                        if (len == 0) return null;
                        byte[] time = r.ReadBytes(len - 3);
                        long units = 0;
                        for (int i = time.Length - 1; i >= 0; i--) units = (units << 8) | time[i];
                        return ReadDate(r).AddTicks(units * (long)Math.Pow(10, 7 - scale));
                    }
                case 0xE7: case 0xA7: case 0xA5: case 0xEF: case 0xAF: case 0xAD: // nvarchar, varchar, varbinary, nchar, char, binary
                    {
                        ushort max = r.ReadUInt16();
                        bool text = type != 0xA5 && type != 0xAD;
                        if (text) r.ReadBytes(5);
                        byte[] data;
                        if (max == 0xFFFF) data = ReadPlp(r);
                        else
                        {
                            ushort len = r.ReadUInt16();
                            data = len == 0xFFFF ? null : r.ReadBytes(len);
                        }
                        if (data == null || !text) return data;
                        // varchar and char data are decoded as UTF-8, not by the code page of
                        // their collation as SQL Server does.
                        return type == 0xE7 || type == 0xEF ? Ucs2.GetString(data) : Encoding.UTF8.GetString(data);
                    }
                case 0x63: case 0x23: case 0x22: // ntext, text, image
                    {
                        r.ReadInt32();
                        if (type != 0x22) r.ReadBytes(5);
                        int len = r.ReadInt32();
                        if (len < 0) return null;
                        byte[] data = r.ReadBytes(len);
                        return type == 0x63 ? Ucs2.GetString(data) : type == 0x23 ? (object)Encoding.UTF8.GetString(data) : data;
                    }
                // Other types throw here, although SQL Server accepts them. These include time,
                // datetimeoffset, xml, sql_variant, user-defined types and table-valued
                // parameters.
                default:
                    throw new NotSupportedException("parameter type 0x" + type.ToString("X2"));
            }
        }

        static byte[] ReadPlp(BinaryReader r)
        {
            ulong total = r.ReadUInt64();
            if (total == ulong.MaxValue) return null;
            MemoryStream ms = new MemoryStream();
            int chunk;
            while ((chunk = r.ReadInt32()) != 0) ms.Write(r.ReadBytes(chunk), 0, chunk);
            return ms.ToArray();
        }

        static DateTime ReadDateTime(BinaryReader r, int len)
        {
            if (len == 4) return Base1900.AddDays(r.ReadUInt16()).AddMinutes(r.ReadUInt16());
            int days = r.ReadInt32();
            uint ticks = r.ReadUInt32();
            return Base1900.AddDays(days).AddMilliseconds(Math.Round(ticks * 10 / 3.0));
        }

        static DateTime ReadDate(BinaryReader r)
        {
            byte[] b = r.ReadBytes(3);
            return DateTime.MinValue.AddDays(b[0] | (b[1] << 8) | (b[2] << 16));
        }

        static double ReadMoney(BinaryReader r, int len)
        {
            long v = len == 4 ? r.ReadInt32() : ((long)r.ReadInt32() << 32) | r.ReadUInt32();
            return v / 10000.0;
        }

        #endregion

        #region result sets

        enum Kind { Int, BigInt, Bit, Float, Decimal, DateTime, NVarChar, VarBinary }

        static Kind? KindOf(string declared)
        {
            string t = (declared ?? "").ToLowerInvariant();
            if (t.Length == 0) return null;
            if (t.StartsWith("bigint")) return Kind.BigInt;
            if (t.Contains("int")) return Kind.Int;
            if (t.StartsWith("bit") || t.StartsWith("bool")) return Kind.Bit;
            if (t.StartsWith("float") || t.StartsWith("real") || t.StartsWith("double")) return Kind.Float;
            if (t.StartsWith("decimal") || t.StartsWith("numeric") || t.Contains("money")) return Kind.Decimal;
            if (t.Contains("date") || t.Contains("time")) return Kind.DateTime;
            if (t.Contains("binary") || t.Contains("image") || t.Contains("blob")) return Kind.VarBinary;
            if (t.Contains("char") || t.Contains("text") || t.Contains("clob")) return Kind.NVarChar;
            return null;
        }

        static Kind KindOfValues(List<object[]> rows, int col)
        {
            bool bigint = false;
            foreach (object[] row in rows)
            {
                object v = row[col];
                if (v == null || v is DBNull) continue;
                if (v is byte[]) return Kind.VarBinary;
                if (v is string) return Kind.NVarChar;
                if (v is double || v is float) return Kind.Float;
                if (v is decimal) return Kind.Decimal;
                if (v is DateTime) return Kind.DateTime;
                if (v is bool) return Kind.Bit;
                long l = Convert.ToInt64(v);
                if (l < int.MinValue || l > int.MaxValue) bigint = true;
            }
            return rows.Count > 0 && AllNull(rows, col) ? Kind.NVarChar : bigint ? Kind.BigInt : Kind.Int;
        }

        static bool AllNull(List<object[]> rows, int col)
        {
            foreach (object[] row in rows) if (row[col] != null && !(row[col] is DBNull)) return false;
            return true;
        }

        /// <summary>Writes COLMETADATA and one ROW per row; returns the row count.</summary>
        public static int WriteResultSet(BinaryWriter w, SqliteDataReader r)
        {
            int n = r.FieldCount;
            List<object[]> rows = new List<object[]>();
            while (r.Read())
            {
                object[] row = new object[n];
                for (int i = 0; i < n; i++)
                {
                    try { row[i] = r.GetValue(i); }
                    catch (FormatException) { row[i] = r.GetString(i); }
                }
                rows.Add(row);
            }
            Kind[] kinds = new Kind[n];
            int[] scales = new int[n];
            w.Write((byte)0x81);
            w.Write((ushort)n);
            for (int i = 0; i < n; i++)
            {
                string declared = r.GetDataTypeName(i);
                // Column types come from SQLite's declared type name, or from the values when
                // there is none, not from the definition SQL Server would report. For example, a
                // declared tinyint or smallint contains "int" and is therefore sent as a 4-byte
                // int.
                kinds[i] = KindOf(declared) ?? KindOfValues(rows, i);
                Match scale = Regex.Match(declared ?? "", @",\s*(\d+)");
                // A column with no declared scale gets scale 4, and every decimal is described
                // with precision 38 rather than the column's own.
                scales[i] = scale.Success ? int.Parse(scale.Groups[1].Value) : 4;
                w.Write(0);             // user type
                w.Write((ushort)0x09);  // nullable, updatable unknown
                switch (kinds[i])
                {
                    case Kind.Int: w.Write((byte)0x26); w.Write((byte)4); break;
                    case Kind.BigInt: w.Write((byte)0x26); w.Write((byte)8); break;
                    case Kind.Bit: w.Write((byte)0x68); w.Write((byte)1); break;
                    case Kind.Float: w.Write((byte)0x6D); w.Write((byte)8); break;
                    case Kind.Decimal: w.Write((byte)0x6A); w.Write((byte)17); w.Write((byte)38); w.Write((byte)scales[i]); break;
                    case Kind.DateTime: w.Write((byte)0x6F); w.Write((byte)8); break;
                    // Every text column is sent as nvarchar(max) with one fixed collation,
                    // whatever its declared type and length.
                    case Kind.NVarChar: w.Write((byte)0xE7); w.Write((ushort)0xFFFF); w.Write(Collation); break;
                    case Kind.VarBinary: w.Write((byte)0xA5); w.Write((ushort)0xFFFF); break;
                }
                byte[] name = Ucs2.GetBytes(r.GetName(i));
                w.Write((byte)(name.Length / 2));
                w.Write(name);
            }
            foreach (object[] row in rows)
            {
                w.Write((byte)0xD1);
                for (int i = 0; i < n; i++) WriteValue(w, kinds[i], scales[i], row[i]);
            }
            return rows.Count;
        }

        static void WriteValue(BinaryWriter w, Kind kind, int scale, object v)
        {
            bool isNull = v == null || v is DBNull;
            CultureInfo inv = CultureInfo.InvariantCulture;
            switch (kind)
            {
                case Kind.Int:
                    if (isNull) { w.Write((byte)0); return; }
                    w.Write((byte)4); w.Write(Convert.ToInt32(v, inv)); return;
                case Kind.BigInt:
                    if (isNull) { w.Write((byte)0); return; }
                    w.Write((byte)8); w.Write(Convert.ToInt64(v, inv)); return;
                case Kind.Bit:
                    if (isNull) { w.Write((byte)0); return; }
                    w.Write((byte)1); w.Write((byte)(v is bool ? ((bool)v ? 1 : 0) : Convert.ToInt64(v, inv) != 0 ? 1 : 0)); return;
                case Kind.Float:
                    if (isNull) { w.Write((byte)0); return; }
                    w.Write((byte)8); w.Write(Convert.ToDouble(v, inv)); return;
                case Kind.Decimal:
                    {
                        if (isNull) { w.Write((byte)0); return; }
                        decimal d = Math.Round(Convert.ToDecimal(v, inv), scale);
                        decimal whole = Math.Abs(d) * (decimal)Math.Pow(10, scale);
                        int[] bits = decimal.GetBits(decimal.Truncate(whole));
                        w.Write((byte)17); w.Write((byte)(d < 0 ? 0 : 1));
                        w.Write(bits[0]); w.Write(bits[1]); w.Write(bits[2]); w.Write(0);
                        return;
                    }
                case Kind.DateTime:
                    {
                        if (isNull) { w.Write((byte)0); return; }
                        DateTime t = v is DateTime ? (DateTime)v : DateTime.Parse(Convert.ToString(v, inv), inv);
                        w.Write((byte)8);
                        w.Write((t.Date - Base1900).Days);
                        w.Write((uint)Math.Round(t.TimeOfDay.TotalMilliseconds * 3 / 10));
                        return;
                    }
                default:
                    {
                        if (isNull) { w.Write(ulong.MaxValue); return; }
                        byte[] data = v as byte[];
                        if (kind == Kind.NVarChar)
                        {
                            string text = v is DateTime ? ((DateTime)v).ToString("yyyy-MM-dd HH:mm:ss", inv) : data != null ? Encoding.UTF8.GetString(data) : Convert.ToString(v, inv);
                            data = Ucs2.GetBytes(text);
                        }
                        else if (data == null) data = Encoding.UTF8.GetBytes(Convert.ToString(v, inv));
                        w.Write((ulong)data.Length);
                        if (data.Length > 0) { w.Write(data.Length); w.Write(data); }
                        w.Write(0);
                        return;
                    }
            }
        }

        #endregion
    }
}
