/*
 * Indicator with name, short name, title, color, order and display text. Sorting through
 * IComparable uses Orden, while equality and hashing use only Value. Two KPIs with different names
 * but the same Value are therefore equal, and two that sort the same need not be equal.
 */
using System;

namespace StoreExecution.Models
{
    public class KPI : IComparable, IEquatable<KPI>
    {
        #region Properties
        public int ID { get; set; }
        public string Name { get; set; }
        public string ShortName { get; set; }

        private string _title = string.Empty;
        public string Title { get => _title; set => _title = value; }

        public double? Value { get; set; }
        private double? _dvalue;
        public double? Dvalue { get => _dvalue; set { _dvalue = value; } }
        public string Color { get; set; }
        public int Orden { get; set; }
        public string ValorText { get; set; }

        #endregion

        /// <summary>
        /// Explicit interface method, reached through IComparable by calls such as List.Sort with
        /// the default comparer. obj is cast to KPI, so a non-KPI argument throws
        /// InvalidCastException. Example: Orden 2 compared with Orden 5 returns -1.
        /// </summary>
        int IComparable.CompareTo(object obj)
        {
            KPI p = (KPI)obj;
            if (Orden > p.Orden)
                return (1);
            if (Orden < p.Orden)
                return (-1);
            else
                return (0);
        }

        /// <summary>
        /// The hash comes only from the nullable Value, which matches Equals; a null Value hashes
        /// to 0.
        /// </summary>
        public override int GetHashCode()
        {
            return Value.GetHashCode();
        }

        /// <summary>
        /// Null and non-KPI objects give false, and two KPIs whose Values are both null are equal.
        /// </summary>
        public override bool Equals(object obj)
        {
            KPI kpi = obj as KPI;

            if (kpi == null)
                return false;
            else
                return Value == kpi.Value;
        }

        public bool Equals(KPI other)
        {
            if (ReferenceEquals(other, null))
            {
                return false;
            }

            return (Value == other.Value);
        }


        /// <summary>
        /// A null Value produces an empty string.
        /// </summary>
        public override string ToString()
        {
            return this.Value.ToString();
        }
        public KPI()
        {
        }

        /// <summary>
        /// The int value is widened into the nullable double, Title stays empty, and ID and Orden
        /// stay 0.
        /// </summary>
        public KPI(string name, int value, string color)
        {
            Name = name;
            Value = value;
            Color = color;
        }

        public KPI(string name, string shortname, double value, string color, int orden, string valortext)
        {
            Name = name;
            ShortName = shortname;
            Value = value;
            Color = color;
            Orden = orden;
            ValorText = valortext;
        }

        public KPI(string name, string shortname, double value, string color, int orden)
        {
            Name = name;
            ShortName = shortname;
            Value = value;
            Color = color;
            Orden = orden;
        }

        /// <summary>
        /// Leaves Value null, so all KPIs built this way are equal to each other under Equals.
        /// </summary>
        public KPI(int id, string name, string shortname, int orden)
        {
            ID = id;
            Name = name;
            ShortName = shortname;
            Orden = orden;
        }


    }
}
