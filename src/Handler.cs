/*
 * Loads a track section file and a route file into memory, then checks or rewrites the route's
 * world files and its track database against that section file. OpenTSection reads the section and
 * shape limits and builds a sorted table of shape file names with their indices, which also fills
 * the five replacement combos. OpenRoute records the route's token tree and folder. ProcessRoute
 * needs both loaded; it first finds the lowest dynamic track ids, then walks each world file once,
 * renaming and reindexing static track objects and shifting dynamic ids by the distance to the
 * limits. ProcessTDB then applies the same shift to the track database, and every file is written
 * only when saving and something changed.
 */
using System;
using System.Collections;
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
        /// <summary>
        /// Owning form; every label, combo, checkbox, progress bar and output box used here is read
        /// or set through it.
        /// </summary>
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

        /// <summary>
        /// Both limits come from the "limit" entries of TrackSections and TrackShapes, and are the
        /// ids the lowest dynamic ids are moved to.
        /// </summary>
        private uint sectionLimit = 0;
        private uint shapeLimit = 0;
        /// <summary>
        /// Lowest dynamic section and shape ids found in the world files; UInt32.MaxValue means no
        /// id is moved.
        /// </summary>
        private uint sectionOld = UInt32.MaxValue;
        private uint shapeOld = UInt32.MaxValue;

        /// <summary>
        /// Folder holding route.trk; it is null when no route opened, which makes ProcessRoute
        /// refuse to run.
        /// </summary>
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
            // Fresh collections on every open, so names from an earlier section file never mix
            // with the new ones.
            shapes = new SortedList();
            shapeNames = new Hashtable();

            // Read the tsection.
            try
            {
                tsection = (File)TokenFile.ReadFile(filename);

                // The filename is the last bit.
                form.labelTSection.Text = filename.Substring(
                    filename.LastIndexOf(System.IO.Path.DirectorySeparatorChar) + 1);

                // Look for a build number.
                if (tsection[0] is CommentToken)
                {
                    // A leading comment starting with "Build " replaces the filename in the label
                    // with the build text, minus its quotes.
                    string s = tsection[0].ToString();
                    if (s.StartsWith("Build "))
                    {
                        form.labelTSection.Text = s.Replace("\"", "");
                    }
                }

                // Get the section limits.
                Tokens.F.File_.TrackSections sections =
                    (Tokens.F.File_.TrackSections)tsection["TrackSections"];
                sectionLimit = sections["limit"].ToUInt();
                // This local shadows the field of the same name, so the loop below walks the
                // TrackShapes token while entries go into this.shapes.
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
                                // SortedList keeps names in key order, so a shape's position is
                                // its index in the name list; a duplicate name makes Add throw and
                                // the empty catch keeps the first shape.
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
                // On any failure the shape list is emptied, so the name table and the combos below
                // end up empty too, and the error shows in the status bar.
                tsection = null;
                form.labelTSection.Text = "Select tsection.dat";
                this.shapes = new SortedList();
                form.statusBar.Text = e.Message;
            }

            // Sort the shapenames.
            int index = 0;
            // The key list is in sorted order, so the index stored for each name equals its
            // position in this.shapes and in each combo; for keys "a.s" and "b.s" this gives 0 and
            // 1.
            IList names = this.shapes.GetKeyList();
            foreach (string shape in names)
            {
                try
                {
                    // index++ is evaluated before Add, so when two names differ only in case the
                    // second Add throws but the counter still advances, keeping later indices
                    // aligned with positions.
                    shapeNames.Add(shape.ToLower(), index++);
                }
                catch {}
            }

            form.statusBar.Visible = true;
            form.progressBar.Visible = false;

            // Update combos.
            form.comboSection1.DataSource = new ArrayList(names);
            form.comboSection2.DataSource = new ArrayList(names);
            form.comboSection3.DataSource = new ArrayList(names);
            form.comboSection4.DataSource = new ArrayList(names);
            form.comboSection5.DataSource = new ArrayList(names);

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
                // A path with no directory separator makes Substring throw, which also resets the
                // label and clears routeFolder.
                routeFolder = filename.Substring(
                    0, filename.LastIndexOf(System.IO.Path.DirectorySeparatorChar));
            }
            catch
            {
                form.labelRoute.Text = "Select route";
                routeFolder = null;
            }

        }

        /// <summary>
        /// Checks the route's world files (and tdb) against tsection.dat, and with save true
        /// writes the changes.
        /// </summary>
        internal void ProcessRoute(bool save)
        {
            if (tsection == null || routeFolder == null)
            {
                form.statusBar.Text = "Open tsection.dat and route.trk first.";
                return;
            }
            form.textOut.Text = "";
            form.statusBar.Text = "";
            // Reset every run so lowest ids from a previous run or route do not carry over.
            sectionOld = UInt32.MaxValue;
            shapeOld = UInt32.MaxValue;

            try
            {
                // Replacements: a shape name now in the route maps to the index of a combo.
                Hashtable replace = new Hashtable();
                TextBox[] texts = { form.textSection1, form.textSection2,
                    form.textSection3, form.textSection4, form.textSection5 };
                ComboBox[] combos = { form.comboSection1, form.comboSection2,
                    form.comboSection3, form.comboSection4, form.comboSection5 };
                for (int i = 0; i < texts.Length; i++)
                {
                    if (texts[i].Text != "")
                    {
                        // Maps the lower-cased typed name to the chosen combo position; a later
                        // box with the same text overwrites an earlier one.
                        replace[texts[i].Text.ToLower()] = combos[i].SelectedIndex;
                    }
                }

                // Only files matching *.w in the route's world subfolder are processed; a missing
                // folder throws and ends the run in the catch below.
                string[] filenames = System.IO.Directory.GetFiles(routeFolder + "\\world", "*.w");

                // Find the lowest dynamic ids first.
                if (form.checkDynamic.Checked)
                {
                    // First pass over all world files, so one shift is computed for the whole
                    // route before any file changes.
                    foreach (string filename in filenames)
                    {
                        TokenFile file = TokenFile.ReadFile(filename);
                        foreach (ArrayToken dyn in Children(file, "Dyntrack"))
                        {
                            Value sections = dyn["TrackSections"];
                            foreach (ArrayToken section in Children(sections, "TrackSection"))
                            {
                                uint id = section[1].ToUInt();
                                // UInt32.MaxValue entries are skipped so they cannot become the
                                // lowest id.
                                if (id != UInt32.MaxValue && id < sectionOld)
                                {
                                    sectionOld = id;
                                }
                            }
                            shapeOld = Math.Min(shapeOld, dyn["SectionIdx"].ToUInt());
                        }
                    }
                    // Ids that already start at the limits need no change.
                    if (sectionOld == sectionLimit && shapeOld == shapeLimit)
                    {
                        sectionOld = UInt32.MaxValue;
                        shapeOld = UInt32.MaxValue;
                    }
                }
                // The unsigned difference cast to int gives the shift: limit 40000 and lowest
                // 30000 give 10000, so 30005 becomes 40005; limit 30000 and lowest 40000 wrap to
                // -10000, moving ids down.
                int sectionDelta = (int)(sectionLimit - sectionOld);
                int shapeDelta = (int)(shapeLimit - shapeOld);

                int total = 0;
                foreach (string filename in filenames)
                {
                    TokenFile file = TokenFile.ReadFile(filename);
                    string report = "";
                    int count = 0;

                    if (form.checkStatic.Checked)
                    {
                        // Static objects are looked up first in the replacement map, then by name;
                        // either lookup yields a position in this.shapes whose key and value give
                        // the new name and index.
                        foreach (ArrayToken obj in Children(file, "TrackObj"))
                        {
                            Value fileName = ((ValueList)obj["FileName"])[0];
                            Value sectionIdx = ((ValueList)obj["SectionIdx"])[0];
                            string name = fileName.ToString().Replace("\"", "");
                            object index = replace[name.ToLower()];
                            if (index == null)
                            {
                                index = shapeNames[name.ToLower()];
                            }
                            if (index == null)
                            {
                                // Unknown names are only reported; the object is left unchanged
                                // and not counted.
                                report += "\r\n  Not in tsection.dat: " + name;
                                continue;
                            }
                            string newName = (string)shapes.GetKey((int)index);
                            uint newIdx = (uint)shapes.GetByIndex((int)index);
                            if (name != newName || sectionIdx.ToUInt() != newIdx)
                            {
                                report += "\r\n  " + name + " (" + sectionIdx + ") > "
                                    + newName + " (" + newIdx + ")";
                                // Tokens are changed in place, so the file object written below
                                // already holds the new name and index.
                                fileName.Val = newName;
                                sectionIdx.Val = newIdx;
                                count++;
                            }
                        }
                    }

                    // With both old values at UInt32.MaxValue (Dynamic unticked, or ids already
                    // at the limits) no id moves.
                    foreach (ArrayToken dyn in Children(file, "Dyntrack"))
                    {
                        // Each dyntrack adds one to count however many ids moved; the report line
                        // gives the id count.
                        int moved = 0;
                        Value sections = dyn["TrackSections"];
                        foreach (ArrayToken section in Children(sections, "TrackSection"))
                        {
                            Value id = section[1];
                            if (id.ToUInt() >= sectionOld && id.ToUInt() != UInt32.MaxValue)
                            {
                                id.Val = (uint)(id.ToUInt() + sectionDelta);
                                moved++;
                            }
                        }
                        Value shapeIdx = ((ValueList)dyn["SectionIdx"])[0];
                        if (shapeIdx.ToUInt() >= shapeOld)
                        {
                            shapeIdx.Val = (uint)(shapeIdx.ToUInt() + shapeDelta);
                            moved++;
                        }
                        if (moved > 0)
                        {
                            report += "\r\n  Dyntrack: " + moved + " ids moved";
                            count++;
                        }
                    }

                    // Files with nothing to report produce no output line.
                    if (report != "")
                    {
                        form.textOut.AppendText("\r\n"
                            + System.IO.Path.GetFileName(filename) + report);
                    }
                    // With save false this is only a check; files are rewritten only when saving
                    // and at least one change was counted.
                    if (save && count > 0)
                    {
                        file.WriteFile(filename);
                    }
                    // The total counts changed track objects plus changed dyntracks across all
                    // world files.
                    total += count;
                }
                form.textOut.AppendText("\r\n" + total + " changes in "
                    + filenames.Length + " world files.");

                // Runs after the world files so the track database gets the same lowest ids and
                // shifts found in this run.
                if (form.checkTDB.Checked)
                {
                    ProcessTDB(save);
                }
            }
            catch (Exception e)
            {
                // Any exception stops the run; world files already written by then stay written.
                form.statusBar.Text = e.Message;
            }
        }

        /// <summary>
        /// The tokens of that name in the world file's Tr_Worldfile, or in a token.
        /// </summary>
        private static ArrayList Children(Value parent, string name)
        {
            // Given a whole world file, the search descends into its Tr_Worldfile token first;
            // names match ignoring case, so "DynTrack" and "Dyntrack" both count.
            ArrayList tokens = new ArrayList();
            if (parent is TokenFile)
            {
                parent = ((TokenFile)parent)["Tr_Worldfile"];
            }
            // The cast throws if the parent is not a list, which ProcessRoute's catch reports.
            foreach (Value value in (ValueList)parent)
            {
                if (String.Compare(value.Name, name, true) == 0)
                {
                    tokens.Add(value);
                }
            }
            return tokens;
        }

        /// <summary>
        /// Analyzes the routes tdb-file and changes it if applicable.
        /// </summary>
        private void ProcessTDB(bool save)
        {
            // The database name is the route's FileName entry without quotes plus ".tdb", looked
            // up in the route folder.
            ArrayToken routeArray = (ArrayToken)route[0];

            // Get the name of the tdb-file.
            string filename =
                routeArray["FileName"].ToString().Replace("\"", "")
                + ".tdb";

            form.textOut.AppendText("\r\n\r\nChecking " + filename);
            filename = routeFolder + "\\" + filename;

            // Open the file.
            TokenFile file = TokenFile.ReadFile(filename);
            // The node list is taken as the second child of the file's first token.
            Tokens.T.File_.TrackDB_.TrackNodes nodes =
                (Tokens.T.File_.TrackDB_.TrackNodes)
                ((ValueList)file[0])[1];
            int sectionDelta = (int)(sectionLimit - sectionOld);
            int shapeDelta = (int)(shapeLimit - shapeOld);

            // Go through all nodes.
            int count = 0;
            // Entries start at position 1 here and at the section loop below; position 0 is never
            // treated as a node or section.
            for (int i = 1; i < nodes.Count; i++)
            {
                Tokens.T.File_.TrackDB_.TrackNodes_.TrackNode node =
                    (Tokens.T.File_.TrackDB_.TrackNodes_.TrackNode)nodes[i];
                Tokens.T.File_.TrackDB_.TrackNodes_.TrackNode_.TrVectorNode
                    vNode = (Tokens.T.File_.TrackDB_.TrackNodes_.TrackNode_.TrVectorNode)
                    node["TrVectorNode"];
                // Nodes without a TrVectorNode carry no section ids and are skipped.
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
                        Value sectionId = section[0];
                        Value shapeId = section[1];
                        // If either id is at or above its lowest value, both ids get their own
                        // shift; with lows 30000 and limits 40000, section 30010 with shape 30010
                        // becomes 40010 and 40010.
                        if (sectionId.ToUInt() >= sectionOld ||
                            shapeId.ToUInt() >= shapeOld)
                        {
                            sectionId.Val = (uint)(sectionId.ToUInt() + sectionDelta);
                            shapeId.Val = (uint)(shapeId.ToUInt() + shapeDelta);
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
