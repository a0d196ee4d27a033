// Stand-in for the studio framework's LandanoSprite: a mesh sprite that shows one named sprite of its atlas, tinted by a colour.
using UnityEngine;

[RequireComponent(typeof(MeshRenderer))]
public class LandanoSprite : MonoBehaviour
{
    [SerializeField]
    protected LandanoSpriteAtlasData m_AtlasData;

    [SerializeField]
    protected string m_SpriteName;

    [SerializeField]
    protected Color m_Color = Color.white;

    /// <summary>The name of the sprite shown.</summary>
    public string SpriteName
    {
        get { return m_SpriteName; }
    }

    /// <summary>The tint, kept on the sprite and passed on to its renderer's material.</summary>
    public Color color
    {
        get { return m_Color; }
        set
        {
            m_Color = value;
            Renderer spriteRenderer = GetComponent<Renderer>();
            if (spriteRenderer != null)
            {
                spriteRenderer.material.color = value;
            }
        }
    }

    /// <summary>
    /// Shows the sprite of that name from the current atlas; a name the atlas lacks leaves the sprite as it
    /// was. With no atlas (art not loaded) the name is simply taken.
    /// </summary>
    public void SwitchSprite(string spriteName)
    {
        if (m_AtlasData != null && m_AtlasData.FindSprite(spriteName) == null)
        {
            Debug.LogWarning("Sprite '" + spriteName + "' is not in the atlas of " + name);
            return;
        }
        m_SpriteName = spriteName;
    }

    public void SwitchCollectionAndSprite(LandanoSpriteAtlasData atlasData, string spriteName)
    {
        m_AtlasData = atlasData;
        SwitchSprite(spriteName);
    }
}
