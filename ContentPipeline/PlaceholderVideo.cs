// Content-builder extension (placeholder videos): a video's size and length, for the game's Video stand-in, which shows a blank frame.
using System.Globalization;
using System.IO;
using Microsoft.Xna.Framework.Content.Pipeline;
using Microsoft.Xna.Framework.Content.Pipeline.Serialization.Compiler;

namespace BHContentPipeline
{
    /// <summary>A video's frame size and length; read at runtime by the game's Video stand-in.</summary>
    public class PlaceholderVideoContent
    {
        /// <summary>
        /// Width and height are in pixels; a file must give both above zero or the import fails.
        /// </summary>
        public int Width;
        public int Height;
        public float DurationSeconds;
    }

    /// <summary>Reads "width 1280", "height 720", "seconds 5.5" lines.</summary>
    [ContentImporter(".bhvideo", DisplayName = "Placeholder Video Importer - BH", DefaultProcessor = "PassThroughProcessor")]
    public class PlaceholderVideoImporter : ContentImporter<PlaceholderVideoContent>
    {
        public override PlaceholderVideoContent Import(string filename, ContentImporterContext context)
        {
            var video = new PlaceholderVideoContent();
            foreach (string raw in File.ReadAllLines(filename))
            {
                // Splits on spaces only and drops empty parts, so a blank line gives no parts and
                // is skipped; a tab stays inside a part, so "width\t1280" is one part and is
                // rejected.
                string[] parts = raw.Split(' ', System.StringSplitOptions.RemoveEmptyEntries);
                if (parts.Length == 0)
                    continue;
                // Any line without exactly two parts is routed to the default case through the
                // empty key, so "width 1280 px" is rejected just as an unknown keyword is.
                switch (parts.Length == 2 ? parts[0] : "")
                {
                    // A repeated keyword overwrites the earlier value, so the last such line wins.
                    case "width": video.Width = int.Parse(parts[1], CultureInfo.InvariantCulture); break;
                    case "height": video.Height = int.Parse(parts[1], CultureInfo.InvariantCulture); break;
                    // The invariant culture expects a dot, so "seconds 5.5" gives 5.5 whatever the
                    // build machine's locale.
                    case "seconds": video.DurationSeconds = float.Parse(parts[1], CultureInfo.InvariantCulture); break;
                    default: throw new InvalidContentException("Expected width/height/seconds lines but got: " + raw);
                }
            }
            // Runs after every line is read, so a missing line leaves its field at zero and fails
            // here; "seconds 0" or a negative width fails the same way.
            if (video.Width <= 0 || video.Height <= 0 || video.DurationSeconds <= 0)
                throw new InvalidContentException("A video needs width, height and seconds above zero.");
            return video;
        }
    }

    [ContentTypeWriter]
    public class PlaceholderVideoWriter : ContentTypeWriter<PlaceholderVideoContent>
    {
        /// <summary>
        /// Writes width, height and seconds in this order, and the runtime reader named below must
        /// read them back in the same order.
        /// </summary>
        protected override void Write(ContentWriter output, PlaceholderVideoContent value)
        {
            output.Write(value.Width);
            output.Write(value.Height);
            output.Write(value.DurationSeconds);
        }

        /// <summary>
        /// Names the game's own Video type in the BattleHigh2 assembly, so the built asset loads as
        /// that type.
        /// </summary>
        public override string GetRuntimeType(TargetPlatform targetPlatform)
        {
            return "Microsoft.Xna.Framework.Media.Video, BattleHigh2";
        }

        public override string GetRuntimeReader(TargetPlatform targetPlatform)
        {
            return "Microsoft.Xna.Framework.Media.VideoPlaceholderReader, BattleHigh2";
        }
    }
}
