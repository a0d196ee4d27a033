/*
 * A blender layer that shows all its sprites on reset and on every reveal, while its awake,
 * update, drop and content-removal overrides do nothing.
 */
using UnityEngine;

public class BlenderMixtureLayer : BlenderLayer {
    public BlenderMixtureLayer() {
    }

    protected override void Awake() {
    }

    protected override void Update() {
    }

    public override void OnDropped() {
    }

    public override void Reset() {
        base.Reset();
        foreach (var sprite in m_LayerSprites) {
            sprite.renderer.enabled = true;
        }
    }

    public override void RemoveContent() {
    }

    /// <summary>
    /// The index is ignored, so any reveal enables every sprite in m_LayerSprites.
    /// </summary>
    protected override void RevealLayer(int index) {
        foreach (var sprite in m_LayerSprites) {
            sprite.renderer.enabled = true;
        }
    }
}
