/*
 * Finds sprite-atlas and splash textures still held in memory, lists the sprites that draw from
 * each, shortens atlas names for display and estimates texture memory. GetLeakedAtlassesInMatch
 * feeds its texture list into GetLeakedSpritesByAtlas, and CalcTexSize relies on GetBitsPerPixel
 * for the per-format pixel cost. All results come from Resources.FindObjectsOfTypeAll, so they
 * include every loaded object of that type, whether or not it is in the scene.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

namespace Game.Diagnostics
{
    public static class Utils
    {
        public static string ShrinkAtlasTextureName(Texture2D tex)
        {
            string atlasTextureNamePrefix = "SpriteAtlasTexture-";
            string name = tex.name;
            // The prefix test is case-sensitive, unlike the case-insensitive filters in
            // GetLeakedAtlassesInMatch. Names without the prefix are returned unchanged.
            if (tex.name.Contains(atlasTextureNamePrefix))
            {
                // Example: "SpriteAtlasTexture-Foo Group-1024x1024-fmt" loses the prefix, then the
                // text after each of the last two dashes, giving "Foo Group". The replacements
                // then remove "Group " and every remaining space, giving "Foo".
                name = name.Substring(atlasTextureNamePrefix.Length);
                name = name.Substring(0, name.LastIndexOf("-"));
                name = name.Substring(0, name.LastIndexOf("-"));
                name = name.Replace("arage", string.Empty);
                name = name.Replace("LaboratoryUI", "LU");
                name = name.Replace("Group ", string.Empty);
                name = name.Replace("scale_", "s");
                name = name.Replace(" ", string.Empty);
            }
            return name;
        }

        public static List<Texture2D> GetLeakedAtlassesInMatch()
        {
            List<Texture2D> afterLoadingAtlasses = new List<Texture2D>(Resources.FindObjectsOfTypeAll<Texture2D>());
            // A texture is kept only if its name contains neither of the five excluded substrings
            // and does contain "spriteatlastexture" or "splash_". All comparisons ignore case.
            List<Texture2D> leakedAtlasse =
                afterLoadingAtlasses.FindAll(
                    tex =>
                    tex.name.IndexOf("Hud_2.0", System.StringComparison.OrdinalIgnoreCase) == -1 &&
                    tex.name.IndexOf("Ability", System.StringComparison.OrdinalIgnoreCase) == -1 &&
                    tex.name.IndexOf("garage_leak", System.StringComparison.OrdinalIgnoreCase) == -1 &&
                    tex.name.IndexOf("tutorial",   System.StringComparison.OrdinalIgnoreCase) == -1 &&
                    tex.name.IndexOf("BuffsHUD2.0",System.StringComparison.OrdinalIgnoreCase) == -1 &&
                    (tex.name.IndexOf("spriteatlastexture", System.StringComparison.OrdinalIgnoreCase) > -1 ||
                     tex.name.IndexOf("splash_", System.StringComparison.OrdinalIgnoreCase) > -1));
            return leakedAtlasse;
        }

        public static Dictionary<string, List<string>> GetLeakedSpritesByAtlas(List<Texture2D> leakesAtlasNames)
        {

            // Keys are texture names. Textures that share a name collapse into one entry, and the
            // later assignment resets its list to empty. Atlases with no matching sprites keep an
            // empty list.
            Dictionary<string, List<string>> spritesByAtlasName = new Dictionary<string, List<string>>();
            foreach (var tex in leakesAtlasNames)
            {
                spritesByAtlasName[tex.name] = new List<string>();
            }
            List<Sprite> afterLoadingSprites = new List<Sprite>(Resources.FindObjectsOfTypeAll<Sprite>());
            foreach (var sprite in afterLoadingSprites)
            {
                // A sprite's texture can be null. Skipping such sprites avoids dereferencing it on
                // the next line.
                if (sprite.texture == null)
                    continue;

                // Sprites are matched to atlases by texture name only. Sprites on textures outside
                // the input list are ignored.
                if (spritesByAtlasName.ContainsKey(sprite.texture.name))
                {
                    spritesByAtlasName[sprite.texture.name].Add(sprite.name);
                }
            }
            return spritesByAtlasName;
        }

        // calculating in MBytes
        public static float CalcTexSize(Texture2D tex)
        {
            // The 1.33 factor approximates the extra memory of a full mip chain on top of the base
            // level.
            float mipMapAddition = tex.mipmapCount > 0 ? 1.33f : 1f;
            // Example: a 1024x1024 RGBA32 texture with mipmaps gives 1024*1024*32*1.33 /
            // (8*1024*1024) = 5.32 MB. A format missing from GetBitsPerPixel gives 0.
            return tex.width * tex.height * Utils.GetBitsPerPixel(tex.format) * mipMapAddition / (8f * 1024f * 1024f);
        }

        public static int GetBitsPerPixel(TextureFormat format)
        {
            switch (format)
            {
                case TextureFormat.Alpha8:
                    return 8;
                case TextureFormat.ARGB4444:
                    return 16;
                case TextureFormat.RGBA4444:
                    return 16;
                case TextureFormat.RGB24:
                    return 24;
                case TextureFormat.RGBA32:
                    return 32;
                case TextureFormat.ARGB32:
                    return 32;
                case TextureFormat.RGB565:
                    return 16;
                case TextureFormat.DXT1:
                    return 4;
                case TextureFormat.DXT5:
                    return 8;
                case TextureFormat.PVRTC_RGB2:
                    return 2;
                case TextureFormat.PVRTC_RGBA2:
                    return 2;
                case TextureFormat.PVRTC_RGB4:
                    return 4;
                case TextureFormat.PVRTC_RGBA4:
                    return 4;
                case TextureFormat.ETC_RGB4:
                    return 4;
                case TextureFormat.ETC2_RGBA8:
                    return 8;
                case TextureFormat.ATC_RGB4:
                    return 4;
                case TextureFormat.ATC_RGBA8:
                    return 8;
                case TextureFormat.BGRA32:
                    return 32;
                // Unlisted formats count as 0 bits, so callers see zero size rather than an error.
                default:
                    return 0;
            }
        }
    }
}
