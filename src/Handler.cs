using System;
using System.Collections;
using System.ComponentModel.Design.Serialization;
using System.Windows.Forms;

using GALDARA.MSTS.Tokens;
using GALDARA.MSTS.Tokens.F;
using GALDARA.MSTS.Tokens.F.File_;
using GALDARA.MSTS.Tokens.F.File_.TrackSections_;
using GALDARA.MSTS.Tokens.F.File_.TrackShapes_;

namespace GALDARA.MSTS.Horace
{
    /// <summary>
    /// Handles most of the interaction with the tokens.
    /// </summary>
    internal class Handler
    {
        private HoraceForm form;

        // The tsection.dat file.
        private File tsection;

        // The route.trk file.
        private Tokens.r.File route;

        // Here are stored trackshapes with their indices
        // (to produce sorted output).
        private SortedList shapes;

        // Here trackshapes names are stored (for replacing).
        private Hashtable shapeNames;

        private uint sectionLimit = 0;
        private uint shapeLimit = 0;
        private uint sectionOld = UInt32.MaxValue;
        private uint shapeOld = UInt32.MaxValue;

        private string routeFolder;

        internal Handler(HoraceForm form)
        {
            this.form = form;
        }

        /// <summary>
        /// Opens & processes tsection.dat file.
        /// </summary>
        internal void OpenTSection(string filename)
        {
            shapes = new SortedList();
            shapeNames = new Hashtable();

            // Read the tsection.
            try
            {
                tsection = (File)TokenFile.ReadFile(filename);

                // The filename is the last bit.
                form.labelTSection.Text = filename.Substring(
                    filename.LastIndexOf('\\') + 1);

                // Look for a build number.
                if (tsection[0] is CommentToken)
                {
                    string s = tsection[0].ToString();
                    // Only a leading comment starting with "Build " replaces the file name in the
                    // label.
                    if (s.StartsWith("Build "))
                    {
                        form.labelTSection.Text = s.Replace("\"", "");
                    }
                }

                // Get the section limits.
                Tokens.F.File_.TrackSections sections =
                    (Tokens.F.File_.TrackSections)tsection["TrackSections"];
                sectionLimit = sections["limit"].ToUInt();
                // This local hides the shapes field, which is why the list below is reached
                // through this.
                Tokens.F.File_.TrackShapes shapes =
                    (Tokens.F.File_.TrackShapes)tsection["TrackShapes"];
                shapeLimit = shapes["limit"].ToUInt();

                // Build the list.
                form.statusBar.Visible = false;
                form.progressBar.Visible = true;
                form.progressBar.Maximum = shapes.Count;
                form.progressBar.Value = 0;
                foreach (Value token in shapes)
                {
                    form.progressBar.PerformStep();
                    if (token is TrackShape)
                    {
                        TrackShape shape = (TrackShape)token;
                        Value val = shape["FileName"];
                        if (val != null)
                        {
                            try
                            {
                                // SortedList.Add throws on a duplicate file name; the catch skips
                                // it, so the first shape with that name keeps its key.
                                this.shapes.Add(
                                    val.ToString(),
                                    shape.Key);
                            }
                            catch {}
                        }
                    }
                }

                // Done.
                form.statusBar.Text = "";

            }
            catch (Exception e)
            {
                // On any read failure the shape list is emptied, so the combos below are cleared
                // rather than left with stale names.
                tsection = null;
                form.labelTSection.Text = "Select tsection.dat";
                this.shapes = new SortedList();
                form.statusBar.Text = e.Message;
            }

            // Sort the shapenames.
            int index = 0;
            IList ar = this.shapes.GetKeyList();
            foreach (string shape in ar)
            {
                try
                {
                    // index++ runs before Add can throw on a case-only duplicate, so each index
                    // still matches that name's position in the sorted key list and the combos.
                    shapeNames.Add(shape.ToLower(), index++);
                }
                catch {}
            }

            form.statusBar.Visible = true;
            form.progressBar.Visible = false;

            // Update combos.
            form.comboSection1.DataSource = new ArrayList(ar);
            // Each combo gets its own copy, so bound combos don't share a currency manager and
            // change selection together.
            form.comboSection2.DataSource = new ArrayList(ar);
            form.comboSection3.DataSource = new ArrayList(ar);
            form.comboSection4.DataSource = new ArrayList(ar);
            form.comboSection5.DataSource = new ArrayList(ar);

        }

        /// <summary>
        /// Opens route.trk file.
        /// </summary>
        /// <param name="filename">The route.trk file.</param>
        internal void OpenRoute(string filename)
        {
            form.textOut.Text = "";

            // Get routefile.
            try
            {
                route = (Tokens.r.File)TokenFile.ReadFile(filename);
                ArrayToken array = (ArrayToken)route[0];
                form.labelRoute.Text =
                    array["Name"].ToString().Replace("\"", "");
                // A path with no backslash makes Substring throw, which also resets the label and
                // clears routeFolder.
                routeFolder =
                    filename.Substring(0, filename.LastIndexOf('\\'));
            }
            catch
            {
                form.labelRoute.Text = "Select route";
                routeFolder = null;
            }

        }

        /// <summary>
        /// Analyzes the routes tdb-file and changes it if applicable.
        /// </summary>
        private void ProcessTDB(bool save)
        {
            // Requires a route loaded by OpenRoute; its first token must be an ArrayToken.
            ArrayToken routeArray = (ArrayToken)route[0];

            // Get the name of the tdb-file.
            string filename =
                routeArray["FileName"].ToString().Replace("\"", "")
                + ".tdb";

            form.textOut.AppendText("\r\n\r\nChecking " + filename);
            // The tdb name is taken relative to the folder of the opened route file.
            filename = routeFolder + "\\" + filename;

            // Open the file.
            TokenFile file = TokenFile.ReadFile(filename);
            Tokens.T.File_.TrackDB_.TrackNodes nodes =
                (Tokens.T.File_.TrackDB_.TrackNodes)
                ((ValueList)file[0])[1];
            // Unsigned subtraction wraps, and the cast to int turns it back into a signed shift.
            // For example, 42000 - 40000 gives 2000, while 40000 - 42000 gives -2000.
            int sectionDelta = (int)(sectionLimit - sectionOld);
            int shapeDelta = (int)(shapeLimit - shapeOld);

            // Go through all nodes.
            int count = 0;
            for (int i = 1; i < nodes.Count; i++)
            {
                Tokens.T.File_.TrackDB_.TrackNodes_.TrackNode node =
                    (Tokens.T.File_.TrackDB_.TrackNodes_.TrackNode)nodes[i];
                Tokens.T.File_.TrackDB_.TrackNodes_.TrackNode_.TrVectorNode
                    vNode = (Tokens.T.File_.TrackDB_.TrackNodes_.TrackNode_.TrVectorNode)
                    node["TrVectorNode"];
                if (vNode != null)
                {
                    Tokens.T.File_.TrackDB_.TrackNodes_.TrackNode_.TrVectorNode_.TrVectorSections
                        sections = (Tokens.T.File_.TrackDB_.TrackNodes_.TrackNode_.TrVectorNode_.TrVectorSections)
                        vNode["TrVectorSections"];
                    for (int j = 1; j < sections.Count; j++)
                    {
                        Tokens.T.File_.TrackDB_.TrackNodes_.TrackNode_.TrVectorNode_.TrVectorSections_.TrVectorSection
                            section = (Tokens.T.File_.TrackDB_.TrackNodes_.TrackNode_.TrVectorNode_.TrVectorSections_.TrVectorSection)
                            sections[j];

                        // Now update the indices.
                        Value val1 = (Value)section[0];
                        Value val2 = (Value)section[1];
                        // Both indices are shifted together when either one is at or above its old
                        // limit. With sectionOld still at UInt32.MaxValue, almost no index
                        // qualifies.
                        if (val1.ToUInt() >= sectionOld ||
                            val2.ToUInt() >= shapeOld)
                        {
                            // The uint plus int sum is computed as long, then cast back. For
                            // example, 40005 with a delta of 2000 becomes 42005.
                            val1.Val = (uint)(val1.ToUInt() + sectionDelta);
                            val2.Val = (uint)(val2.ToUInt() + shapeDelta);
                            count++;
                        }
                    }
                }
            }

            // Done.
            if (count > 0)
            {
                form.textOut.AppendText("\r\n"
                    + count
                    + " TDB changes.");
                // With save false this is only a count. The file is written only when something
                // changed.
                if (save)
                {
                    file.WriteFile(filename);
                }
            }
            else
            {
                form.textOut.AppendText("\r\nNo TDB changes.");
            }

        }


    }
}
