// Stand-in for the studio framework's BudgeSprite: the Budge flavour of a mesh sprite, fed by a BudgeSpriteAtlasData.
public class BudgeSprite : LandanoSprite
{
    public BudgeSpriteAtlasData AtlasData
    {
        get { return m_AtlasData as BudgeSpriteAtlasData; }
        set { m_AtlasData = value; }
    }

    public void SwitchCollectionAndSprite(BudgeSpriteAtlasData atlasData, string spriteName)
    {
        AtlasData = atlasData;
        SwitchSprite(spriteName);
    }
}
