// Stand-in for UnityEngine.Font: an empty named font asset.
namespace UnityEngine
{
    public class Font : Object
    {
        public Font()
        {
        }

        public Font(string name)
        {
            this.name = name;
        }

        public int fontSize { get; set; } = 16;
    }
}
