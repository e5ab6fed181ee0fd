using System;
using System.IO;
using System.Text;

namespace GALDARA.MSTS.Tokens
{
    /// <summary>
    /// An MSTS file: its header and its tokens.
    /// </summary>
    public class TokenFile : ValueList
    {
        // The header line, such as SIMISA@@@@@@@@@@JINX0F0t______.
        private string header;

        /// <summary>
        /// Reads a file into the file class of its type letter (the one after JINX0), or into a
        /// plain TokenFile.
        /// </summary>
        public static TokenFile ReadFile(string filename)
        {
            byte[] data = File.ReadAllBytes(filename);
            if (data.Length < 2 || data[0] != 0xFF || data[1] != 0xFE)
            {
                throw new InvalidDataException(filename + " is not a unicode MSTS file.");
            }
            string text = Encoding.Unicode.GetString(data, 2, data.Length - 2);
            int pos = text.IndexOf('\n') + 1;
            string header = text.Substring(0, pos).Trim();
            if (!header.StartsWith("SIMISA@@@@@@@@@@JINX0") || header.Length < 24)
            {
                throw new InvalidDataException(filename + " has no MSTS header.");
            }

            string path = header[21] + ".File";
            TokenFile file = (TokenFile)Create(path, new TokenFile());
            file.header = header;
            Read(text, ref pos, file, path);
            return file;
        }

        /// <summary>
        /// Writes the file back with the header and every token it was read with.
        /// </summary>
        public void WriteFile(string filename)
        {
            using (StreamWriter writer = new StreamWriter(filename, false, Encoding.Unicode))
            {
                writer.Write(header + "\r\n");
                Write(writer, this, 0);
                writer.Write("\r\n");
            }
        }

        /// <summary>
        /// The class at path below this namespace, if there is one, else the fallback.
        /// </summary>
        private static Value Create(string path, Value fallback)
        {
            Type type = typeof(TokenFile).Assembly.GetType(
                "GALDARA.MSTS.Tokens." + path, false, true);
            return type != null ? (Value)Activator.CreateInstance(type) : fallback;
        }

        /// <summary>
        /// Reads values and tokens up to the closing bracket of list.
        /// </summary>
        private static void Read(string text, ref int pos, ValueList list, string path)
        {
            string word;
            while ((word = NextWord(text, ref pos)) != null && word != ")")
            {
                int next = pos;
                if (NextWord(text, ref next) != "(")
                {
                    Value value = new Value();
                    value.Val = word;
                    list.Add(value);
                    continue;
                }
                pos = next;
                string lower = word.ToLower();
                ArrayToken token = (ArrayToken)Create(path + "_." + word,
                    lower == "comment" || lower == "skip" || lower.StartsWith("_")
                    ? new CommentToken() : new ArrayToken());
                token.Name = word;
                Read(text, ref pos, token, path + "_." + word);
                list.Add(token);
            }
        }

        /// <summary>
        /// The next bracket, "quoted string" or word, or null at the end.
        /// </summary>
        private static string NextWord(string text, ref int pos)
        {
            while (pos < text.Length && Char.IsWhiteSpace(text[pos]))
            {
                pos++;
            }
            if (pos == text.Length)
            {
                return null;
            }
            int start = pos++;
            if (text[start] == '"')
            {
                while (pos < text.Length && text[pos++] != '"')
                {
                    if (text[pos - 1] == '\\')
                    {
                        pos++;
                    }
                }
            }
            else if (text[start] != '(' && text[start] != ')')
            {
                while (pos < text.Length && !Char.IsWhiteSpace(text[pos])
                    && text[pos] != '(' && text[pos] != ')')
                {
                    pos++;
                }
            }
            return text.Substring(start, Math.Min(pos, text.Length) - start);
        }

        /// <summary>
        /// Writes the values and tokens of list; true when it held a token.
        /// </summary>
        private static bool Write(TextWriter writer, ValueList list, int depth)
        {
            bool nested = false;
            foreach (Value value in list)
            {
                ArrayToken token = value as ArrayToken;
                if (token != null)
                {
                    string indent = "\r\n" + new string('\t', depth);
                    writer.Write(indent + token.Name + " (");
                    writer.Write(Write(writer, token, depth + 1) ? indent + ")" : " )");
                    nested = true;
                }
                else if (value is ValueList)
                {
                    nested |= Write(writer, (ValueList)value, depth);
                }
                else
                {
                    writer.Write(" " + value);
                }
            }
            return nested;
        }
    }
}
