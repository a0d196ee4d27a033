/*
 * Drives the game's idle prompts, pause panels, hint components and small animation components
 * through EngineHost frames, and asserts what each shows or reports at chosen times, both paused
 * and running. Each test builds its objects inactive, fills their wired fields with SetField, then
 * activates them, so they wake fully set up; screens come from the StepTest helpers (Prefab,
 * Views, PlainViews, OpenStep). PauseManager.Instance pauses and resumes around timed steps to
 * show which clocks stop. AdvanceUntilShaking and IsPrompting find idle prompts by the private
 * name of their iTween. Heard and CountingInactivityView record notifications and fired timers in
 * order.
 */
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
    /// <summary>
    /// Anchor positions the scene setup gets for the carrot and the potato, in that order.
    /// </summary>
    private static readonly Vector3 CarrotPosition = new Vector3(0f, -3f, 0f);
    private static readonly Vector3 PotatoPosition = new Vector3(3f, -3f, 0f);

    #region Inactivity

    [Fact]
    public void Inactivity_AnIdleIngredientShakesThenTheNextAndATouchStopsThem()
    {
        ChooseIngredientScreen();
        OpenStep<ChooseIngredientRecipeStep>("Soup");
        // Both ingredients on screen, each with the InactivityObject its prefab carries.
        InactivityObject[] ingredients = Object.FindObjectsOfType<InactivityObject>();

        // Nothing in the first 4.5 s and a prompt within the next second: the first wait ends
        // between 4.5 and 5.5 s.
        Assert.Null(AdvanceUntilShaking(ingredients, 4.5f));
        InactivityObject first = AdvanceUntilShaking(ingredients, 1f);
        Assert.NotNull(first);
        // The shake over, the next prompt comes after the first wait again.
        Assert.NotNull(AdvanceUntilShaking(ingredients, 7f, after: first));
        // The still one is tapped, since a shaking ingredient's position moves while it shakes.
        Tap(ingredients.First(i => !IsPrompting(i)).transform.position);

        // Choosing an ingredient moves on to the cutting step and ends every prompt.
        Assert.Equal("GO_TO_INGREDIENT_CUTTING_RECIPE_STEP", Actions.Last());
        Assert.DoesNotContain(ingredients, IsPrompting);
        // Fifteen seconds with no prompt show the prompts were stopped, not just restarted.
        Assert.Null(AdvanceUntilShaking(ingredients, 15f));
    }

    [Fact]
    public void Inactivity_OnlyActiveObjectsArePickedOneAtATimeUntilStopped()
    {
        // Five bare objects: entry 1 pulses instead of shaking, entry 3 is inactive, entry 4 is
        // destroyed after being listed.
        GameObject[] objects = Enumerable.Range(0, 5).Select(i => new GameObject("Item" + i)).ToArray();
        // Empties the manager's list first, so these five are its only candidates.
        InactivityManager.Instance.ClearList();
        foreach (GameObject go in objects)
        {
            go.AddComponent<InactivityObject>();
            InactivityManager.Instance.AddInactivityObject(go);
        }
        objects[1].GetComponent<InactivityObject>().m_InactivityAnimation = InactivityObject.InactivityAnimation.PULSE_ANIMATION;
        objects[3].SetActive(false);
        // The destroyed entry stays registered with the manager; the run below has to pass over
        // it.
        Object.DestroyImmediate(objects[4]);
        // The fifth is left out of the checks: only the four left can be asked for their
        // component.
        InactivityObject[] items = objects.Take(4).Select(o => o.GetComponent<InactivityObject>()).ToArray();

        InactivityManager.Instance.StartInactivityObject();
        // Each animation that starts is a pick: one every first wait and animation (about 5.8 s).
        List<InactivityObject> picks = new List<InactivityObject>();
        HashSet<InactivityObject> animating = new HashSet<InactivityObject>();
        bool shook = false, pulsed = false;
        // 600 steps of 0.1 s make a minute of play.
        for (int i = 0; i < 600; i++)
        {
            EngineHost.Advance(0.1f);
            HashSet<InactivityObject> now = new HashSet<InactivityObject>(items.Where(IsPrompting));
            // Never two prompts at once.
            Assert.True(now.Count <= 1);
            // Only starts are recorded: an object picked again later counts again, because
            // animating goes empty between its runs.
            picks.AddRange(now.Except(animating));
            animating = now;
            // Shaking moves the object off its zero local position; pulsing changes its scale and
            // must leave its position alone.
            shook |= items[0].transform.localPosition != Vector3.zero;
            pulsed |= items[1].transform.localScale != Vector3.one;
            Assert.Equal(Vector3.zero, items[1].transform.localPosition);
        }

        // 60 s at about 5.8 s a pick gives about 10 picks; 9 to 11 allows for the step size and
        // where the first pick falls.
        Assert.InRange(picks.Count, 9, 11);
        Assert.DoesNotContain(items[3], picks);
        // Item0, Item1 and Item2 sort by name in that order, so each active object was picked at
        // least once.
        Assert.Equal(new[] { items[0], items[1], items[2] }, picks.Distinct().OrderBy(o => o.name));
        Assert.True(shook && pulsed);

        InactivityManager.Instance.StopAllInactivityObjects();
        // After StopAllInactivityObjects none of the three starts again in 15 s.
        Assert.Null(AdvanceUntilShaking(items.Take(3).ToArray(), 15f));
    }

    [Fact]
    public void InactivityView_TimersCountOnlyWhileItIsTheCurrentViewAndTheGameIsNotPaused()
    {
        // A view that records each timer that fires, with one 2 s timer, registered as the main
        // menu; settings gets a plain view to move to.
        CountingInactivityView view = new GameObject("Screen").AddComponent<CountingInactivityView>();
        view.m_InactivityTimerData = new[] { new InactivityView.InactivityTimerData { m_Name = InactivityTimerName.PULSING_HINT1, m_Time = 2f } };
        FlowManager.Instance.RegisterView("MAIN_MENU", view);
        PlainViews("SETTINGS");
        FlowManager.Instance.TriggerAction("GO_TO_MAIN_MENU");
        // One frame for the move to the main menu before the timed steps.
        EngineHost.Frame();

        EngineHost.Advance(1.9f);
        // Fires once 2 s have passed: not at 1.9 s, but by 2.1 s.
        Assert.Empty(view.Fired);
        EngineHost.Advance(0.2f);
        Assert.Equal(new[] { "PULSING_HINT1" }, view.Fired);

        // Ten seconds follow in which nothing fires: five paused and five with settings as the
        // current view; CLOSE makes the main menu current again.
        PauseManager.Instance.Pause();
        EngineHost.Advance(5f);
        PauseManager.Instance.Resume();
        FlowManager.Instance.TriggerAction("GO_TO_SETTINGS");
        EngineHost.Advance(5f);
        FlowManager.Instance.TriggerAction("CLOSE");
        Assert.Single(view.Fired);

        // The timer restarted when it fired and counts on from where it stopped.
        EngineHost.Advance(1.8f);
        // Worked: the timer restarted at 2 s and had run 0.1 s before the pause, so 1.8 s more
        // makes 1.9 s and 0.3 s more passes 2 s.
        Assert.Single(view.Fired);
        EngineHost.Advance(0.3f);
        Assert.Equal(2, view.Fired.Count);

        // Turned off by name, the timer no longer fires.
        view.EnableInactivityTimer("PULSING_HINT1", false);
        EngineHost.Advance(5f);
        Assert.Equal(2, view.Fired.Count);
    }

    /// <summary>
    /// Records each timer name in the order fired, then runs the view's own behaviour as well.
    /// </summary>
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
        // Steps of EngineHost.DefaultDeltaTime, one frame each, until the simulated time reaches
        // seconds.
        for (float t = 0f; t < seconds; t += EngineHost.DefaultDeltaTime)
        {
            EngineHost.Frame();
            // Nulls are skipped because the array may hold destroyed objects.
            InactivityObject animating = objects.FirstOrDefault(o => o != null && IsPrompting(o));
            if (animating == null)
            {
                // Once nothing animates, the still-running one is forgotten, so its own next start
                // is returned too.
                after = null;
            }
            else if (animating != after)
            {
                // Example: called with after set to the first prompt while it still shakes, frames
                // pass until it stops, and then the next object to start, the first included, is
                // returned.
                return animating;
            }
        }
        return null;
    }

    // Whether the object plays its idle shake or pulse (the tweens named "Inactivity").
    private static bool IsPrompting(InactivityObject item)
    {
        // The tween's name is private, hence reflection; tweens with other names on the object are
        // not prompts.
        FieldInfo name = typeof(iTween).GetField("m_Name", BindingFlags.Instance | BindingFlags.NonPublic);
        return item.GetComponents<iTween>().Any(tween => (string)name.GetValue(tween) == "Inactivity");
    }

    // The soup's ingredient choice: a carrot and a potato, each with its idle prompt.
    private void ChooseIngredientScreen()
    {
        foreach (string name in new[] { "Carrot", "Potato" })
        {
            // Registers each ingredient prefab at its game path with an IngredientObject and an
            // InactivityObject.
            GameObject prefab = Prefab("Prefabs/GameScene/" + name, typeof(IngredientObject), typeof(InactivityObject));
            // The child that takes touches: a renderer and a box collider, with the touchable
            // added to it.
            GameObject touch = Child(prefab, "Touch", Vector3.zero, typeof(MeshRenderer), typeof(BoxCollider));
            BakingTouchableObject touchable = touch.AddComponent<BakingTouchableObject>();
            IngredientObject ingredient = prefab.GetComponent<IngredientObject>();
            ingredient.m_TouchableObject = touchable;
            ingredient.ItemID = name;
            // The touchable is also the only entry in the ingredient's subjects list.
            SetField(ingredient, "m_SubjectsList", new List<Subject> { touchable });
        }
        // Setup under the choose-ingredient view: the bowl at x = -2 and one anchor per
        // ingredient.
        GameObject setup = Child(Views["ChooseIngredientStepView"].transform, "Setup");
        ChooseIngredientSceneSetup sceneSetup = setup.AddComponent<ChooseIngredientSceneSetup>();
        SetField(sceneSetup, "m_BowlAnchor", Child(setup, "Bowl", new Vector3(-2f, 0f, 0f)).transform);
        SetField(sceneSetup, "m_IngredientAnchors", new List<Transform> { Child(setup, "A", CarrotPosition).transform, Child(setup, "B", PotatoPosition).transform });
        // A plain view for the step that the choice leads to.
        PlainViews("IngredientCuttingStepView");
    }

    #endregion

    #region Pause panel

    [Fact]
    public void PausePanel_OpeningPausesTheGameAndClosingResumesIt()
    {
        // An overlay child on the prefab, so the panel's copy has one to show and hide.
        PausePanel prefab = PausePanelPrefab<PausePanel>();
        prefab.m_Overlay = Child(prefab.transform, "Overlay");
        ChooseIngredientScreen();
        OpenStep<ChooseIngredientRecipeStep>("Soup");
        // The panel to drive is the one found under the controller, not the prefab object.
        PausePanel panel = BakingPausePanelController.Instance.GetComponentInChildren<PausePanel>();
        Assert.False(panel.m_Overlay.activeSelf);

        panel.Open();
        // Open and Close are checked a second after each call.
        EngineHost.Advance(1f);
        Assert.True(PauseManager.Instance.IsPaused);
        Assert.True(panel.m_Overlay.activeSelf);
        // While paused the idle prompt waits.
        Assert.Null(AdvanceUntilShaking(Object.FindObjectsOfType<InactivityObject>(), 8f));

        panel.Close();
        EngineHost.Advance(1f);
        Assert.False(PauseManager.Instance.IsPaused);
        Assert.False(panel.m_Overlay.activeSelf);
        // Fully closed, not only unpaused.
        Assert.Equal(PausePanel.eState.CLOSED, panel.m_State);
    }

    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void LunchboxPausePanel_TheChallengeIsHiddenWhenTheRecipeHidesIt(bool hideChallenge)
    {
        LunchboxPausePanel prefab = PausePanelPrefab<LunchboxPausePanel>();
        prefab.m_SpecialOrderParent = Child(prefab.transform, "Challenge").transform;
        ChooseIngredientScreen();
        OpenStep<ChooseIngredientRecipeStep>("Soup");
        // Set after the step opens and before the panel does; both values are tried.
        RecipeManager.Instance.HideChallenge = hideChallenge;
        LunchboxPausePanel panel = BakingPausePanelController.Instance.GetComponentInChildren<LunchboxPausePanel>();

        panel.Open();
        EngineHost.Advance(1f);

        Assert.True(PauseManager.Instance.IsPaused);
        // The challenge parent is shown exactly when the recipe does not hide it.
        Assert.Equal(!hideChallenge, panel.m_SpecialOrderParent.gameObject.activeSelf);
    }

    // The pause panel prefab, with the card of the special order it shows.
    private static TPanel PausePanelPrefab<TPanel>() where TPanel : PausePanel
    {
        // Registered at the pause panel's prefab path with the panel type asked for.
        TPanel panel = Prefab("Prefabs/GameScene/PausePanel", typeof(TPanel)).GetComponent<TPanel>();
        panel.m_SpecialOrderItem = Child(panel.transform, "SpecialOrder").AddComponent<SpecialOrderItemPause>();
        // Six anchor objects for the card's rewards.
        SetField(panel.m_SpecialOrderItem, "m_ItemRewardAnchors", Enumerable.Range(0, 6).Select(i => new GameObject("Anchors" + i)).ToList());
        return panel;
    }

    #endregion

    #region Hints

    [Fact]
    public void CyclingAnimationHint_PlaysItsCyclesThenWaitsItsIntervalAndPlaysAgainUntilStopped()
    {
        GameObject go = InactiveObject("Hint");
        Animation animation = go.AddComponent<Animation>();
        animation.playAutomatically = false;
        // A looping 1 s clip; with two cycles the hint plays for 2 s.
        AnimationClip clip = new AnimationClip { name = "Point", length = 1f, wrapMode = WrapMode.Loop };
        // The clip tells the hint at the end of each cycle, as its animation event does.
        clip.AddEvent(new AnimationEvent { functionName = "AnimationCycleComplete", time = 1f });
        animation.clip = clip;
        GameObject finger = Child(go, "Finger");
        CyclingAnimationHint hint = go.AddComponent<CyclingAnimationHint>();
        SetField(hint, "m_Hint", animation);
        SetField(hint, "m_AnimationCycles", 2);
        SetField(hint, "m_HintInterval", 3f);
        go.SetActive(true);
        // On waking, the hint switched its own object off again.
        Assert.False(go.activeSelf);

        hint.StartAnimation();
        // Two 1 s cycles: still playing at 1.9 s, and by 2.1 s stopped with the finger hidden.
        EngineHost.Advance(1.9f);
        Assert.True(animation.isPlaying);
        Assert.True(finger.activeSelf);
        EngineHost.Advance(0.2f);
        Assert.False(animation.isPlaying);
        Assert.False(finger.activeSelf);

        // The interval does not count while the game is paused.
        PauseManager.Instance.Pause();
        EngineHost.Advance(4f);
        Assert.False(animation.isPlaying);
        PauseManager.Instance.Resume();
        EngineHost.Advance(2.8f);
        Assert.False(animation.isPlaying);
        // Worked: the 3 s interval began at 2 s; 0.1 s ran before the pause, 2.8 s after it makes
        // 2.9 s, and 0.3 s more passes 3 s.
        EngineHost.Advance(0.3f);
        Assert.True(animation.isPlaying);
        Assert.True(finger.activeSelf);

        // Once stopped, it neither plays nor starts again.
        hint.StopAnimation();
        EngineHost.Advance(10f);
        Assert.False(animation.isPlaying);
        Assert.False(finger.activeSelf);
    }

    [Fact]
    public void PulsingHintAnimation_ShowsAndPulsesItsObjectOnlyBetweenStartAndStop()
    {
        GameObject go = InactiveObject("Hint");
        GameObject pulse = Child(go, "Pulse");
        Animation animation = pulse.AddComponent<Animation>();
        animation.playAutomatically = false;
        animation.clip = new AnimationClip { name = "Pulse", length = 0.5f, wrapMode = WrapMode.Loop };
        PulsingHintAnimation hint = go.AddComponent<PulsingHintAnimation>();
        SetField(hint, "m_Animation", animation);
        go.SetActive(true);
        // Two frames after waking, the pulse child is hidden and the duration has been read from
        // the clip's 0.5 s length.
        EngineHost.RunFrames(2);
        Assert.False(pulse.activeSelf);
        Assert.Equal(0.5f, hint.m_AnimationDuration);

        hint.StartAnimation();
        // The loop keeps playing well past one clip length.
        EngineHost.Advance(2f);
        Assert.True(pulse.activeSelf);
        Assert.True(animation.IsPlaying("Pulse"));

        hint.StopAnimation();
        // One frame after StopAnimation, the child is hidden and the animation stopped.
        EngineHost.Frame();
        Assert.False(pulse.activeSelf);
        Assert.False(animation.isPlaying);
    }

    [Fact]
    public void PulseHint_PulsesAroundTheScaleItHasWhenItStartsAndGoesBackToIt()
    {
        GameObject go = new GameObject("Item");
        PulseHint pulse = go.AddComponent<PulseHint>();
        // Placed at its size after it woke up, as a tray item is.
        go.transform.localScale = new Vector3(2f, 2f, 2f);

        pulse.StartPulsing();
        List<float> scales = new List<float>();
        for (int i = 0; i < 120; i++)
        {
            EngineHost.Frame();
            scales.Add(go.transform.localScale.x);
        }
        pulse.StopPulsing();

        // A pulse of a tenth either side of the start scale of 2: peaks of 2.2 and 1.8.
        Assert.InRange(scales.Max(), 2.19f, 2.2f);
        Assert.InRange(scales.Min(), 1.8f, 1.81f);
        // StopPulsing puts the scale back exactly.
        Assert.Equal(new Vector3(2f, 2f, 2f), go.transform.localScale);
    }

    [Theory]
    [InlineData(false, true, 40f, 0f)]
    [InlineData(false, false, 0f, -30f)]
    [InlineData(true, true, 40f, -30f)]
    public void LunchboxLineHintArrow_TheArrowRunsFromTheStartTowardsTheEndAndStartsOver(bool diagonal, bool horizontal, float halfX, float halfY)
    {
        GameObject go = InactiveObject("LatchHint");
        GameObject arrow = Child(go, "Arrow");
        LunchboxLineHintArrow hint = go.AddComponent<LunchboxLineHintArrow>();
        hint.m_DiagonalLine = diagonal;
        hint.m_HorizontalLine = horizontal;
        SetField(hint, "m_Arrow", arrow.transform);
        SetField(hint, "m_ArrowTail", Child(go, "Tail").transform);
        // The end sits at (80, -60) from the hint's origin.
        SetField(hint, "m_EndPosition", Child(go, "End", new Vector3(80f, -60f, 0f)).transform);
        go.SetActive(true);
        // The arrow stays hidden until the hint is started.
        Assert.False(arrow.activeSelf);

        hint.StartAnimation();
        EngineHost.Advance(0.5f);
        Assert.True(arrow.activeSelf);
        // At 0.5 s the arrow is half-way, within 2.5 units.
        AssertNear(new Vector3(halfX, halfY, 0f), arrow.transform.localPosition, 2.5f);
        // A pass lasts a second; the next starts from the beginning.
        EngineHost.Advance(0.75f);
        // At 1.25 s it is a quarter of the way: the pass restarted at 1 s.
        AssertNear(new Vector3(halfX, halfY, 0f) * 0.5f, arrow.transform.localPosition, 2.5f);

        hint.StopAnimation();
        // Stopping hides the arrow at once, with no frame run.
        Assert.False(arrow.activeSelf);
    }

    [Fact]
    public void NumberHintAnimation_TheOvenTimerShowsItsNumberWithSparklesThenHidesThemAndTellsItsObservers()
    {
        GameObject dial = InactiveObject("Dial");
        NumberHintAnimation numbers = dial.AddComponent<NumberHintAnimation>();
        // Four numbered children, in the order 15, 30, 45, 60.
        numbers.m_Numbers = new[] { "15", "30", "45", "60" }.Select(n => Child(dial, n)).ToList();
        numbers.m_Sparkles = Child(dial, "Sparkles");
        dial.SetActive(true);
        BakingConventionnalTimerHandle handle = new GameObject("Handle").AddComponent<BakingConventionnalTimerHandle>();
        // The oven timer handle drives this number animation and notifies its observers.
        SetField(handle, "m_NumberHintAnimation", numbers);
        Heard heard = new Heard();
        handle.RegisterObserver(heard);
        EngineHost.Frame();
        // All numbers are hidden after waking.
        Assert.All(numbers.m_Numbers, n => Assert.False(n.activeSelf));

        handle.Init(30f);
        EngineHost.Advance(0.6f);
        // Init with 30 shows the second child, the one named 30, and no other.
        Assert.Equal(new[] { false, true, false, false }, numbers.m_Numbers.Select(n => n.activeSelf));
        Assert.True(numbers.m_Sparkles.activeSelf);
        // The sparkles sit one unit in front, at z -1.
        Assert.Equal(new Vector3(0f, 0f, -1f), numbers.m_Sparkles.transform.localPosition);
        // No notification while the number shows.
        Assert.Empty(heard.Args);

        EngineHost.Advance(0.7f);
        // Between 0.6 and 1.3 s the observer gets NUMBER_ANIMATION_OVER exactly once, and the
        // number and sparkles are hidden.
        Assert.Equal(new object[] { BakingConventionnalTimerHandle.events.NUMBER_ANIMATION_OVER }, heard.Args);
        Assert.False(numbers.m_Numbers[1].activeSelf);
        Assert.False(numbers.m_Sparkles.activeSelf);
    }

    [Fact]
    public void SprinklesHint_ItsParticlesCoverTheHintAndPlayOnlyBetweenStartAndStop()
    {
        // The particle prefab the hint loads, registered at its path.
        Prefab(SprinklesHint.PARTICLES_HINT_PREFAB, typeof(ParticleSystem));
        GameObject go = new GameObject("SprinklesHint");
        go.transform.localScale = new Vector3(500f, 400f, 1f);
        MeshRenderer area = go.AddComponent<MeshRenderer>();
        SprinklesHint hint = go.AddComponent<SprinklesHint>();
        EngineHost.Frame();
        // One frame on, the particles are under the hint; the search includes inactive children.
        ParticleSystem particles = go.GetComponentInChildren<ParticleSystem>(true);
        // The hint's own renderer is set to alpha 0.
        Assert.Equal(0f, area.material.color.a);
        // Emission scales with the hint's area: 500 × 400 = 200000 times EMISSION_RATIO, to three
        // places.
        Assert.Equal(500f * 400f * SprinklesHint.EMISSION_RATIO, particles.emissionRate, 3);
        Assert.Equal(SprinklesHint.LOCAL_POSITION, particles.transform.localPosition);
        Assert.False(particles.isPlaying);

        hint.StartAnimation();
        // StartAnimation turns the particles on and plays them at once; StopAnimation turns them
        // off just as fast.
        Assert.True(particles.gameObject.activeSelf);
        Assert.True(particles.isPlaying);

        hint.StopAnimation();
        Assert.False(particles.gameObject.activeSelf);
        Assert.False(particles.isPlaying);
    }

    [Fact]
    public void RevealCanvasHint_FadesInAndOutOverAndOverWhileActiveAndHoldsWhilePaused()
    {
        GameObject go = new GameObject("Hint");
        MeshRenderer mask = go.AddComponent<MeshRenderer>();
        RevealCanvasHint hint = go.AddComponent<RevealCanvasHint>();
        // The mask renderer stays off until the hint is active.
        Assert.False(mask.enabled);

        hint.IsActive = true;
        Assert.True(mask.enabled);
        // Alpha is about half at 0.5 s, and again at 1.5 s on its way down.
        EngineHost.Advance(0.5f);
        Assert.Equal(0.5f, mask.material.color.a, 1);
        EngineHost.Advance(1f);
        Assert.Equal(0.5f, mask.material.color.a, 1);
        // Paused for 3 s, alpha holds at half.
        PauseManager.Instance.Pause();
        EngineHost.Advance(3f);
        Assert.Equal(0.5f, mask.material.color.a, 1);
        PauseManager.Instance.Resume();
        // 0.45 s after resuming, alpha is near zero.
        EngineHost.Advance(0.45f);
        Assert.InRange(mask.material.color.a, 0f, 0.1f);
        // Faded out, it fades in again.
        EngineHost.Advance(0.6f);
        Assert.Equal(0.5f, mask.material.color.a, 1);

        // Turned off, the mask ends disabled with alpha 0.
        hint.IsActive = false;
        EngineHost.Advance(2f);
        Assert.False(mask.enabled);
        Assert.Equal(0f, mask.material.color.a);
    }

    /// <summary>
    /// Records each notification's argument, in order.
    /// </summary>
    private class Heard : IObserver
    {
        public readonly List<object> Args = new List<object>();

        public void OnNotify(ISubject subject, object args)
        {
            Args.Add(args);
        }
    }

    #endregion

    #region Animations

    [Fact]
    public void UnityAnimation_ReportsTheEndOfItsClipOnceAndNotWhilePaused()
    {
        GameObject go = InactiveObject("Animated");
        Animation animation = go.AddComponent<Animation>();
        animation.playAutomatically = false;
        // One 1 s clip named Wave.
        AddClip(animation, "Wave", 1f);
        UnityAnimation unity = go.AddComponent<UnityAnimation>();
        go.SetActive(true);
        List<string> ended = new List<string>();
        unity.m_OnAnimationEnd += ended.Add;

        // A missing clip plays nothing and reports no end, unlike the cycle animations below.
        unity.Play("Missing");
        unity.Play("Wave");
        EngineHost.Advance(0.9f);
        Assert.Empty(ended);
        PauseManager.Instance.Pause();
        EngineHost.Advance(1f);
        Assert.Empty(ended);
        PauseManager.Instance.Resume();
        // The paused second is not counted: 0.9 s, then 1 s after resuming, passes the 1 s clip
        // once.
        EngineHost.Advance(1f);

        Assert.Equal(new[] { "Wave" }, ended);
    }

    [Fact]
    public void UnityCycleAnimation_PlaysTheIntroThenCyclesUntilStopped()
    {
        GameObject go = InactiveObject("Animated");
        Animation animation = go.AddComponent<Animation>();
        animation.playAutomatically = false;
        // A 0.5 s intro and a looping cycle, added under the names the component is given.
        animation.AddClip(new AnimationClip { length = 0.5f }, "Intro");
        animation.AddClip(new AnimationClip { length = 0.5f, wrapMode = WrapMode.Loop }, "Cycle");
        UnityCycleAnimation cycle = go.AddComponent<UnityCycleAnimation>();
        SetField(cycle, "m_IntroClip", "Intro");
        SetField(cycle, "m_CycleClip", "Cycle");
        go.SetActive(true);
        List<string> ended = new List<string>();
        cycle.m_OnAnimationEnd += ended.Add;

        cycle.Play();
        EngineHost.Advance(0.3f);
        // The intro plays at 0.3 s, the cycle by 3.3 s, and no end is reported while it cycles.
        Assert.True(cycle.IsPlaying("Intro"));
        EngineHost.Advance(3f);
        Assert.True(cycle.IsPlaying("Cycle"));
        Assert.Empty(ended);

        // Stop reports the cycle clip as ended, and a missing clip reports its own name at once.
        cycle.Stop();
        cycle.Play("Missing");
        Assert.Equal(new[] { "Cycle", "Missing" }, ended);
    }

    [Fact]
    public void BudgeAnimation_PlaysTheSpritesFirstClipAndReportsItsEnd()
    {
        GameObject go = InactiveObject("Sprite");
        BudgeAnimatedSprite sprite = go.AddComponent<BudgeAnimatedSprite>();
        // Three frames at ten a second make a 0.3 s clip, not looping.
        sprite.AnimationData.AnimationClips.Add(SpriteClip("Blink", false));
        BudgeAnimation budge = go.AddComponent<BudgeAnimation>();
        go.SetActive(true);
        List<string> ended = new List<string>();
        budge.m_OnAnimationEnd += ended.Add;

        // A missing clip plays nothing and reports nothing.
        budge.Play("Missing");
        EngineHost.Advance(0.5f);
        Assert.False(sprite.IsPlaying);
        // With no name given, Play takes the sprite's first clip.
        budge.Play();
        Assert.True(sprite.IsPlaying);
        EngineHost.Advance(0.5f);

        // 0.5 s passes the 0.3 s clip: stopped and reported once.
        Assert.False(sprite.IsPlaying);
        Assert.Equal(new[] { "Blink" }, ended);
    }

    [Fact]
    public void BudgeCycleAnimation_PlaysTheIntroThenCyclesUntilStoppedAndAMissingClipEndsAtOnce()
    {
        GameObject go = InactiveObject("Sprite");
        BudgeAnimatedSprite sprite = go.AddComponent<BudgeAnimatedSprite>();
        // An intro of 0.3 s, then the looping cycle.
        sprite.AnimationData.AnimationClips.Add(SpriteClip("Intro", false));
        sprite.AnimationData.AnimationClips.Add(SpriteClip("Cycle", true));
        BudgeCycleAnimation cycle = go.AddComponent<BudgeCycleAnimation>();
        SetField(cycle, "m_IntroClip", "Intro");
        SetField(cycle, "m_CycleClip", "Cycle");
        go.SetActive(true);
        List<string> ended = new List<string>();
        cycle.m_OnAnimationEnd += ended.Add;

        cycle.Play();
        // The intro plays at once, and by 2 s the cycle does.
        Assert.True(cycle.IsPlaying("Intro"));
        EngineHost.Advance(2f);
        Assert.True(cycle.IsPlaying("Cycle"));
        Assert.True(sprite.IsPlaying);
        Assert.Empty(ended);

        // Stop reports Cycle, and a missing clip reports its own name at once.
        cycle.Stop();
        Assert.False(cycle.IsPlaying());
        cycle.Play("Missing");
        Assert.Equal(new[] { "Cycle", "Missing" }, ended);
    }

    [Fact]
    public void HoverAnimation_BobsAroundWhereItStartsHoldsWhilePausedAndStaysWhereItStops()
    {
        GameObject go = new GameObject("BreadSlice");
        HoverAnimation hover = go.AddComponent<HoverAnimation>();
        // Set after waking: the hover is measured from where the object is at StartHovering.
        go.transform.localPosition = new Vector3(1f, 2f, 0f);

        hover.StartHovering(true);
        List<float> heights = new List<float>();
        for (int i = 0; i < 90; i++)
        {
            EngineHost.Frame();
            heights.Add(go.transform.localPosition.y);
        }
        // Ten units either side of y = 2, so highest 12 and lowest -8; x stays at 1.
        Assert.InRange(heights.Max(), 11.9f, 12f);
        Assert.InRange(heights.Min(), -8f, -7.9f);
        Assert.Equal(1f, go.transform.localPosition.x);

        PauseManager.Instance.Pause();
        Vector3 held = go.transform.localPosition;
        EngineHost.Advance(1f);
        // While paused, the position holds.
        Assert.Equal(held, go.transform.localPosition);
        PauseManager.Instance.Resume();
        EngineHost.Advance(0.1f);
        hover.StopHovering();
        Vector3 stopped = go.transform.localPosition;
        EngineHost.Advance(1f);

        // Once stopped, it stays where it was rather than going back to its start.
        Assert.Equal(stopped, go.transform.localPosition);
    }

    [Fact]
    public void FloatingObject_AfterItsDelayDriftsFromPointToPointAroundWhereItWas()
    {
        GameObject go = InactiveObject("Cloud");
        // Set while inactive, before it wakes.
        go.transform.localPosition = new Vector3(2f, 1f, 0f);
        go.AddComponent<FloatingObject>();
        SetField(go.GetComponent<FloatingObject>(), "m_FloatingRadius", 0.5f);
        go.SetActive(true);

        PauseManager.Instance.Pause();
        EngineHost.Advance(2f);
        PauseManager.Instance.Resume();
        EngineHost.Advance(0.9f);
        // Still in place 0.9 s after resuming, following 2 s paused.
        Assert.Equal(new Vector3(2f, 1f, 0f), go.transform.localPosition);

        HashSet<Vector3> places = new HashSet<Vector3>();
        for (int i = 0; i < 300; i++)
        {
            EngineHost.Frame();
            places.Add(go.transform.localPosition);
            // Every place lies within the 0.5 radius of (2, 1, 0).
            Assert.InRange(Vector3.Distance(go.transform.localPosition, new Vector3(2f, 1f, 0f)), 0f, 0.5001f);
        }
        // More than 100 different places, so it keeps moving.
        Assert.True(places.Count > 100);
    }

    [Fact]
    public void AnimateZAxisRotation_TheYardClockTurnsItsHandByItsAngleInItsTimeAndCallsBackOnce()
    {
        SchoolYardContext.SchoolClock clock = QuarterTurnClock();
        GameObject go = clock.gameObject;
        List<GameObject> struck = new List<GameObject>();

        // The callback gets the hand's object.
        clock.Play(struck.Add);
        EngineHost.Advance(1f);
        // 45 degrees after 1 s: half the angle in half the time.
        Assert.Equal(45f, go.transform.localEulerAngles.z, 0);
        Assert.True(clock.IsAnimating);
        // Longer frames overshoot the end: the last turn is cut to what was left.
        EngineHost.RunFrames(50, 0.03f);

        Assert.Equal(90f, go.transform.localEulerAngles.z, 1);
        Assert.False(clock.IsAnimating);
        // The callback ran once, with the hand.
        Assert.Equal(new[] { go }, struck);
    }

    [Fact]
    public void AnimateZAxisRotation_AClockPlayedAgainFromItsCallbackTurnsItsWholeAngleAgain()
    {
        SchoolYardContext.SchoolClock clock = QuarterTurnClock();
        GameObject go = clock.gameObject;
        List<GameObject> struck = new List<GameObject>();

        // The callback plays the clock again, with a plain recording callback.
        clock.Play(hand => { struck.Add(hand); clock.Play(struck.Add); });
        // Worked: the first turn ends at 2 s; 0.1 s into the second the hand is back near 0 (about
        // 4.5 degrees), not carrying on from 90.
        EngineHost.Advance(2.1f);
        Assert.Single(struck);
        Assert.True(clock.IsAnimating);
        Assert.InRange(go.transform.localEulerAngles.z, 0f, 10f);
        EngineHost.Advance(0.9f);
        // About 45 degrees 1 s into the second turn, then 90 at its end with a second callback.
        Assert.InRange(go.transform.localEulerAngles.z, 40f, 50f);
        EngineHost.Advance(1.5f);

        Assert.Equal(90f, go.transform.localEulerAngles.z, 1);
        Assert.Equal(new[] { go, go }, struck);
    }

    [Fact]
    public void AnimateZAxisRotation_ClockwiseTurnsTheOtherWayAndAContinuousTurnNeverEnds()
    {
        GameObject clockwise = InactiveObject("Clockwise");
        AnimateZAxisRotation turning = clockwise.AddComponent<AnimateZAxisRotation>();
        SetField(turning, "m_RotationAngle", 90f);
        SetField(turning, "m_UseFixedTime", true);
        // Clockwise, with the default time.
        SetField(turning, "m_Clockwise", true);
        clockwise.SetActive(true);
        GameObject wheel = InactiveObject("Wheel");
        AnimateZAxisRotation spinning = wheel.AddComponent<AnimateZAxisRotation>();
        // Starts on waking, without a call to Animate.
        SetField(spinning, "m_StartOnAwake", true);
        SetField(spinning, "m_ContinuousRotation", true);
        SetField(spinning, "m_UseFixedTime", true);
        SetField(spinning, "m_AnimationTime", 4f);
        wheel.SetActive(true);
        int ends = 0;

        turning.Animate(o => ends++);
        EngineHost.Advance(3f);
        // Clockwise lowers the angle, so -90 reads as 270 in euler angles; the callback ran once
        // within 3 s.
        Assert.Equal(270f, clockwise.transform.localEulerAngles.z, 1);
        Assert.Equal(1, ends);
        // A quarter turn a second, on and on.
        Assert.Equal(270f, wheel.transform.localEulerAngles.z, 0);
        // The continuous turn is still running.
        Assert.True(spinning.IsAnimating);
    }

    [Fact]
    public void PlayAnimationRandomly_PlaysWithinItsStartOffsetThenEveryTenToFifteenSecondsButNotWhilePaused()
    {
        GameObject go = new GameObject("Sticker");
        Animation animation = go.AddComponent<Animation>();
        animation.clip = new AnimationClip { name = "Wiggle", length = 1f };
        go.AddComponent<PlayAnimationRandomly>();
        List<float> plays = new List<float>();
        bool wasPlaying = false;
        Action watch = () =>
        {
            // A play counts when the clip starts running forwards; a clip held at speed zero is
            // not a play.
            bool playing = animation.IsPlaying("Wiggle") && animation["Wiggle"].speed > 0f;
            if (playing && !wasPlaying)
            {
                plays.Add(Time.time);
            }
            wasPlaying = playing;
        };

        // 3600 running frames, then 1800 paused ones.
        for (int i = 0; i < 60 * 60; i++)
        {
            EngineHost.Frame();
            watch();
        }
        PauseManager.Instance.Pause();
        for (int i = 0; i < 60 * 30; i++)
        {
            EngineHost.Frame();
            watch();
        }

        // The first play comes within 10 s and each gap is 10 to 15 s, giving 4 to 6 plays; none
        // starts while paused.
        Assert.InRange(plays[0], 0f, 10.1f);
        Assert.InRange(plays.Count, 4, 6);
        Assert.All(plays.Zip(plays.Skip(1), (a, b) => b - a), gap => Assert.InRange(gap, 9.9f, 15.1f));
        Assert.True(plays.Last() < 60.1f);
    }

    [Fact]
    public void PlayAnimationRandomly_StopsAnAnimationGivenInTheInspectorBackOnItsFirstFrame()
    {
        GameObject go = InactiveObject("Sticker");
        Animation animation = go.AddComponent<Animation>();
        animation.clip = new AnimationClip { name = "Wiggle", length = 1f };
        PlayAnimationRandomly random = go.AddComponent<PlayAnimationRandomly>();
        // Given before waking, as the inspector would.
        random.m_Animation = animation;
        go.SetActive(true);
        random.PlayAnimation();
        // Half-way through the 1 s clip.
        EngineHost.Advance(0.5f);

        random.StopAnimation();

        Assert.False(animation.IsPlaying("Wiggle"));
        // The clip is rewound to its start, not left at 0.5 s.
        Assert.Equal(0f, animation["Wiggle"].time);
    }

    // The yard clock's minute hand, turning 90 degrees in two seconds.
    private static SchoolYardContext.SchoolClock QuarterTurnClock()
    {
        GameObject go = InactiveObject("MinuteHand");
        SchoolYardContext.SchoolClock clock = go.AddComponent<SchoolYardContext.SchoolClock>();
        SetField(clock, "m_RotationAngle", 90f);
        SetField(clock, "m_UseFixedTime", true);
        SetField(clock, "m_AnimationTime", 2f);
        // Activated only after its fields are set, so it wakes with them.
        go.SetActive(true);
        return clock;
    }

    private static BudgeSpriteAnimationClip SpriteClip(string name, bool loop)
    {
        // Three frames at 10 a second make a 0.3 s pass.
        return new BudgeSpriteAnimationClip { ClipName = name, Frames = new List<string> { "a", "b", "c" }, FramesPerSecond = 10f, Loop = loop };
    }

    #endregion

    #region Helpers

    private static void AssertNear(Vector3 expected, Vector3 actual, float tolerance)
    {
        // Passes within the tolerance, and names both vectors when it fails.
        Assert.True(Vector3.Distance(expected, actual) <= tolerance, "expected " + expected + ", was " + actual);
    }

    #endregion
}
