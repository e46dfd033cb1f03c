// Content-builder extension (placeholder effects): in place of the game's shaders, which need a compiler that does not run here, an effect that draws the sprite plainly and declares the parameters the code sets.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text;
using Microsoft.Xna.Framework.Content.Pipeline;
using Microsoft.Xna.Framework.Content.Pipeline.Graphics;
using Microsoft.Xna.Framework.Content.Pipeline.Processors;

namespace BHContentPipeline
{
    /// <summary>The parameters an effect declares: one "type name;" a line (texture, float, float2, float3, float4).</summary>
    public class PlaceholderEffectSource
    {
        public List<KeyValuePair<string, string>> Parameters = new List<KeyValuePair<string, string>>();
    }

    [ContentImporter(".bhfx", DisplayName = "Placeholder Effect Importer - BH", DefaultProcessor = nameof(PlaceholderEffectProcessor))]
    public class PlaceholderEffectImporter : ContentImporter<PlaceholderEffectSource>
    {
        public override PlaceholderEffectSource Import(string filename, ContentImporterContext context)
        {
            var source = new PlaceholderEffectSource();
            foreach (string raw in File.ReadAllLines(filename))
            {
                string line = raw.Split("//")[0].Trim().TrimEnd(';');
                if (line.Length == 0)
                    continue;
                string[] parts = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
                if (parts.Length != 2)
                    throw new InvalidContentException("Expected \"type name;\" but got: " + raw);
                source.Parameters.Add(new KeyValuePair<string, string>(parts[0], parts[1]));
            }
            return source;
        }
    }

    /// <summary>
    /// Writes an MGFX (v10, OpenGL) effect with one pass whose pixel shader is MonoGame's own SpriteEffect
    /// pixel shader (the sprite drawn plainly); the vertex shader stays SpriteBatch's. Declares the given parameters.
    /// </summary>
    [ContentProcessor(DisplayName = "Placeholder Effect Processor - BH")]
    public class PlaceholderEffectProcessor : ContentProcessor<PlaceholderEffectSource, CompiledEffectContent>
    {
        const byte ClassScalar = 0, ClassVector = 1, ClassObject = 3;
        const byte TypeSingle = 3, TypeTexture2D = 7;

        public override CompiledEffectContent Process(PlaceholderEffectSource input, ContentProcessorContext context)
        {
            if (context.TargetPlatform != TargetPlatform.DesktopGL)
                throw new InvalidContentException("Placeholder effects are made for DesktopGL only.");

            var body = new MemoryStream();
            var w = new BinaryWriter(body);
            w.Write(0); // constant buffers
            w.Write(1); // shaders
            byte[] glsl = Encoding.ASCII.GetBytes(SpritePixelShader());
            w.Write(false); // pixel stage
            w.Write(glsl.Length);
            w.Write(glsl);
            w.Write((byte)1); // samplers
            w.Write((byte)0); // Sampler2D
            w.Write((byte)0); // texture slot
            w.Write((byte)0); // sampler slot
            w.Write(false); // no sampler state
            w.Write("ps_s0");
            w.Write((byte)0); // parameter 0: Texture
            w.Write((byte)0); // constant buffers used
            w.Write((byte)0); // attributes

            w.Write(1 + input.Parameters.Count);
            WriteParameter(w, "texture", "Texture");
            foreach (var p in input.Parameters)
                WriteParameter(w, p.Key, p.Value);

            w.Write(1); // techniques
            w.Write("Placeholder");
            w.Write(0); // annotations
            w.Write(1); // passes
            w.Write("P0");
            w.Write(0); // annotations
            w.Write(-1); // vertex shader: keep SpriteBatch's
            w.Write(0); // pixel shader
            w.Write(false); w.Write(false); w.Write(false); // blend, depth-stencil, rasterizer states
            w.Write(MgfxSignature);
            w.Flush();
            byte[] bodyBytes = body.ToArray();

            var file = new MemoryStream();
            var h = new BinaryWriter(file);
            h.Write(MgfxSignature);
            h.Write((byte)10); // MGFX version
            h.Write((byte)0); // OpenGL profile
            h.Write(Key(bodyBytes)); // effect cache key: differs per parameter set
            h.Write(bodyBytes);
            h.Flush();
            return new CompiledEffectContent(file.ToArray());
        }

        static readonly int MgfxSignature = BitConverter.ToInt32(Encoding.ASCII.GetBytes("MGFX"), 0);

        static void WriteParameter(BinaryWriter w, string type, string name)
        {
            byte cls, ptype, rows, columns;
            switch (type.ToLowerInvariant())
            {
                case "texture": case "texture2d": cls = ClassObject; ptype = TypeTexture2D; rows = 0; columns = 0; break;
                case "float": cls = ClassScalar; ptype = TypeSingle; rows = 1; columns = 1; break;
                case "float2": cls = ClassVector; ptype = TypeSingle; rows = 1; columns = 2; break;
                case "float3": cls = ClassVector; ptype = TypeSingle; rows = 1; columns = 3; break;
                case "float4": cls = ClassVector; ptype = TypeSingle; rows = 1; columns = 4; break;
                default: throw new InvalidContentException("Unknown parameter type " + type + " of " + name);
            }
            w.Write(cls);
            w.Write(ptype);
            w.Write(name);
            w.Write(""); // semantic
            w.Write(0); // annotations
            w.Write(rows);
            w.Write(columns);
            w.Write(0); // elements
            w.Write(0); // struct members
            for (int i = 0; i < rows * columns; i++)
                w.Write(0f);
        }

        static int Key(byte[] bytes)
        {
            unchecked
            {
                int hash = (int)2166136261;
                foreach (byte b in bytes)
                    hash = (hash ^ b) * 16777619;
                return hash;
            }
        }

        /// <summary>The GLSL pixel shader inside MonoGame's SpriteEffect.ogl.mgfxo (texture colour times vertex colour).</summary>
        static string SpritePixelShader()
        {
            Assembly framework = typeof(Microsoft.Xna.Framework.Graphics.Effect).Assembly;
            using Stream s = framework.GetManifestResourceStream("Microsoft.Xna.Framework.Platform.Graphics.Effect.Resources.SpriteEffect.ogl.mgfxo");
            byte[] mgfx = new BinaryReader(s).ReadBytes((int)s.Length);
            int start = Encoding.ASCII.GetString(mgfx).IndexOf("#ifdef GL_ES"); // first shader: the pixel shader
            if (start < 4)
                throw new InvalidContentException("SpriteEffect pixel shader not found in MonoGame.Framework.");
            return Encoding.ASCII.GetString(mgfx, start, BitConverter.ToInt32(mgfx, start - 4));
        }
    }
}
