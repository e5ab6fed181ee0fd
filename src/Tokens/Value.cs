using System;
using System.Collections;
using System.Globalization;

namespace GALDARA.MSTS.Tokens
{
    /// <summary>
    /// A value in a token: a word, number or string of a text file, typed data of a binary one.
    /// </summary>
    public class Value
    {
        /// <summary>
        /// The name the value answers to in its list: a token's name, or null.
        /// </summary>
        public string Name { get; set; }

        public object Val { get; set; }

        public override string ToString()
        {
            return Convert.ToString(Val, CultureInfo.InvariantCulture);
        }

        public uint ToUInt()
        {
            // A binary int32 id such as -1 stands for the same uint (4294967295).
            if (Val is int)
            {
                return unchecked((uint)(int)Val);
            }
            return UInt32.Parse(ToString(), CultureInfo.InvariantCulture);
        }
    }

    /// <summary>
    /// Values and tokens in the order of the file.
    /// </summary>
    public class ValueList : Value, IEnumerable
    {
        private ArrayList values = new ArrayList();

        public int Count
        {
            get { return values.Count; }
        }

        public Value this[int index]
        {
            get { return (Value)values[index]; }
        }

        /// <summary>
        /// The first value of that name (case-insensitive), or null.
        /// </summary>
        public Value this[string name]
        {
            get
            {
                foreach (Value value in values)
                {
                    if (String.Compare(value.Name, name, true) == 0)
                    {
                        return value;
                    }
                }
                return null;
            }
        }

        /// <summary>
        /// Adds a value read from the file; token classes override it to shape their values.
        /// </summary>
        public virtual void Add(Value value)
        {
            values.Add(value);
        }

        public IEnumerator GetEnumerator()
        {
            return values.GetEnumerator();
        }

        /// <summary>
        /// The text of the values, such as "My route" of Name ( "My route" ).
        /// </summary>
        public override string ToString()
        {
            string[] texts = new string[values.Count];
            for (int i = 0; i < texts.Length; i++)
            {
                texts[i] = values[i].ToString();
            }
            return String.Join(" ", texts);
        }
    }

    /// <summary>
    /// A named token: Name ( values and tokens ).
    /// </summary>
    public class ArrayToken : ValueList
    {
        // The block id and label of a token read from a binary file.
        internal uint Id;
        internal string Label;
    }

    /// <summary>
    /// A comment token (comment, skip, _INFO, _SKIP...); its text is its values.
    /// </summary>
    public class CommentToken : ArrayToken
    {
    }
}
