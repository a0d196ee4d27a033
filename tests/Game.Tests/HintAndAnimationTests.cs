using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;

// The idle prompts (inactivity objects and timers), the hint animations, the pause panel and the small
// animation components, run on the engine's frames.
public class HintAndAnimationTests : StepTest
{
    private readonly ITestOutputHelper m_Out;
    public HintAndAnimationTests(ITestOutputHelper output) { m_Out = output; }

    private static readonly Vector3 CarrotPosition = new Vector3(0f, -3f, 0f);
    private static readonly Vector3 PotatoPosition = new Vector3(3f, -3f, 0f);

    [Fact]
    public void Explore()
    {
        GameObject carrot = IngredientPrefab("Carrot");
        GameObject potato = IngredientPrefab("Potato");
        SceneSetup<ChooseIngredientSceneSetup>(Views["ChooseIngredientStepView"], new Vector3(-2f, 0f, 0f), CarrotPosition, PotatoPosition);
        PlainScreen("IngredientCuttingStepView");
        OpenStep<ChooseIngredientRecipeStep>("Soup");
        for (int i = 0; i < 40; i++)
        {
            EngineHost.Advance(0.5f);
            var objs = UnityEngine.Object.FindObjectsOfType<InactivityObject>();
            m_Out.WriteLine(Time.time + " " + string.Join(" | ", objs.Select(o => o.name + ":" + o.gameObject.activeInHierarchy + ":" + (o.GetComponent<iTween>() != null))));
        }
    }

    private static GameObject IngredientPrefab(string name)
    {
        GameObject prefab = Prefab("Prefabs/GameScene/" + name, typeof(IngredientObject), typeof(InactivityObject));
        GameObject touch = new GameObject("Touch");
        touch.transform.parent = prefab.transform;
        touch.AddComponent<MeshRenderer>();
        touch.AddComponent<BoxCollider>();
        BakingTouchableObject touchable = touch.AddComponent<BakingTouchableObject>();
        IngredientObject ingredient = prefab.GetComponent<IngredientObject>();
        ingredient.m_TouchableObject = touchable;
        ingredient.ItemID = name;
        Set(ingredient, "m_SubjectsList", new List<Subject> { touchable });
        return prefab;
    }

    private static void PlainScreen(string viewKey)
    {
        FlowManager.Instance.RegisterView(viewKey, new GameObject(viewKey).AddComponent<View>());
    }

    private static void SceneSetup<TSetup>(View view, Vector3 bowl, params Vector3[] ingredients) where TSetup : SceneSetup
    {
        GameObject setupObject = new GameObject("Setup");
        setupObject.transform.parent = view.transform;
        TSetup setup = setupObject.AddComponent<TSetup>();
        Set(setup, "m_BowlAnchor", Anchor(setupObject.transform, bowl));
        Set(setup, "m_IngredientAnchors", ingredients.Select(p => Anchor(setupObject.transform, p)).ToList());
    }

    private static Transform Anchor(Transform parent, Vector3 position)
    {
        Transform anchor = new GameObject("Anchor").transform;
        anchor.parent = parent;
        anchor.localPosition = position;
        return anchor;
    }

    // Sets a field that a scene or prefab gives in the editor.
    private static void Set(object target, string field, object value)
    {
        for (Type t = target.GetType(); t != null; t = t.BaseType)
        {
            FieldInfo f = t.GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly);
            if (f != null)
            {
                f.SetValue(target, value);
                return;
            }
        }
        throw new MissingFieldException(target.GetType().Name, field);
    }
}
