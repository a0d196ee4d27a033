/*
 * Recipe step that shows a line of scene text, read from its optional XML text attribute.
 */
using System;
using System.Security;
using UnityEngine;

using TelraTia.Extensions;

public class EmptyRecipeStep : RecipeStep
{
    protected const string SCENE_TEXT_TAG = "text";
    
    protected string m_SceneText = null;

    public EmptyRecipeStep(SecurityElement child) : base(child)
    {
    }

    public string SceneText
    {
        get { return m_SceneText; }
    }

    protected override void LoadStep(SecurityElement child)
    {
        base.LoadStep(child);

        // Without the attribute, SceneText stays null.
        if(null != child.Attributes &&  child.Attributes.ContainsKey(SCENE_TEXT_TAG))
        {
            m_SceneText = child.Attribute(SCENE_TEXT_TAG);
        }
    }
}
