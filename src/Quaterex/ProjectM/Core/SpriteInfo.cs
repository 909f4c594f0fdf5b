namespace Quaterex.ProjectM.Core
{
    /// <summary>
    /// A sprite named by its path "AtlasName/SpriteName"; the atlas is set once it is loaded.
    /// </summary>
    public class SpriteInfo
    {
        public string atlasPath;
        public string spriteName;
        public UIAtlas atlas;

        public SpriteInfo(string spritePath)
        {
            int slash = spritePath.LastIndexOf('/');
            atlasPath = slash < 0 ? spritePath : spritePath.Substring(0, slash);
            spriteName = spritePath.Substring(slash + 1);
        }
    }
}
