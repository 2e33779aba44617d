// Stand-in for Autodesk Revit's RevitAPI.dll (Revit cannot run here), only the members WelraDex calls:
// unit identifiers, conversions to and from Revit's internal units (decimal feet, square feet), and
// the formatting and parsing of values in a document's units.
using System;
using System.Collections.Generic;
using System.Globalization;

namespace Autodesk.Revit.DB
{
    /// <summary>An identifier of a unit, spec or parameter group, compared by its TypeId.</summary>
    public class ForgeTypeId : IEquatable<ForgeTypeId>
    {
        public ForgeTypeId() : this("") { }

        public ForgeTypeId(string typeId)
        {
            TypeId = typeId;
        }

        public string TypeId { get; }

        public bool Equals(ForgeTypeId other) => !(other is null) && other.TypeId == TypeId;
        public override bool Equals(object obj) => Equals(obj as ForgeTypeId);
        public override int GetHashCode() => TypeId.GetHashCode();
        public override string ToString() => TypeId;
        public static bool operator ==(ForgeTypeId left, ForgeTypeId right) => left is null ? right is null : left.Equals(right);
        public static bool operator !=(ForgeTypeId left, ForgeTypeId right) => !(left == right);
    }

    /// <summary>The units values are measured in.</summary>
    public static class UnitTypeId
    {
        public static ForgeTypeId Feet => new ForgeTypeId("autodesk.unit.unit:feet-1.0.1");
        public static ForgeTypeId Inches => new ForgeTypeId("autodesk.unit.unit:inches-1.0.1");
        public static ForgeTypeId Meters => new ForgeTypeId("autodesk.unit.unit:meters-1.0.1");
        public static ForgeTypeId Centimeters => new ForgeTypeId("autodesk.unit.unit:centimeters-1.0.1");
        public static ForgeTypeId Millimeters => new ForgeTypeId("autodesk.unit.unit:millimeters-1.0.1");
        public static ForgeTypeId SquareFeet => new ForgeTypeId("autodesk.unit.unit:squareFeet-1.0.1");
        public static ForgeTypeId SquareMeters => new ForgeTypeId("autodesk.unit.unit:squareMeters-1.0.1");
    }

    /// <summary>The kinds of values (specs).</summary>
    public static class SpecTypeId
    {
        public static ForgeTypeId Length => new ForgeTypeId("autodesk.spec.aec:length-2.0.0");
        public static ForgeTypeId Area => new ForgeTypeId("autodesk.spec.aec:area-2.0.0");

        public static class Boolean
        {
            public static ForgeTypeId YesNo => new ForgeTypeId("autodesk.spec:spec.bool-1.0.0");
        }

        public static class Reference
        {
            public static ForgeTypeId Material => new ForgeTypeId("autodesk.spec.reference:material-1.0.0");
        }
    }

    /// <summary>The groups parameters are shown in.</summary>
    public static class GroupTypeId
    {
        public static ForgeTypeId Graphics => new ForgeTypeId("autodesk.parameter.group:graphics-1.0.0");
        public static ForgeTypeId Materials => new ForgeTypeId("autodesk.parameter.group:materials-1.0.0");
    }

    /// <summary>Unit conversions to and from Revit's internal units.</summary>
    public static class UnitUtils
    {
        private class UnitInfo
        {
            public double FeetPer;          // internal units in one of this unit
            public string[] Symbols;        // the first one is written
        }

        private static readonly Dictionary<ForgeTypeId, UnitInfo> units = new Dictionary<ForgeTypeId, UnitInfo>
        {
            { UnitTypeId.Feet, new UnitInfo { FeetPer = 1, Symbols = new[] { "'", "ft" } } },
            { UnitTypeId.Inches, new UnitInfo { FeetPer = 1 / 12.0, Symbols = new[] { "\"", "in" } } },
            { UnitTypeId.Meters, new UnitInfo { FeetPer = 1 / 0.3048, Symbols = new[] { " m", "m" } } },
            { UnitTypeId.Centimeters, new UnitInfo { FeetPer = 1 / 30.48, Symbols = new[] { " cm", "cm" } } },
            { UnitTypeId.Millimeters, new UnitInfo { FeetPer = 1 / 304.8, Symbols = new[] { " mm", "mm" } } },
            { UnitTypeId.SquareFeet, new UnitInfo { FeetPer = 1, Symbols = new[] { " ft²", "ft²", "SF" } } },
            { UnitTypeId.SquareMeters, new UnitInfo { FeetPer = 1 / (0.3048 * 0.3048), Symbols = new[] { " m²", "m²" } } },
        };

        private static UnitInfo Get(ForgeTypeId unitTypeId)
        {
            if (unitTypeId == null || !units.TryGetValue(unitTypeId, out UnitInfo info))
                throw new Exceptions.ArgumentException("The stand-in does not know the unit " + unitTypeId + ".");
            return info;
        }

        public static double ConvertToInternalUnits(double value, ForgeTypeId unitTypeId) => value * Get(unitTypeId).FeetPer;

        public static double ConvertFromInternalUnits(double value, ForgeTypeId unitTypeId) => value / Get(unitTypeId).FeetPer;

        internal static string[] GetSymbols(ForgeTypeId unitTypeId) => Get(unitTypeId).Symbols;
    }

    /// <summary>Unit systems of new projects.</summary>
    public enum UnitSystem
    {
        Imperial = 0,
        Metric = 1
    }

    /// <summary>How values of one spec are shown: in which unit.</summary>
    public class FormatOptions
    {
        private readonly ForgeTypeId unitTypeId;

        public FormatOptions(ForgeTypeId unitTypeId)
        {
            this.unitTypeId = unitTypeId;
        }

        public ForgeTypeId GetUnitTypeId() => unitTypeId;
    }

    /// <summary>The display units of a document, by spec.</summary>
    public class Units
    {
        private readonly Dictionary<ForgeTypeId, FormatOptions> options = new Dictionary<ForgeTypeId, FormatOptions>();

        /// <summary>Lengths in feet and areas in square feet (Imperial), or millimeters and square meters (Metric).</summary>
        public Units(UnitSystem unitSystem)
        {
            bool metric = unitSystem == UnitSystem.Metric;
            options[SpecTypeId.Length] = new FormatOptions(metric ? UnitTypeId.Millimeters : UnitTypeId.Feet);
            options[SpecTypeId.Area] = new FormatOptions(metric ? UnitTypeId.SquareMeters : UnitTypeId.SquareFeet);
        }

        public FormatOptions GetFormatOptions(ForgeTypeId specTypeId) => options[specTypeId];

        public void SetFormatOptions(ForgeTypeId specTypeId, FormatOptions options) => this.options[specTypeId] = options;
    }

    /// <summary>Options of UnitFormatUtils.Format.</summary>
    public class FormatValueOptions
    {
        public bool AppendUnitSymbol { get; set; }
    }

    /// <summary>Writes and reads values in a document's units.</summary>
    public static class UnitFormatUtils
    {
        /// <summary>Simplified: the value in the spec's unit with up to three decimals (invariant culture), and its symbol when asked.</summary>
        public static string Format(Units units, ForgeTypeId specTypeId, double value, bool forEditing, FormatValueOptions formatValueOptions)
        {
            ForgeTypeId unit = units.GetFormatOptions(specTypeId).GetUnitTypeId();
            string text = UnitUtils.ConvertFromInternalUnits(value, unit).ToString("0.###", CultureInfo.InvariantCulture);
            if (formatValueOptions != null && formatValueOptions.AppendUnitSymbol)
                text += UnitUtils.GetSymbols(unit)[0];
            return text;
        }

        /// <summary>Simplified: reads a number (invariant culture) with an optional symbol of the spec's unit ("12", "12 m", "12m"); false on any other text.</summary>
        public static bool TryParse(Units units, ForgeTypeId specTypeId, string stringToParse, out double value, out string message)
        {
            value = 0;
            message = null;
            ForgeTypeId unit = units.GetFormatOptions(specTypeId).GetUnitTypeId();
            string text = (stringToParse ?? "").Trim();
            foreach (string symbol in UnitUtils.GetSymbols(unit))
            {
                string s = symbol.Trim();
                if (text.EndsWith(s, StringComparison.Ordinal))
                {
                    text = text.Substring(0, text.Length - s.Length).TrimEnd();
                    break;
                }
            }

            if (!double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out double parsed))
            {
                message = "Invalid value: " + stringToParse;
                return false;
            }

            value = UnitUtils.ConvertToInternalUnits(parsed, unit);
            return true;
        }
    }
}
