/*
 * xUnit tests that drive HoraceForm as a user would. Each test copies the data folder beside the
 * test assembly into a fresh temporary folder and takes the form's private handler by reflection.
 * It opens files through the handler, clicks menu items, then checks the form's text and rereads
 * the changed files with TokenFile. Check is expected to report without writing, Update to rewrite
 * world files and the TDB, and WriteKeepsEveryToken checks that TokenFile writes back the words it
 * read. The helpers reach private form fields by name, so renaming a field breaks these tests.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using GALDARA.MSTS.Tokens;
using Xunit;

namespace GALDARA.MSTS.Horace.Tests
{
    /// <summary>
    /// Each test works on its own copy of tests/data (a tsection.dat with the limits 40000 and
    /// three shapes, and a route whose dynamic ids start at 38000 and 38002), through the form
    /// and its handler as Main joins them.
    /// </summary>
    public class HoraceTests : IDisposable
    {
        /// <summary>
        /// A random name under the temp folder; xUnit makes a new instance for each test, so no two
        /// tests share files.
        /// </summary>
        private string folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
        private HoraceForm form = new HoraceForm();
        private Handler handler;

        public HoraceTests()
        {
            Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data"), folder);
            // Read from the form's private field named handler, so the form must have set it by
            // the end of its constructor.
            handler = (Handler)Field("handler");
        }

        public void Dispose()
        {
            // The form is disposed before its files are deleted.
            form.Dispose();
            Directory.Delete(folder, true);
        }

        [Fact]
        public void OpenTSectionFillsLabelAndCombos()
        {
            handler.OpenTSection(Data("tsection.dat"));
            Assert.Equal("Build 00038", form.labelTSection.Text);
            Assert.Equal(new[] { "A1t10mStrt.s", "A1t50mStrt.s", "A2t10mStrt.s" },
                form.comboSection5.Items.Cast<object>().Select(o => o.ToString()).ToArray());

            // Opening a .trk as tsection.dat must reset the label and combos and leave a message
            // in the status bar.
            handler.OpenTSection(Data("route", "myroute.trk"));
            Assert.Equal("Select tsection.dat", form.labelTSection.Text);
            Assert.NotEqual("", form.statusBar.Text);
            Assert.Empty(form.comboSection1.Items);
        }

        [Fact]
        public void OpenRouteShowsName()
        {
            handler.OpenRoute(Data("route", "myroute.trk"));
            Assert.Equal("My route", form.labelRoute.Text);

            // Likewise, a tsection.dat given as a route resets the route label.
            handler.OpenRoute(Data("tsection.dat"));
            Assert.Equal("Select route", form.labelRoute.Text);
        }

        [Fact]
        public void CheckReportsAndWritesNothing()
        {
            Click("menuCheck");
            Assert.Equal("Open tsection.dat and route.trk first.", form.statusBar.Text);

            // Both files are read before Check, so the byte comparisons below prove that Check
            // changed nothing on disk.
            byte[] world = System.IO.File.ReadAllBytes(World());
            byte[] tdb = System.IO.File.ReadAllBytes(Data("route", "myroute.tdb"));
            OpenBoth();
            Click("menuCheck");
            Assert.Contains("Dyntrack: 3 ids moved", form.textOut.Text);
            Assert.Contains("1 TDB changes.", form.textOut.Text);
            Assert.Equal(world, System.IO.File.ReadAllBytes(World()));
            Assert.Equal(tdb, System.IO.File.ReadAllBytes(Data("route", "myroute.tdb")));
        }

        [Fact]
        public void UpdateStaticRenamesAndReplacesShapes()
        {
            OpenBoth();
            // Only static updates run; the Dyntrack SectionIdx still at 38002 at the end shows the
            // dynamic ids were left alone.
            form.checkDynamic.Checked = false;
            form.checkStatic.Checked = true;
            form.textSection1.Text = "OldShape.s";
            // Index 2 is the third shape, A2t10mStrt.s, so the second TrackObj is expected to read
            // A2t10mStrt.s with SectionIdx 3.
            form.comboSection1.SelectedIndex = 2;
            Click("menuUpdate");

            Assert.Contains("Not in tsection.dat: Unknown.s", form.textOut.Text);
            Assert.Contains("2 changes in 1 world files.", form.textOut.Text);
            ValueList[] objs = Tokens(World(), "TrackObj");
            Assert.Equal("A1t10mStrt.s 1", Shape(objs[0]));
            Assert.Equal("A2t10mStrt.s 3", Shape(objs[1]));
            // The unknown shape keeps its quotes because text values are stored as written.
            Assert.Equal("\"Unknown.s\" 9", Shape(objs[2]));
            Assert.Equal("38002", Tokens(World(), "Dyntrack")[0]["SectionIdx"].ToString());
        }

        [Fact]
        public void UpdateDynamicMovesIdsInWorldAndTdb()
        {
            OpenBoth();
            Click("menuUpdate");

            ValueList dyn = Tokens(World(), "Dyntrack")[0];
            Assert.Equal("40000", dyn["SectionIdx"].ToString());
            ValueList sections = (ValueList)dyn["TrackSections"];
            // s[1] is the second value of each TrackSection; the unused one stays 4294967295.
            Assert.Equal(new[] { "40000", "40001", "4294967295" },
                sections.Cast<ValueList>().Select(s => s[1].ToString()).ToArray());
            ValueList vector = (ValueList)Tokens(Data("route", "myroute.tdb"), "TrVectorSections")[0];
            // vector[0] is the count, so vector[1] is the first 16-value section, and its first
            // two values, the track section and shape ids, both move to 40000.
            Assert.Equal("40000 40000", vector[1].ToString().Substring(0, 11));
            // The second section is expected to keep its ids 1 and 37.
            Assert.Equal("1 37 ", vector[2].ToString().Substring(0, 5));

            // The ids now start at the limits: nothing more to do.
            Click("menuCheck");
            Assert.Contains("0 changes in 1 world files.", form.textOut.Text);
            Assert.Contains("No TDB changes.", form.textOut.Text);
        }

        /// <summary>
        /// w-000002+000001.w is a compressed binary world file, made once with a short script: a
        /// TrackObj of OldTrack.s with SectionIdx 37, a Dyntrack whose sections are 38000,
        /// 38001 and unused and whose SectionIdx is 38002, and a block of another kind (id 0x0A).
        /// </summary>
        [Fact]
        public void UpdateBinaryWorldFile()
        {
            string binary = Data("route", "world", "w-000002+000001.w");
            // Moved into route/world so that the update handles it alongside the text world file.
            System.IO.File.Move(Data("w-000002+000001.w"), binary);
            // The third block in Tr_Worldfile, the unknown one, which ReadBlock keeps as a byte[]
            // value.
            object other = ((ValueList)TokenFile.ReadFile(binary)[0])[2].Val;
            OpenBoth();
            form.checkStatic.Checked = true;
            // Upper case, unlike OldTrack.s in the file, so the test expects shape names to match
            // regardless of case.
            form.textSection1.Text = "OLDTRACK.S";
            form.comboSection1.SelectedIndex = 2;
            Click("menuUpdate");

            Assert.Equal("A2t10mStrt.s 3", Shape(Tokens(binary, "TrackObj")[0]));
            ValueList dyn = Tokens(binary, "Dyntrack")[0];
            Assert.Equal("40000", dyn["SectionIdx"].ToString());
            Assert.Equal(new[] { "40000", "40001", "4294967295" },
                Tokens(binary, "TrackSection").Select(s => s[1].ToUInt().ToString()).ToArray());
            Assert.Equal(other, ((ValueList)TokenFile.ReadFile(binary)[0])[2].Val);
            // The file must stay compressed.
            Assert.Equal("SIMISA@F", System.Text.Encoding.ASCII.GetString(
                System.IO.File.ReadAllBytes(binary), 0, 8));
        }

        [Fact]
        public void OptionRules()
        {
            // Turning static on enables the sections group and disables and clears the TDB option;
            // with static off, the TDB option follows the dynamic option and stays unticked.
            form.checkStatic.Checked = true;
            Assert.True(((GroupBox)Field("groupSections")).Enabled);
            Assert.False(form.checkTDB.Enabled);
            Assert.False(form.checkTDB.Checked);

            form.checkStatic.Checked = false;
            Assert.True(form.checkTDB.Enabled);
            Assert.False(form.checkTDB.Checked);

            form.checkDynamic.Checked = false;
            Assert.False(form.checkTDB.Enabled);
        }

        [Fact]
        public void AboutShowsVersionAndPicture()
        {
            using (AboutForm about = new AboutForm())
            {
                Assert.Equal("About Horace " + Application.ProductVersion, about.Text);
                Assert.NotNull(((PictureBox)about.Controls[0]).Image);
            }
        }

        [Fact]
        public void WriteKeepsEveryToken()
        {
            // World() is an absolute path, which Path.Combine in Data returns unchanged.
            foreach (string name in new[] { "tsection.dat", "route/myroute.tdb", World() })
            {
                string file = Data(name);
                string before = Words(file);
                // Each file is written twice from a fresh read, so both a first write and a
                // rewrite of written output must keep the same words.
                TokenFile.ReadFile(file).WriteFile(file);
                Assert.Equal(before, Words(file));
                TokenFile.ReadFile(file).WriteFile(file);
                Assert.Equal(before, Words(file));
            }
        }

        private void OpenBoth()
        {
            handler.OpenTSection(Data("tsection.dat"));
            handler.OpenRoute(Data("route", "myroute.trk"));
        }

        private object Field(string name)
        {
            // NonPublic and Instance find the form's private fields by name.
            return typeof(HoraceForm).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance)
                .GetValue(form);
        }

        private void Click(string menu)
        {
            ((MenuItem)Field(menu)).PerformClick();
        }

        private string Data(params string[] names)
        {
            return Path.Combine(folder, Path.Combine(names));
        }

        private string World()
        {
            return Data("route", "world", "w-000001+000001.w");
        }

        private static string Shape(ValueList obj)
        {
            // ToString of a token joins its values with spaces, giving for example A1t10mStrt.s 1.
            return obj["FileName"] + " " + obj["SectionIdx"];
        }

        /// <summary>
        /// The tokens of that name anywhere in the file.
        /// </summary>
        private static ValueList[] Tokens(string file, string name)
        {
            // Rereads the file from disk on each call, so assertions see what Update wrote.
            return Descendants(TokenFile.ReadFile(file)).Where(v => v.Name == name).ToArray();
        }

        /// <summary>
        /// Depth-first with parents before children; it also yields unnamed lists such as
        /// TrVectorSection, which the name filter drops.
        /// </summary>
        private static System.Collections.Generic.IEnumerable<ValueList> Descendants(ValueList list)
        {
            foreach (Value value in list)
            {
                if (value is ValueList)
                {
                    yield return (ValueList)value;
                    foreach (ValueList child in Descendants((ValueList)value))
                    {
                        yield return child;
                    }
                }
            }
        }

        /// <summary>
        /// The words and brackets of a unicode file, white space folded.
        /// </summary>
        private static string Words(string file)
        {
            // Spacing out the brackets makes A(B and A ( B give the same words; ReadAllText
            // honours the Unicode byte-order mark.
            string text = System.IO.File.ReadAllText(file).Replace("(", " ( ").Replace(")", " ) ");
            // A null separator splits on any white space.
            return String.Join(" ", text.Split((char[])null, StringSplitOptions.RemoveEmptyEntries));
        }

        private static void Copy(string from, string to)
        {
            Directory.CreateDirectory(to);
            foreach (string file in Directory.GetFiles(from))
            {
                System.IO.File.Copy(file, Path.Combine(to, Path.GetFileName(file)));
            }
            foreach (string dir in Directory.GetDirectories(from))
            {
                Copy(dir, Path.Combine(to, Path.GetFileName(dir)));
            }
        }
    }
}
