// The token classes, each at the namespace path of its parents in a file of its type letter.

namespace GALDARA.MSTS.Tokens.F
{
    /// <summary>
    /// The global tsection.dat.
    /// </summary>
    public class File : TokenFile
    {
    }
}

namespace GALDARA.MSTS.Tokens.F.File_
{
    /// <summary>
    /// A token whose first value, the id limit, answers to "limit".
    /// </summary>
    public class LimitToken : ArrayToken
    {
        public override void Add(Value value)
        {
            if (Count == 0)
            {
                value.Name = "limit";
            }
            base.Add(value);
        }
    }

    public class TrackSections : LimitToken
    {
    }

    public class TrackShapes : LimitToken
    {
    }
}

namespace GALDARA.MSTS.Tokens.F.File_.TrackSections_
{
    public class TrackSection : ArrayToken
    {
    }
}

namespace GALDARA.MSTS.Tokens.F.File_.TrackShapes_
{
    public class TrackShape : ArrayToken
    {
        /// <summary>
        /// The track shape id.
        /// </summary>
        public uint Key
        {
            get { return this[0].ToUInt(); }
        }
    }
}

namespace GALDARA.MSTS.Tokens.r
{
    /// <summary>
    /// A route's .trk file.
    /// </summary>
    public class File : TokenFile
    {
    }
}

namespace GALDARA.MSTS.Tokens.T.File_.TrackDB_
{
    public class TrackNodes : ArrayToken
    {
    }
}

namespace GALDARA.MSTS.Tokens.T.File_.TrackDB_.TrackNodes_
{
    public class TrackNode : ArrayToken
    {
    }
}

namespace GALDARA.MSTS.Tokens.T.File_.TrackDB_.TrackNodes_.TrackNode_
{
    public class TrVectorNode : ArrayToken
    {
    }
}

namespace GALDARA.MSTS.Tokens.T.File_.TrackDB_.TrackNodes_.TrackNode_.TrVectorNode_
{
    using TrVectorSections_;

    /// <summary>
    /// A count, then the sections, 16 values each.
    /// </summary>
    public class TrVectorSections : ArrayToken
    {
        public override void Add(Value value)
        {
            if (Count == 0)
            {
                base.Add(value);
                return;
            }
            TrVectorSection section = this[Count - 1] as TrVectorSection;
            if (section == null || section.Count == 16)
            {
                section = new TrVectorSection();
                base.Add(section);
            }
            section.Add(value);
        }
    }
}

namespace GALDARA.MSTS.Tokens.T.File_.TrackDB_.TrackNodes_.TrackNode_.TrVectorNode_.TrVectorSections_
{
    /// <summary>
    /// The 16 values of one section, the first two being its track section and track shape ids.
    /// </summary>
    public class TrVectorSection : ValueList
    {
    }
}
