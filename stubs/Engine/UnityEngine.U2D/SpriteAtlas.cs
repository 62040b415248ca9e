// Stand-in for UnityEngine.U2D.SpriteAtlas: GetSprite(name) gives an empty Sprite of that name (the same one for the same name).
using System.Collections.Generic;

namespace UnityEngine.U2D
{
    public class SpriteAtlas : Object
    {
        readonly Dictionary<string, Sprite> sprites = new Dictionary<string, Sprite>();

        public int spriteCount => sprites.Count;
        public bool isVariant => false;
        public string tag => name;

        public Sprite GetSprite(string name)
        {
            if (name == null) return null;
            if (!sprites.TryGetValue(name, out var sprite))
            {
                sprite = new Sprite { name = name };
                sprites[name] = sprite;
            }
            return sprite;
        }

        /// <summary>Fills the array with the sprites handed out so far (the atlas has no list of its own).</summary>
        public int GetSprites(Sprite[] sprites)
        {
            int i = 0;
            foreach (var sprite in this.sprites.Values)
            {
                if (i >= sprites.Length) break;
                sprites[i++] = sprite;
            }
            return i;
        }

        public bool CanBindTo(Sprite sprite) => sprite != null && sprites.ContainsValue(sprite);
    }
}
