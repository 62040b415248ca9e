// Stand-in for UnityEngine.U2D.SpriteAtlas: GetSprite(name) gives an empty Sprite of that name (the same one for the same name).
using System.Collections.Generic;

namespace UnityEngine.U2D
{
    public class SpriteAtlas : Object
    {
        readonly Dictionary<string, Sprite> sprites = new Dictionary<string, Sprite>();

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
    }
}
