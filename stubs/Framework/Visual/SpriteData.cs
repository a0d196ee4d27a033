// Stand-in for the studio framework's SpriteData: one named sprite of a sprite atlas.
using System;

[Serializable]
public class SpriteData
{
    public string name;
}
