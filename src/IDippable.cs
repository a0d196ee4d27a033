using UnityEngine;

/// <summary>
/// An item that can be dipped into a bowl (DipAndRevealTool is one): the dipping step shows the
/// layer it took from the bowl, tinted like the bowl's content, and the dipping controller asks it
/// whether it carries one.
/// </summary>
public interface IDippable
{
    void RevealDippingLayer(Color color);

    bool IsDipped();
}
