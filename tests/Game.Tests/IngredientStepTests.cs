using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

// The steps that put ingredients into a bowl, played through their screens from the recipe flow.
public class IngredientStepTests : StepTest
{
    // An ingredient prefab: a touchable box of the given size under the ingredient object.
    private static GameObject IngredientPrefab(string name, Type ingredientType, float size = 1f)
    {
        GameObject prefab = Prefab("Prefabs/GameScene/" + name, ingredientType);
        GameObject touch = new GameObject("Touch");
        touch.transform.parent = prefab.transform;
        touch.AddComponent<BoxCollider>().size = new Vector3(size, size, 1f);
        BakingTouchableObject touchable = touch.AddComponent<BakingTouchableObject>();
        ((IngredientObject)prefab.GetComponent(ingredientType)).m_TouchableObject = touchable;
        return prefab;
    }

    private static Transform Anchor(Transform parent, Vector3 position)
    {
        Transform anchor = new GameObject("Anchor").transform;
        anchor.parent = parent;
        anchor.position = position;
        return anchor;
    }

    [Fact]
    public void ChooseIngredient_TappingAChoiceHandsItToTheNextStep()
    {
        IngredientPrefab("Carrot", typeof(IngredientObject));
        IngredientPrefab("Potato", typeof(IngredientObject));
        GameObject setupObject = new GameObject("Setup");
        setupObject.transform.parent = Views["ChooseIngredientStepView"].transform;
        ChooseIngredientSceneSetup setup = setupObject.AddComponent<ChooseIngredientSceneSetup>();
        setup.m_IngredientAnchors = new List<Transform> { Anchor(setupObject.transform, new Vector3(-2f, 0f, 0f)), Anchor(setupObject.transform, new Vector3(2f, 0f, 0f)) };

        OpenStep<ChooseIngredientRecipeStep>("Soup");
        EngineHost.Advance(3f);
        Tap(new Vector3(2f, 0f, 0f));

        Assert.Equal("GO_TO_INGREDIENT_CUTTING_RECIPE_STEP", Actions.Last());
        RecipeIngredient chosen = (RecipeIngredient)LastParameters["Ingredient"];
        Assert.Equal("Potato", chosen.IngredientType);
        Assert.True(RecipeManager.Instance.PersistantIngredients.ContainsKey("Potato"));
    }
}
