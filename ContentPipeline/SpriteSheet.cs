// Content-builder extension (sprite sheets): builds a fighter's BHSpriteSheet, its textures inside the data object.
using System.Collections.Generic;
using System.IO;
using System.Xml;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Content.Pipeline;
using Microsoft.Xna.Framework.Content.Pipeline.Graphics;
using Microsoft.Xna.Framework.Content.Pipeline.Serialization.Compiler;
using Microsoft.Xna.Framework.Content.Pipeline.Serialization.Intermediate;

namespace BHContentPipeline
{
    /// <summary>One sprite of a sheet: which texture, where in it, its origin and its hit boxes.</summary>
    public class BHSpriteSource
    {
        /// <summary>
        /// An index into the sheet's Textures list; the processor rejects anything outside 0 to
        /// Textures.Count - 1.
        /// </summary>
        public int Texture;
        public Rectangle Rectangle;
        public Vector2 Origin;
        /// <summary>
        /// Optional, so a sprite with no HitBoxes element keeps this empty array instead of null.
        /// </summary>
        [ContentSerializer(Optional = true)]
        public Rectangle[] HitBoxes = new Rectangle[0];
    }

    /// <summary>A sprite sheet source (.bhsheet, XNA intermediate XML): texture files relative to it, sprites, animations.</summary>
    public class BHSpriteSheetSource
    {
        /// <summary>
        /// Paths are relative to the .bhsheet file's folder. Each path is built as one texture, in
        /// this order, and that position is what a sprite's Texture refers to.
        /// </summary>
        public List<string> Textures = new List<string>();
        [ContentSerializer(Optional = true)]
        public List<Color> Palette = new List<Color>();
        public List<BHSpriteSource> Sprites = new List<BHSpriteSource>();
        public Dictionary<string, int[]> Animations = new Dictionary<string, int[]>();
        /// <summary>
        /// Not read from the XML. The importer fills it with the source file's absolute folder, and
        /// the processor joins the texture paths onto it.
        /// </summary>
        [ContentSerializerIgnore]
        public string Directory;
    }

    /// <summary>What BattleHighLibrary.Animation.BHSpriteSheet reads (its [ContentSerializer] fields, in order).</summary>
    [ContentSerializerRuntimeType("BattleHighLibrary.Animation.BHSpriteSheet, BattleHighLibrary")]
    public class BHSpriteSheetContent
    {
        public BHTextureListContent Texture = new BHTextureListContent();
        /// <summary>
        /// These four lists run in parallel: the processor adds one entry to each per sprite, so
        /// entry i of every list belongs to sprite i.
        /// </summary>
        public List<int> SpriteTextureID = new List<int>();
        public List<Rectangle> SpriteRectangles = new List<Rectangle>();
        public List<Vector2> SpriteOrigins = new List<Vector2>();
        /// <summary>
        /// The processor sets this to the source's own list without copying it; Animations is
        /// handled the same way.
        /// </summary>
        public List<Color> Palette;
        public List<Rectangle[]> SpriteHitBoxes = new List<Rectangle[]>();
        public Dictionary<string, int[]> Animations;
    }

    /// <summary>The sheet's textures, written as the List&lt;Texture2D&gt; the game reads.</summary>
    public class BHTextureListContent : List<Texture2DContent>
    {
    }

    [ContentTypeWriter]
    public class BHTextureListWriter : ContentTypeWriter<BHTextureListContent>
    {
        const string RuntimeTexture = "Microsoft.Xna.Framework.Graphics.Texture2D, MonoGame.Framework";

        /// <summary>
        /// Writes the count, then each texture through WriteObject, which is the layout the runtime
        /// list reader reads back as a List of Texture2D.
        /// </summary>
        protected override void Write(ContentWriter output, BHTextureListContent value)
        {
            output.Write(value.Count);
            foreach (Texture2DContent texture in value)
                output.WriteObject(texture);
        }

        public override string GetRuntimeType(TargetPlatform targetPlatform)
        {
            // Assembly-qualified generic name: the single type argument's full name sits inside
            // double brackets.
            return "System.Collections.Generic.List`1[[" + RuntimeTexture + "]]";
        }

        public override string GetRuntimeReader(TargetPlatform targetPlatform)
        {
            return "Microsoft.Xna.Framework.Content.ListReader`1[[" + RuntimeTexture + "]]";
        }
    }

    /// <summary>
    /// DefaultProcessor sends .bhsheet files to BHSpriteSheetProcessor unless the project names
    /// another processor.
    /// </summary>
    [ContentImporter(".bhsheet", DisplayName = "Sprite Sheet Importer - BH", DefaultProcessor = nameof(BHSpriteSheetProcessor))]
    public class BHSpriteSheetImporter : ContentImporter<BHSpriteSheetSource>
    {
        public override BHSpriteSheetSource Import(string filename, ContentImporterContext context)
        {
            using XmlReader reader = XmlReader.Create(filename);
            BHSpriteSheetSource source = IntermediateSerializer.Deserialize<BHSpriteSheetSource>(reader, filename);
            // GetFullPath runs first, so a relative name such as "sheets/a.bhsheet" still yields
            // an absolute folder: the sheets directory under the working folder.
            source.Directory = Path.GetDirectoryName(Path.GetFullPath(filename));
            return source;
        }
    }

    [ContentProcessor(DisplayName = "Sprite Sheet Processor - BH")]
    public class BHSpriteSheetProcessor : ContentProcessor<BHSpriteSheetSource, BHSpriteSheetContent>
    {
        public override BHSpriteSheetContent Process(BHSpriteSheetSource input, ContentProcessorContext context)
        {
            var sheet = new BHSpriteSheetContent { Palette = input.Palette, Animations = input.Animations };
            foreach (string file in input.Textures)
            {
                var reference = new ExternalReference<TextureContent>(Path.Combine(input.Directory, file));
                // BuildAndLoadAsset builds each file with TextureProcessor and returns the built
                // content. The cast needs a 2D texture, so a cube or volume texture throws
                // InvalidCastException.
                sheet.Texture.Add((Texture2DContent)context.BuildAndLoadAsset<TextureContent, TextureContent>(reference, "TextureProcessor"));
            }
            foreach (BHSpriteSource sprite in input.Sprites)
            {
                // All textures are built by this point, so with two textures only 0 and 1 pass. In
                // the message, SpriteTextureID.Count equals the number of sprites already
                // accepted, which is the failing sprite's index.
                if (sprite.Texture < 0 || sprite.Texture >= sheet.Texture.Count)
                    throw new InvalidContentException("Sprite " + sheet.SpriteTextureID.Count + " names texture " + sprite.Texture + ", which the sheet lacks.");
                sheet.SpriteTextureID.Add(sprite.Texture);
                sheet.SpriteRectangles.Add(sprite.Rectangle);
                sheet.SpriteOrigins.Add(sprite.Origin);
                sheet.SpriteHitBoxes.Add(sprite.HitBoxes);
            }
            // Frames are sprite indices, checked after every sprite is added. With 5 sprites, a
            // frame of 5 or -1 fails, while an animation with no frames passes.
            foreach (var animation in input.Animations)
                foreach (int frame in animation.Value)
                    if (frame < 0 || frame >= input.Sprites.Count)
                        throw new InvalidContentException("Animation " + animation.Key + " names sprite " + frame + ", which the sheet lacks.");
            return sheet;
        }
    }
}
