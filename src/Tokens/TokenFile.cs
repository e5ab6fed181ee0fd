/*
 * Reads MSTS files in three forms (Unicode text with a byte-order mark, plain binary, and
 * zlib-compressed binary) into a tree of Value, ValueList and ArrayToken objects, and writes that
 * tree back in the same form. ReadFile tells the forms apart by their first bytes and inflates a
 * compressed body so that the binary path sees a plain file. It then hands the text to the
 * recursive Read/NextWord parser, or the bytes after offset 32 to ReadBlock. Each file and token
 * object comes from Create, which looks up a path built from the header's type letter and the
 * token names, so classes placed at that namespace path can reshape values through their Add
 * override. WriteFile uses the header and compressed flag kept by ReadFile to choose a Write
 * overload, and the binary overload counts every block length anew.
 */
using System;
using System.Collections;
using System.IO;
using System.Text;
using ICSharpCode.SharpZipLib.Zip.Compression.Streams;

namespace GALDARA.MSTS.Tokens
{
    /// <summary>
    /// An MSTS file: its header and its tokens.
    /// </summary>
    public class TokenFile : ValueList
    {
        // The header line, such as SIMISA@@@@@@@@@@JINX0F0t______ (t text, b binary).
        private string header;

        // A binary file whose blocks are in a zlib stream.
        private bool compressed;

        // The binary blocks that are read into tokens, by id: the name, then what the block
        // holds: * blocks, b one block, u uint32, i int32, f float, s string. All other blocks
        // are kept as they are.
        private static Hashtable blocks = new Hashtable();

        /// <summary>
        /// Only blocks listed here become tokens, looked up by the low 16 bits of their id; the
        /// letters after the name are followed in order, so TrackSection biff reads one child
        /// block, then an int32 and two floats.
        /// </summary>
        static TokenFile()
        {
            blocks[0x4B] = "Tr_Worldfile *";
            blocks[0x05] = "TrackObj *";
            blocks[0x06] = "Dyntrack *";
            blocks[0x5F] = "FileName s";
            blocks[0x6D] = "TrackSections *";
            blocks[0x6E] = "TrackSection biff";
            blocks[0x77] = "SectionIdx u";
            blocks[0x78] = "SectionCurve u";
        }

        /// <summary>
        /// Reads a file into the file class of its type letter (the one after JINX0), or into a
        /// plain TokenFile.
        /// </summary>
        public static TokenFile ReadFile(string filename)
        {
            byte[] data = File.ReadAllBytes(filename);
            string text = null;
            string header;
            int pos = 0;
            // Tested on the raw bytes before any inflating, and kept so that WriteFile compresses
            // the file again.
            bool compressed =
                Encoding.ASCII.GetString(data, 0, Math.Min(8, data.Length)) == "SIMISA@F";
            // FF FE is the UTF-16 little-endian byte-order mark: the file is text and its header
            // is the first line.
            if (data.Length > 1 && data[0] == 0xFF && data[1] == 0xFE)
            {
                text = Encoding.Unicode.GetString(data, 2, data.Length - 2);
                // pos ends just past the first newline, where Read starts; with no newline IndexOf
                // gives -1, pos becomes 0, and the empty header fails the check below.
                pos = text.IndexOf('\n') + 1;
                header = text.Substring(0, pos).Trim();
            }
            else
            {
                // A compressed file becomes the uncompressed one: its zlib stream holds what
                // follows SIMISA@@@@@@@@@@.
                if (compressed)
                {
                    MemoryStream inflated = new MemoryStream();
                    // The 16 marker bytes are put back in front so that offsets 16 and 32 mean the
                    // same in compressed and plain files; the 8 bytes between the marker and the
                    // zlib stream are skipped.
                    inflated.Write(Encoding.ASCII.GetBytes("SIMISA@@@@@@@@@@"), 0, 16);
                    new InflaterInputStream(new MemoryStream(data, 16, data.Length - 16))
                        .CopyTo(inflated);
                    data = inflated.ToArray();
                }
                // The header is the first 32 bytes; binary blocks start at byte 32.
                header = Encoding.ASCII.GetString(data, 0, Math.Min(32, data.Length)).Trim();
            }
            // A length of at least 24 guarantees header[21], the type letter used below, and
            // header[23], the t/b letter that WriteFile tests.
            if (!header.StartsWith("SIMISA@@@@@@@@@@JINX0") || header.Length < 24)
            {
                throw new InvalidDataException(filename + " is not an MSTS file.");
            }

            // For example, a header with F at index 21 gives path F.File, so Create looks for
            // GALDARA.MSTS.Tokens.F.File and otherwise falls back to a plain TokenFile.
            string path = header[21] + ".File";
            TokenFile file = (TokenFile)Create(path, new TokenFile());
            file.header = header;
            file.compressed = compressed;
            if (text != null)
            {
                Read(text, ref pos, file, path);
            }
            else
            {
                // Encoding.Unicode makes ReadChars take two bytes per character, matching the
                // UTF-16 labels and strings in the blocks.
                BinaryReader reader = new BinaryReader(
                    new MemoryStream(data, 32, data.Length - 32), Encoding.Unicode);
                // Top-level blocks lie back to back; each ReadBlock call consumes one whole block.
                while (reader.BaseStream.Position < reader.BaseStream.Length)
                {
                    ReadBlock(reader, file, path);
                }
            }
            return file;
        }

        /// <summary>
        /// Writes the file back with the header and every token it was read with.
        /// </summary>
        public void WriteFile(string filename)
        {
            // Any letter other than b at index 23 is written as text.
            if (header[23] != 'b')
            {
                // Encoding.Unicode writes the FF FE byte-order mark that ReadFile looks for.
                using (StreamWriter writer = new StreamWriter(filename, false, Encoding.Unicode))
                {
                    writer.Write(header + "\r\n");
                    Write(writer, this, 0);
                    writer.Write("\r\n");
                }
                return;
            }

            // The body is built in memory first, because the compressed form needs its length
            // ahead of the zlib stream.
            MemoryStream body = new MemoryStream();
            BinaryWriter bodyWriter = new BinaryWriter(body, Encoding.Unicode);
            // Writes the header from byte 16 on; with the 16 marker bytes written below, blocks
            // again start at byte 32.
            bodyWriter.Write(Encoding.ASCII.GetBytes(header.Substring(16) + "\r\n"));
            Write(bodyWriter, this);
            using (BinaryWriter writer = new BinaryWriter(File.Create(filename)))
            {
                if (compressed)
                {
                    writer.Write(Encoding.ASCII.GetBytes("SIMISA@F"));
                    // This is the uncompressed length of the body; ReadFile does not read it back.
                    writer.Write((uint)body.Length);
                    writer.Write(Encoding.ASCII.GetBytes("@@@@"));
                    DeflaterOutputStream zip = new DeflaterOutputStream(writer.BaseStream);
                    body.WriteTo(zip);
                    // Finish writes out the last compressed bytes before the using block closes
                    // the file.
                    zip.Finish();
                }
                else
                {
                    writer.Write(Encoding.ASCII.GetBytes("SIMISA@@@@@@@@@@"));
                    body.WriteTo(writer.BaseStream);
                }
            }
        }

        /// <summary>
        /// The class at path below this namespace, if there is one, else the fallback.
        /// </summary>
        private static Value Create(string path, Value fallback)
        {
            // The path is relative to this namespace, for example F.File_.TrackSections;
            // throwOnError false yields null when there is no such type, and ignoreCase true
            // matches names in any case.
            Type type = typeof(TokenFile).Assembly.GetType(
                "GALDARA.MSTS.Tokens." + path, false, true);
            // The class needs a public parameterless constructor, and a class found at a token
            // path must derive from ArrayToken, because callers cast the result.
            return type != null ? (Value)Activator.CreateInstance(type) : fallback;
        }

        /// <summary>
        /// Reads values and tokens up to the closing bracket of list.
        /// </summary>
        private static void Read(string text, ref int pos, ValueList list, string path)
        {
            string word;
            // Stops at the end of the text or at the ")" that closes this list, consuming it.
            while ((word = NextWord(text, ref pos)) != null && word != ")")
            {
                int next = pos;
                // Looks ahead on a copy of pos: only a word followed by "(" names a token, and
                // only then is the look-ahead position taken over.
                if (NextWord(text, ref next) != "(")
                {
                    // Words, numbers and quoted strings are kept as written, quotes included, so
                    // that they are written back unchanged.
                    list.Add(NewValue(word));
                    continue;
                }
                pos = next;
                string lower = word.ToLower();
                // For example, TrackSection inside TrackSections of an F file gets the path
                // F.File_.TrackSections_.TrackSection; the underscore keeps a child's namespace
                // apart from its parent's class name.
                string tokenPath = path + "_." + word;
                ArrayToken token = (ArrayToken)Create(tokenPath,
                    lower == "comment" || lower == "skip" || lower.StartsWith("_")
                    ? new CommentToken() : new ArrayToken());
                token.Name = word;
                Read(text, ref pos, token, tokenPath);
                // The token is added only after its contents are read, so an Add override in the
                // parent sees it complete.
                list.Add(token);
            }
        }

        /// <summary>
        /// Reads one binary block: id, length, label, then what it holds.
        /// </summary>
        private static void ReadBlock(BinaryReader reader, ValueList list, string path)
        {
            // Kept so that an unknown block can be rewound and stored whole.
            long start = reader.BaseStream.Position;
            uint id = reader.ReadUInt32();
            // The stored length counts the bytes after the length field, so end is the absolute
            // position where the block stops.
            long end = reader.ReadUInt32() + reader.BaseStream.Position;
            // Hashtable keys are boxed ints, hence the cast; ids differing only in their upper 16
            // bits share an entry.
            string block = (string)blocks[(int)(id & 0xFFFF)];
            if (block == null)
            {
                reader.BaseStream.Position = start;
                // An unknown block becomes one byte[] value holding its id, length and contents
                // together, which the binary Write copies out as it is.
                list.Add(NewValue(reader.ReadBytes((int)(end - start))));
                return;
            }

            string name = block.Substring(0, block.IndexOf(' '));
            string tokenPath = path + "_." + name;
            ArrayToken token = (ArrayToken)Create(tokenPath, new ArrayToken());
            token.Name = name;
            // The full id, upper bits included, is kept for writing back.
            token.Id = id;
            // A byte count followed by that many UTF-16 characters; a count of 0 gives an empty
            // label.
            token.Label = new string(reader.ReadChars(reader.ReadByte()));
            foreach (char c in block.Substring(name.Length + 1))
            {
                switch (c)
                {
                    case '*':
                        // The * case reads child blocks up to end, so it consumes the whole rest
                        // of the block.
                        while (reader.BaseStream.Position < end)
                        {
                            ReadBlock(reader, token, tokenPath);
                        }
                        break;
                    case 'b':
                        ReadBlock(reader, token, tokenPath);
                        break;
                    case 'u':
                        token.Add(NewValue(reader.ReadUInt32()));
                        break;
                    case 'i':
                        token.Add(NewValue(reader.ReadInt32()));
                        break;
                    case 'f':
                        token.Add(NewValue(reader.ReadSingle()));
                        break;
                    case 's':
                        // A 16-bit character count followed by UTF-16 characters.
                        token.Add(NewValue(new string(reader.ReadChars(reader.ReadUInt16()))));
                        break;
                }
            }
            list.Add(token);
        }

        private static Value NewValue(object val)
        {
            Value value = new Value();
            value.Val = val;
            return value;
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
            // pos moves past the first character, so a bracket on its own is returned as a
            // one-character word.
            int start = pos++;
            if (text[start] == '"')
            {
                // A quoted word runs to its closing quote and includes both quotes; a backslash
                // skips the character after it, so an escaped quote does not end the word.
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
            // Min is needed because a backslash at the very end moves pos past the text; an
            // unclosed quote runs to the end.
            return text.Substring(start, Math.Min(pos, text.Length) - start);
        }

        /// <summary>
        /// Writes the values and tokens of list; true when it held a token.
        /// </summary>
        private static bool Write(TextWriter writer, ValueList list, int depth)
        {
            // Tells the caller whether to put its ")" on a new line.
            bool nested = false;
            foreach (Value value in list)
            {
                ArrayToken token = value as ArrayToken;
                if (token != null)
                {
                    string indent = "\r\n" + new string('\t', depth);
                    writer.Write(indent + token.Name + " (");
                    // A token holding only values stays on one line, as in FileName ( A1t10mStrt.s
                    // ); one holding tokens puts its ")" on its own line at its own indent.
                    writer.Write(Write(writer, token, depth + 1) ? indent + ")" : " )");
                    nested = true;
                }
                else if (value is ValueList)
                {
                    // A plain ValueList, such as a grouped TrVectorSection, writes its values
                    // inline at the same depth with no brackets.
                    nested |= Write(writer, (ValueList)value, depth);
                }
                else
                {
                    writer.Write(" " + value);
                }
            }
            return nested;
        }

        /// <summary>
        /// Writes the values and blocks of list, each block's length counted anew.
        /// </summary>
        private static void Write(BinaryWriter writer, ValueList list)
        {
            foreach (Value value in list)
            {
                ArrayToken token = value as ArrayToken;
                if (token != null)
                {
                    // Each block goes to its own buffer first, so its length is counted after any
                    // edit to its contents.
                    MemoryStream content = new MemoryStream();
                    BinaryWriter inner = new BinaryWriter(content, Encoding.Unicode);
                    // The label's length as one byte, then its UTF-16 characters, mirroring
                    // ReadBlock.
                    inner.Write((byte)token.Label.Length);
                    inner.Write(token.Label.ToCharArray());
                    Write(inner, token);
                    writer.Write(token.Id);
                    // This length covers the label and contents only, not the 8 bytes of id and
                    // length.
                    writer.Write((uint)content.Length);
                    writer.Write(content.ToArray());
                }
                else if (value.Val is string)
                {
                    writer.Write((ushort)value.ToString().Length);
                    writer.Write(value.ToString().ToCharArray());
                }
                else if (value.Val is byte[])
                {
                    // Unknown blocks already hold their own id and length.
                    writer.Write((byte[])value.Val);
                }
                else if (value.Val is float)
                {
                    writer.Write((float)value.Val);
                }
                else
                {
                    // uint32 and int32 alike: four bytes of the same bits.
                    writer.Write(value.ToUInt());
                }
            }
        }
    }
}
