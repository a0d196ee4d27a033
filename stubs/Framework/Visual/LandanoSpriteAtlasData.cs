// Stand-in for the studio framework's LandanoSpriteAtlasData: the sprites of one atlas, kept on an atlas prefab.
using System.Collections.Generic;
using UnityEngine;

public class LandanoSpriteAtlasData : MonoBehaviour
{
    public List<SpriteData> SpriteDataList = new List<SpriteData>();

    internal SpriteData FindSprite(string spriteName)
    {
        foreach (SpriteData sprite in SpriteDataList)
        {
            if (sprite != null && sprite.name == spriteName)
            {
                return sprite;
            }
        }
        return null;
    }
}
