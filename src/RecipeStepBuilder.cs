/*
 * Creates a RecipeStep subclass by reflection, from the type named by the element's tag plus
 * "RecipeStep".
 */
using System.Security;
using System;

using UnityEngine;

public class RecipeStepBuilder {
    public RecipeStepBuilder() { }

    private static Recipe m_CurrentRecipe = null;
    public static Recipe CurrentRecipe { get { return m_CurrentRecipe; } }

    public static RecipeStep BuildStep( SecurityElement child, Recipe currentRecipe ) {
        // The recipe is exposed through CurrentRecipe only while the step constructor runs, then
        // reset to null.
        m_CurrentRecipe = currentRecipe;

        RecipeStep toRet = null;

        if ( child != null ) {
            Type stepType = Type.GetType( child.Tag + "RecipeStep" );

            if ( stepType == null ) {
                Debug.LogError( "RecipeStep could not be instantiated as the element named " + child.Tag + "RecipeStep is not the name of a derived class of RecipeStep" );
            } else {
                // The type needs a public constructor taking a SecurityElement.
                toRet = Activator.CreateInstance( stepType, new System.Object[]{ child } ) as RecipeStep;
            }
        }

        m_CurrentRecipe = null;

        return toRet;
    }
}
