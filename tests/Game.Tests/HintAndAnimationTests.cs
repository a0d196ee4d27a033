using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

// The idle prompts (the inactivity objects of the step screens and the inactivity timers of a view),
// the hint animations, the pause panel and the small animation components, run on the engine's frames.
public class HintAndAnimationTests : StepTest
{
    private static readonly Vector3 CarrotPosition = new Vector3(0f, -3f, 0f);
    private static readonly Vector3 PotatoPosition = new Vector3(3f, -3f, 0f);

    public HintAndAnimationTests()
    {
        // The inactivity managers that earlier tests left behind clear InactivityManager's instance
        // when they are finalized: they go now, before this test makes its own.
        GC.Collect();
        GC.WaitForPendingFinalizers();
    }

    #region Inactivity

    [Fact]
    public void Inactivity_AnIdleIngredientShakesThenTheNextAndATouchStopsThem()
    {
        ChooseIngredientScreen();
        OpenStep<ChooseIngredientRecipeStep>("Soup");
        InactivityObject[] ingredients = Object.FindObjectsOfType<InactivityObject>();

        Assert.Null(AdvanceUntilShaking(ingredients, 4.5f));
        InactivityObject first = AdvanceUntilShaking(ingredients, 1f);
        Assert.NotNull(first);
        // The shake over, the next prompt comes after the first wait again.
        Assert.NotNull(AdvanceUntilShaking(ingredients, 7f, after: first));
        Tap(ingredients.First(i => !IsPrompting(i)).transform.position);

        Assert.Equal("GO_TO_INGREDIENT_CUTTING_RECIPE_STEP", Actions.Last());
        Assert.DoesNotContain(ingredients, IsPrompting);
        Assert.Null(AdvanceUntilShaking(ingredients, 15f));
    }

    [Fact]
    public void Inactivity_OnlyActiveObjectsArePickedOneAtATimeUntilStopped()
    {
        GameObject[] objects = Enumerable.Range(0, 5).Select(i => new GameObject("Item" + i)).ToArray();
        InactivityManager.Instance.ClearList();
        foreach (GameObject go in objects)
        {
            go.AddComponent<InactivityObject>();
            InactivityManager.Instance.AddInactivityObject(go);
        }
        objects[1].GetComponent<InactivityObject>().m_InactivityAnimation = InactivityObject.InactivityAnimation.PULSE_ANIMATION;
        objects[3].SetActive(false);
        Object.DestroyImmediate(objects[4]);
        InactivityObject[] items = objects.Take(4).Select(o => o.GetComponent<InactivityObject>()).ToArray();

        InactivityManager.Instance.StartInactivityObject();
        // Each animation that starts is a pick: one every first wait and animation (about 5.8 s).
        List<InactivityObject> picks = new List<InactivityObject>();
        HashSet<InactivityObject> animating = new HashSet<InactivityObject>();
        for (int i = 0; i < 600; i++)
        {
            EngineHost.Advance(0.1f);
            HashSet<InactivityObject> now = new HashSet<InactivityObject>(items.Where(IsPrompting));
            Assert.True(now.Count <= 1);
            picks.AddRange(now.Except(animating));
            animating = now;
        }

        Assert.InRange(picks.Count, 9, 11);
        Assert.DoesNotContain(items[3], picks);
        Assert.Equal(new[] { items[0], items[1], items[2] }, picks.Distinct().OrderBy(o => o.name));

        InactivityManager.Instance.StopAllInactivityObjects();
        Assert.Null(AdvanceUntilShaking(items.Take(3).ToArray(), 15f));
    }

    [Fact]
    public void InactivityView_TimersCountOnlyWhileItIsTheCurrentViewAndTheGameIsNotPaused()
    {
        CountingInactivityView view = new GameObject("Screen").AddComponent<CountingInactivityView>();
        view.m_InactivityTimerData = new[] { new InactivityView.InactivityTimerData { m_Name = InactivityTimerName.PULSING_HINT1, m_Time = 2f } };
        FlowManager.Instance.RegisterView("MAIN_MENU", view);
        FlowManager.Instance.RegisterView("SETTINGS", new GameObject("Settings").AddComponent<View>());
        FlowManager.Instance.TriggerAction("GO_TO_MAIN_MENU");
        EngineHost.Frame();

        EngineHost.Advance(1.9f);
        Assert.Empty(view.Fired);
        EngineHost.Advance(0.2f);
        Assert.Equal(new[] { "PULSING_HINT1" }, view.Fired);

        PauseManager.Instance.Pause();
        EngineHost.Advance(5f);
        PauseManager.Instance.Resume();
        FlowManager.Instance.TriggerAction("GO_TO_SETTINGS");
        EngineHost.Advance(5f);
        FlowManager.Instance.TriggerAction("CLOSE");
        Assert.Single(view.Fired);

        // The timer restarted when it fired and counts on from where it stopped.
        EngineHost.Advance(1.8f);
        Assert.Single(view.Fired);
        EngineHost.Advance(0.3f);
        Assert.Equal(2, view.Fired.Count);

        view.EnableInactivityTimer("PULSING_HINT1", false);
        EngineHost.Advance(5f);
        Assert.Equal(2, view.Fired.Count);
    }

    private class CountingInactivityView : InactivityView
    {
        public readonly List<string> Fired = new List<string>();

        protected override void InactivityBehaviour(string timerName)
        {
            Fired.Add(timerName);
            base.InactivityBehaviour(timerName);
        }
    }

    // Runs frames until one of the objects starts an inactivity animation (other than the one given
    // as still running); null when none did in that time.
    private static InactivityObject AdvanceUntilShaking(InactivityObject[] objects, float seconds, InactivityObject after = null)
    {
        for (float t = 0f; t < seconds; t += EngineHost.DefaultDeltaTime)
        {
            EngineHost.Frame();
            InactivityObject animating = objects.FirstOrDefault(o => o != null && IsPrompting(o));
            if (animating == null)
            {
                after = null;
            }
            else if (animating != after)
            {
                return animating;
            }
        }
        return null;
    }

    // Whether the object plays its idle shake or pulse (the tweens named "Inactivity").
    private static bool IsPrompting(InactivityObject item)
    {
        FieldInfo name = typeof(iTween).GetField("m_Name", BindingFlags.Instance | BindingFlags.NonPublic);
        return item.GetComponents<iTween>().Any(tween => (string)name.GetValue(tween) == "Inactivity");
    }

    // The soup's ingredient choice: a carrot and a potato, each with its idle prompt.
    private void ChooseIngredientScreen()
    {
        foreach (string name in new[] { "Carrot", "Potato" })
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
        }
        GameObject setup = Child(Views["ChooseIngredientStepView"].transform, "Setup", Vector3.zero);
        ChooseIngredientSceneSetup sceneSetup = setup.AddComponent<ChooseIngredientSceneSetup>();
        Set(sceneSetup, "m_BowlAnchor", Child(setup.transform, "Bowl", new Vector3(-2f, 0f, 0f)).transform);
        Set(sceneSetup, "m_IngredientAnchors", new List<Transform> { Child(setup.transform, "A", CarrotPosition).transform, Child(setup.transform, "B", PotatoPosition).transform });
        FlowManager.Instance.RegisterView("IngredientCuttingStepView", new GameObject("Cutting").AddComponent<View>());
    }

    #endregion

    #region Pause panel

    [Fact]
    public void PausePanel_OpeningPausesTheGameAndClosingResumesIt()
    {
        PausePanel prefab = PausePanelPrefab<PausePanel>();
        prefab.m_Overlay = Child(prefab.transform, "Overlay", Vector3.zero);
        ChooseIngredientScreen();
        OpenStep<ChooseIngredientRecipeStep>("Soup");
        PausePanel panel = BakingPausePanelController.Instance.GetComponentInChildren<PausePanel>();
        Assert.False(panel.m_Overlay.activeSelf);

        panel.Open();
        EngineHost.Advance(1f);
        Assert.True(PauseManager.Instance.IsPaused);
        Assert.True(panel.m_Overlay.activeSelf);
        // While paused the idle prompt waits.
        Assert.Null(AdvanceUntilShaking(Object.FindObjectsOfType<InactivityObject>(), 8f));

        panel.Close();
        EngineHost.Advance(1f);
        Assert.False(PauseManager.Instance.IsPaused);
        Assert.False(panel.m_Overlay.activeSelf);
        Assert.Equal(PausePanel.eState.CLOSED, panel.m_State);
    }

    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void LunchboxPausePanel_TheChallengeIsHiddenWhenTheRecipeHidesIt(bool hideChallenge)
    {
        LunchboxPausePanel prefab = PausePanelPrefab<LunchboxPausePanel>();
        prefab.m_SpecialOrderParent = Child(prefab.transform, "Challenge", Vector3.zero).transform;
        ChooseIngredientScreen();
        OpenStep<ChooseIngredientRecipeStep>("Soup");
        RecipeManager.Instance.HideChallenge = hideChallenge;
        LunchboxPausePanel panel = BakingPausePanelController.Instance.GetComponentInChildren<LunchboxPausePanel>();

        panel.Open();
        EngineHost.Advance(1f);

        Assert.True(PauseManager.Instance.IsPaused);
        Assert.Equal(!hideChallenge, panel.m_SpecialOrderParent.gameObject.activeSelf);
    }

    // The pause panel prefab, with the card of the special order it shows.
    private static TPanel PausePanelPrefab<TPanel>() where TPanel : PausePanel
    {
        TPanel panel = Prefab("Prefabs/GameScene/PausePanel", typeof(TPanel)).GetComponent<TPanel>();
        panel.m_SpecialOrderItem = Child(panel.transform, "SpecialOrder", Vector3.zero).AddComponent<SpecialOrderItemPause>();
        Set(panel.m_SpecialOrderItem, "m_ItemRewardAnchors", Enumerable.Range(0, 6).Select(i => new GameObject("Anchors" + i)).ToList());
        return panel;
    }

    #endregion

    #region Helpers

    // A child object at that world position, touchable through a collider.
    private static GameObject Child(Transform parent, string name, Vector3 position)
    {
        GameObject child = new GameObject(name);
        child.transform.parent = parent;
        child.transform.position = position;
        child.AddComponent<BoxCollider>();
        return child;
    }

    // Sets a field that the editor would have wired.
    private static void Set(object target, string field, object value)
    {
        for (Type type = target.GetType(); type != null; type = type.BaseType)
        {
            FieldInfo info = type.GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.DeclaredOnly);
            if (info != null)
            {
                info.SetValue(target, value);
                return;
            }
        }
        throw new ArgumentException(field);
    }

    #endregion
}
