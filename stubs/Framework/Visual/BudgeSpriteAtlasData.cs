// Stand-in for the studio framework's BudgeSpriteAtlasData: the Budge flavour of a sprite atlas.
public class BudgeSpriteAtlasData : LandanoSpriteAtlasData
{
}
