/*
 * On start, switches the BudgeSprite found on this object or its children to a sprite named after
 * this object. A trailing "(Clone)" is removed first, so instantiated copies match too.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class SpriteSelector : MonoBehaviour {

	protected virtual void Start () {

        BudgeSprite imageSprite = GetComponentInChildren<BudgeSprite>();
        if (imageSprite != null)
        {
            string spriteName = this.gameObject.name;
            if (spriteName.EndsWith("(Clone)"))
                spriteName = spriteName.Remove(spriteName.Length - "(Clone)".Length);
            imageSprite.SwitchSprite(spriteName);
        }
    }
}
