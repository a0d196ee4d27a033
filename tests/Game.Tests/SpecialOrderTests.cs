/*
 * These tests check special orders and dynamic challenges by playing the sandwich's bread step and
 * its lunchbox payoff on top of the StepTest base. The constructor builds the shared scene:
 * screen-point camera, plain views, the bread scene, the order card and the payoff anchor. Each
 * test then either loads the order file or starts DynamicOrderManager, plays through PlaySandwich
 * and FinishSandwich, and checks orders, requests, cards and rewards. Restart resets the engine
 * and clears the two order manager singletons, so values asserted afterwards must come back from
 * the save.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json.Nodes;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

// Special orders and challenges: the current order of a recipe shown in the step screens and its
// popups, a request met by the item a step takes, the order completed at the recipe's end (the
// next one unlocked, kept over a restart), and the dynamic orders the start makes (challenges by
// level, items from the icon atlases, rewards unlocked). The sandwich is played through its bread
// screen and its lunchbox payoff; the screens between them answer as plain views. The camera sees
// the game's 1024 x 768 world units.
public class SpecialOrderTests : StepTest
{
    /// <summary>
    /// Only these two step screens run their real views. Every other screen is made a plain view in
    /// the constructor.
    /// </summary>
    private static readonly string[] PLAYED_SCREENS = { "BreadAddToAnchorStepView", "LunchBoxPayoffStepView" };

    public SpecialOrderTests()
    {
        // Order matters: the views must exist before BuildBreadScene and the payoff anchor look
        // them up in Views. The intro view is kept out of the plain views along with the two
        // played screens.
        CameraInScreenPoints();
        PlainViewsExcept(PLAYED_SCREENS.Append("IntroStepView").ToArray());
        Prefab("Prefabs/Cameras/InGamePhotoCamera", typeof(Camera));
        BuildBreadScene();
        BuildSpecialOrderCard();
        // The lunchbox and where the payoff screen shows it.
        Prefab("Prefabs/GameScene/RecipeItem/LunchBoxManager", typeof(RecipeItem), typeof(MeshRenderer));
        View payoff = Views["LunchBoxPayoffStepView"];
        SetField(payoff, "m_MainAnchor", Child(payoff.gameObject, "MainAnchor").transform);
    }

    // ---------- the order shown in the step screens and popups ----------

    [Fact]
    public void TheBreadTheOrderAsksForLightsItsStarOnTheOrderPanelAndInTheFirstSandwichNoOtherIsTaken()
    {
        // With Sandwich_1 completed, the recipe's current order becomes Sandwich_2, which the
        // assertion two seconds after opening confirms.
        FileOrders();
        Order("Sandwich_1").IsCompleted = true;
        OpenStep<BreadAddToAnchorRecipeStep>("Sandwich");
        EngineHost.Advance(2f);
        Assert.Equal("Sandwich_2", RecipeManager.Instance.Recipe.CurrentSpecialOrder.OrderName);

        // A bread the order does not ask for is refused in this sandwich. The anchor stays empty,
        // the card shakes its head and the request's star stays off.
        Tap(TrayItem(Tray(), "WhiteBread"));
        SpecialOrderItem card = SpecialOrderUIController.Instance.SpecialOrderUI.GetComponentInChildren<SpecialOrderItem>(true);
        Assert.Null(BottomBread().Item);
        Assert.True(card.gameObject.activeSelf);
        Assert.True(card.GetComponent<Animation>().IsPlaying("ShakeHead"));
        Assert.False(card.m_RequestContainers[0].m_CompletionStar.gameObject.activeSelf);

        // The requested BrownBread is placed. The request column shows its icon from an atlas and
        // lights its star, and 3.5 s later the card is hidden again.
        Tap(TrayItem(Tray(), "BrownBread"));
        Assert.NotNull(BottomBread().Item);
        Assert.True(card.gameObject.activeSelf);
        SpecialOrderRequestItem request = card.m_RequestContainers[0];
        Assert.Equal("BrownBread", request.RequestValue);
        Assert.Equal("BrownBread", request.m_RequestIcon.GetComponent<BudgeSprite>().SpriteName);
        Assert.NotNull(request.m_RequestIcon.GetComponent<BudgeSprite>().AtlasData);
        Assert.True(request.m_CompletionStar.gameObject.activeSelf);

        EngineHost.Advance(3.5f);
        Assert.False(card.gameObject.activeSelf);
    }

    [Theory]
    [InlineData("BrownBread", "SUCCESS")]
    [InlineData("WhiteBread", "CLOSE")]
    public void TheLunchboxOrderPopupFadesInTheStarsOfTheMetRequestsThenAnswers(string bread, string answer)
    {
        // The theory runs twice: BrownBread meets the order and is answered with SUCCESS, while
        // WhiteBread does not and ends with CLOSE. Turning off the first-time flag lets WhiteBread
        // be placed too.
        bool met = answer == "SUCCESS";
        FileOrders();
        Order("Sandwich_1").IsCompleted = true;
        SaveManager.Instance.Save("Sandwich_IsFirstTimeUserExperience", false);
        OpenStep<BreadAddToAnchorRecipeStep>("Sandwich");
        EngineHost.Advance(2f);
        Tap(TrayItem(Tray(), bread));
        LunchboxSpecialOrdeScenePopup popup = LunchboxOrderPopup(out SidePanel panel, out SpecialOrderItemPause card);
        BudgeSprite star = card.m_RequestContainers[0].m_CompletionStar;

        // The popup is opened by a direct call. At 1.3 s the panel is open and the star shows only
        // if the request was met, still mid-fade (alpha 0.2 to 0.8), and no answer has been sent
        // yet. The answer arrives within the next 2 s.
        popup.OnViewOpened();
        EngineHost.Advance(1.3f);
        Assert.Equal(SidePanel.eState.OPENED, panel.m_State);
        Assert.Equal(met, star.gameObject.activeSelf);
        if (met)
        {
            Assert.InRange(star.color.a, 0.2f, 0.8f);
            Assert.DoesNotContain(answer, Actions);
        }

        EngineHost.Advance(2f);
        Assert.Equal(answer, Actions.Last());
    }

    // ---------- requests met and orders completed ----------

    [Theory]
    [InlineData("BrownBread", true)]
    [InlineData("WhiteBread", false)]
    public void TheOrderACompletedOneUnlocksIsCompletedOnlyWithTheBreadItAsksForAndARestartKeepsBoth(string bread, bool completed)
    {
        // A sandwich made before: its order completed, and its first-time lesson over.
        FileOrders();
        Order("Sandwich_1").IsCompleted = true;
        SaveManager.Instance.Save("Sandwich_IsFirstTimeUserExperience", false);
        // Completing Sandwich_1 is what leaves Sandwich_2 unlocked.
        Assert.False(Order("Sandwich_2").IsLocked);

        PlaySandwich(bread);
        Assert.Equal(completed, Order("Sandwich_2").IsCompleted);
        // Only a met order becomes the newly completed one. Its status also travels as a boolean
        // under SPECIAL_ORDER_STATUS in the last action's parameters.
        Assert.Equal(completed, RecipeManager.Instance.NewlyCompletedSpecialOrder == Order("Sandwich_2"));
        Assert.Equal(completed, LastParameters[RecipeManager.SPECIAL_ORDER_STATUS]);

        Restart();
        FileOrders();
        Assert.True(Order("Sandwich_1").IsCompleted);
        Assert.False(Order("Sandwich_2").IsLocked);
        Assert.Equal(completed, Order("Sandwich_2").IsCompleted);
        // After the restart the order file is loaded again, and completion and unlock come back
        // from the save. Once Sandwich_2 is completed, no incomplete sandwich order remains, so
        // the search returns null.
        Assert.Equal(completed ? null : "Sandwich_2", SpecialOrderManager.Instance.FindFirstIncompleteSpecialOrder("Sandwich")?.OrderName);
    }

    // ---------- dynamic orders (challenges) and rewards ----------

    [Fact]
    public void TheStartGivesEachRecipeTheChallengeOfItsFirstLevelAndARestartKeepsIt()
    {
        // Initialize makes one order per recipe, four in all. Level 1 of the sandwich is named
        // with the "Sandwich_00_" prefix, and its requests are the recipe plus one bread. Kebabs
        // asks for its recipe only.
        DynamicOrderManager.Instance.Initialize();

        Assert.Equal(new[] { "Cupcake", "Kebabs", "Sandwich", "Soup" }, SpecialOrderManager.Instance.SpecialOrders.Select(order => order.Recipe).OrderBy(r => r));
        SpecialOrder sandwich = SpecialOrderManager.Instance.FindFirstIncompleteSpecialOrder("Sandwich");
        Assert.StartsWith("Sandwich_00_", sandwich.OrderName);
        Assert.Equal("Lunchbox3", sandwich.RewardName);
        Assert.Equal(new[] { "Recipe", "Bread" }, sandwich.Requests.Select(request => request.RequestType));
        Assert.Equal(new[] { "RecipeIcons", "BreadIcons" }, sandwich.Requests.Select(request => request.IconPath));
        Assert.Contains(sandwich.Requests[1].RequestValue, new[] { "WhiteBread", "BrownBread" });
        Assert.Equal(new[] { "Recipe" }, SpecialOrderManager.Instance.FindFirstIncompleteSpecialOrder("Kebabs").Requests.Select(request => request.RequestType));

        // A restart followed by a new Initialize restores the same order name, request values and
        // reward from the save, instead of drawing new ones.
        Restart();
        DynamicOrderManager.Instance.Initialize();
        SpecialOrder restored = SpecialOrderManager.Instance.FindFirstIncompleteSpecialOrder("Sandwich");
        Assert.Equal(sandwich.OrderName, restored.OrderName);
        Assert.Equal(sandwich.Requests.Select(request => request.RequestValue), restored.Requests.Select(request => request.RequestValue));
        Assert.Equal("Lunchbox3", restored.RewardName);
    }

    [Fact]
    public void TwoSandwichesMadeAsTheChallengesAskCompleteOneLevelThenTheNextAndARestartKeepsTheReward()
    {
        DynamicOrderManager.Instance.Initialize();
        SpecialOrder challenge = SpecialOrderManager.Instance.FindFirstIncompleteSpecialOrder("Sandwich");
        Assert.False(RewardManager.IsAchievementComplete("Lunchbox3"));

        // Playing the bread the challenge asks for completes it and grants its "Lunchbox3" reward.
        // The completed challenge leaves the order list, and level 2 ("Sandwich_01_") takes its
        // place.
        PlaySandwich(challenge.Requests[1].RequestValue);

        Assert.True(challenge.IsCompleted);
        Assert.True(RewardManager.IsAchievementComplete("Lunchbox3"));
        SpecialOrder next = SpecialOrderManager.Instance.FindFirstIncompleteSpecialOrder("Sandwich");
        Assert.StartsWith("Sandwich_01_", next.OrderName);
        Assert.DoesNotContain(challenge, SpecialOrderManager.Instance.SpecialOrders);

        PlaySandwich(next.Requests[1].RequestValue);

        Assert.True(next.IsCompleted);
        Assert.Same(next, RecipeManager.Instance.NewlyCompletedSpecialOrder);
        // The next challenge is made (named after the clock's second, as the one just done here).
        Assert.NotSame(next, SpecialOrderManager.Instance.SpecialOrders.Single(order => order.Recipe == "Sandwich"));

        // The reward's completion is read back after the restart.
        Restart();
        Assert.True(RewardManager.IsAchievementComplete("Lunchbox3"));
    }

    [Fact]
    public void TheHintShowsTheBreadTheChallengeAsksForWhenTheBreadScreenOpensAndNothingAtAStepThatTakesNoRequest()
    {
        DynamicOrderManager.Instance.Initialize();
        string bread = SpecialOrderManager.Instance.FindFirstIncompleteSpecialOrder("Sandwich").Requests[1].RequestValue;
        SpecialOrderHint breadHint = AddHint(Views["BreadAddToAnchorStepView"]);
        SpecialOrderHint payoffHint = AddHint(Views["LunchBoxPayoffStepView"]);

        // 1.6 s after the bread screen opens, the hint's card has moved to its displayed anchor
        // and shows the requested bread.
        OpenStep<BreadAddToAnchorRecipeStep>("Sandwich");
        EngineHost.Advance(1.6f);
        SpecialOrderItem card = breadHint.GetComponentInChildren<SpecialOrderItem>(true);
        Assert.Equal(breadHint.m_DisplayedAnchor.position, card.transform.position);
        Assert.Equal(bread, card.m_RequestContainers[0].RequestValue);

        Tap(TrayItem(Tray(), bread));
        FinishSandwich();
        // The payoff step takes no request, so its hint never creates a card.
        Assert.Null(payoffHint.GetComponentInChildren<SpecialOrderItem>(true));
    }

    [Fact]
    public void AChallengeAsksForTheAtlasItemsLessIgnoredAndInactiveOnesAndForLockedOnesOnlyWhenItsLevelDoes()
    {
        // The filling atlas holds four names. Cheese is ignored in the XML, Tuna is inactive, and
        // Egg is locked behind the "UnlockAllFillings" product. Level 1 has no lockedItems count,
        // so across ten redraws every drawn item is Ham or a bread.
        Atlas("FillingIcons", "Ham", "Cheese", "Tuna", "Egg");
        new GameObject("ActiveItemManager").AddComponent<ActiveItemManager>().m_InactiveItems.Add("Tuna");
        LockedItems("{\"Egg\": [\"UnlockAllFillings\"]}");
        EngineHost.AddResource("XML/Recipes/DynamicOrders", new TextAsset(
            "<DynamicOrders recipeIconPath=\"RecipeIcons\">"
            + "<ItemCategory name=\"Filling\" iconPath=\"FillingIcons\"><Ignore name=\"Cheese\"/></ItemCategory>"
            + "<ItemCategory name=\"Bread\" iconPath=\"BreadIcons\"/>"
            + "<Recipe name=\"Sandwich\"><Items><ItemCategory name=\"Filling\"/><ItemCategory name=\"Bread\"/></Items><Challenges>"
            + "<Challenge level=\"1\" items=\"2\"/><Challenge level=\"2\" items=\"2\" lockedItems=\"1\"/></Challenges></Recipe>"
            + "</DynamicOrders>"));
        DynamicOrderManager.Instance.Initialize();

        for (int order = 0; order < 10; order++)
        {
            SpecialOrder levelOne = SpecialOrderManager.Instance.FindFirstIncompleteSpecialOrder("Sandwich");
            Assert.StartsWith("Sandwich_00_", levelOne.OrderName);
            Assert.Equal(3, levelOne.Requests.Count);
            Assert.All(levelOne.Requests.Skip(1), request => Assert.Contains(request.RequestValue, new[] { "Ham", "WhiteBread", "BrownBread" }));
            DynamicOrderManager.Instance.ResetChallange("Sandwich");
        }

        // Completing level 1 moves to level 2 ("Sandwich_01_"). Its lockedItems="1" forces one
        // locked item, and the only locked filling is Egg.
        DynamicOrderManager.Instance.CompleteOrder(SpecialOrderManager.Instance.FindFirstIncompleteSpecialOrder("Sandwich"));
        SpecialOrder levelTwo = SpecialOrderManager.Instance.FindFirstIncompleteSpecialOrder("Sandwich");
        Assert.StartsWith("Sandwich_01_", levelTwo.OrderName);
        Assert.Equal(new[] { "Recipe", "Filling", "Bread" }, levelTwo.Requests.Select(request => request.RequestType));
        Assert.Equal("Egg", levelTwo.Requests[1].RequestValue);

        // Once the product is bought, Egg is no longer locked, so over ten redraws the filling is
        // Ham or Egg.
        InAppStore.Instance.SetPurchasedForTest("UnlockAllFillings");
        for (int order = 0; order < 10; order++)
        {
            DynamicOrderManager.Instance.ResetChallange("Sandwich");
            Assert.Contains(SpecialOrderManager.Instance.FindFirstIncompleteSpecialOrder("Sandwich").Requests[1].RequestValue, new[] { "Ham", "Egg" });
        }
    }

    [Fact]
    public void AChallengeWhoseCategoryHasNoActiveItemAsksForTheRecipeOnly()
    {
        // The category's only item, Tuna, is inactive. The challenge therefore drops the category
        // and asks for the recipe alone, although its level asks for one item.
        Atlas("FillingIcons", "Tuna");
        new GameObject("ActiveItemManager").AddComponent<ActiveItemManager>().m_InactiveItems.Add("Tuna");
        EngineHost.AddResource("XML/Recipes/DynamicOrders", new TextAsset(
            "<DynamicOrders recipeIconPath=\"RecipeIcons\">"
            + "<ItemCategory name=\"Filling\" iconPath=\"FillingIcons\"/>"
            + "<Recipe name=\"Sandwich\"><Items><ItemCategory name=\"Filling\"/></Items><Challenges>"
            + "<Challenge level=\"1\" items=\"1\"/></Challenges></Recipe>"
            + "</DynamicOrders>"));
        DynamicOrderManager.Instance.Initialize();

        SpecialOrder order = SpecialOrderManager.Instance.FindFirstIncompleteSpecialOrder("Sandwich");
        Assert.StartsWith("Sandwich_00_", order.OrderName);
        Assert.Equal(new[] { "Recipe" }, order.Requests.Select(request => request.RequestType));
    }

    // ---------- helpers ----------

    private static SpecialOrder Order(string name)
    {
        // Single throws unless exactly one loaded order has this name.
        return SpecialOrderManager.Instance.SpecialOrders.Single(order => order.OrderName == name);
    }

    // The settings with this table of paid items (item -> the products that unlock it).
    private static void LockedItems(string json)
    {
        // Reads the game's Configuration.json from the resources root, replaces its LockedItems
        // entry, and registers the result as the "Configuration" resource so later loads see the
        // new table.
        JsonObject settings = JsonNode.Parse(File.ReadAllText(Path.Combine(EngineHost.ResourcesRoot, "Configuration.json"))).AsObject();
        settings["LockedItems"] = JsonNode.Parse(json);
        EngineHost.AddResource("Configuration", new TextAsset(settings.ToJsonString()));
    }

    // A placeholder icon atlas holding only its sprite names.
    private static void Atlas(string iconPath, params string[] sprites)
    {
        GameObject atlas = new GameObject(iconPath);
        // Registered under SpriteCollections/Tray/Icons/ plus the icon path, the same path given
        // as iconPath in the dynamic orders XML.
        atlas.AddComponent<BudgeSpriteAtlasData>().SpriteDataList = sprites.Select(sprite => new SpriteData { name = sprite }).ToList();
        EngineHost.AddResource("SpriteCollections/Tray/Icons/" + iconPath, atlas);
    }

    // The game closed and opened again: the engine and the game's managers start over from the save.
    private static void Restart()
    {
        EngineHost.Reset();
        DropOrderManagers();
    }

    // Drops the order managers (kept from being finalized, which would clear the next instance).
    private static void DropOrderManagers()
    {
        // Uses reflection on the private static m_Instance of each of the two types. A finalize is
        // suppressed only when an instance exists, and the field is then set to null for both
        // types.
        foreach (Type singleton in new[] { typeof(SpecialOrderManager), typeof(DynamicOrderManager) })
        {
            FieldInfo instance = singleton.GetField("m_Instance", BindingFlags.NonPublic | BindingFlags.Static);
            if (instance.GetValue(null) != null)
            {
                GC.SuppressFinalize(instance.GetValue(null));
            }
            instance.SetValue(null, null);
        }
    }

    // Plays the sandwich from its bread screen: the bread tapped in the tray, then on to the
    // lunchbox payoff, which ends the recipe.
    private void PlaySandwich(string bread)
    {
        // The 2 s advance lets the bread screen open before the tap. The bottom bread anchor must
        // then hold the tapped bread.
        OpenStep<BreadAddToAnchorRecipeStep>("Sandwich");
        EngineHost.Advance(2f);
        Tap(TrayItem(Tray(), bread));
        Assert.Equal(bread, BottomBread().ItemId);
        FinishSandwich();
    }

    // Goes on from the current step to the lunchbox payoff, which ends the recipe.
    private void FinishSandwich()
    {
        RecipeManager manager = RecipeManager.Instance;
        // Steps forward one frame at a time. It stops when the payoff step is current, or earlier
        // if the main menu has already been requested.
        while (!(manager.GetCurrentRecipeStep() is LunchBoxPayoffRecipeStep) && FlowManager.Instance.LastAction != "GO_TO_MAIN_MENU")
        {
            manager.GoToNextStep();
            EngineHost.Frame();
        }
        EngineHost.Advance(1f);
        Assert.Equal("GO_TO_MAIN_MENU", Actions.Last());
        // The lunchbox slides out and the payoff screen closes, which ends the recipe.
        EngineHost.Advance(2f);
    }

    // The screen's special order hint: the order's card slides down to its anchor.
    private static SpecialOrderHint AddHint(View view)
    {
        SpecialOrderHint hint = Child(view.gameObject, "SpecialOrderHint").AddComponent<SpecialOrderHint>();
        // At (0, 250) in the 1024 by 768 view, and at z -20 in front of the scene.
        hint.m_DisplayedAnchor = Child(hint.gameObject, "Displayed", new Vector3(0f, 250f, -20f)).transform;
        return hint;
    }

    private static RecipeItemAnchor BottomBread()
    {
        // Single throws unless the scene has exactly one bottom bread anchor.
        return Object.FindObjectsOfType<RecipeItemAnchor>().Single(anchor => anchor.AnchorType == "BottomBreadAnchor");
    }

    // The bread screen: the sandwich's bottom bread anchor, the breads, and the listener that passes
    // the added items on to the special order panel.
    private void BuildBreadScene()
    {
        GameObject sandwich = InactiveObject("Sandwich");
        sandwich.AddComponent<Dessert>();
        // What the sandwich shows: its width brings it in from the side of the screen.
        Child(sandwich, "Picture", Vector3.zero, typeof(MeshRenderer)).GetComponent<MeshRenderer>().localBounds = new Bounds(Vector3.zero, new Vector3(200f, 100f, 1f));
        GameObject anchor = Child(sandwich, "BottomBreadAnchor");
        // A 100 by 100 collider so that a bread tapped in the tray has an anchor to land on. The
        // anchor type string is what BottomBread searches for.
        anchor.AddComponent<BoxCollider>().size = new Vector3(100f, 100f, 1f);
        SetField(anchor.AddComponent<RecipeItemAnchor>(), "m_AnchorType", "BottomBreadAnchor");
        EngineHost.AddResource("Prefabs/GameScene/Dessert/Sandwich", sandwich);
        foreach (string bread in new[] { "WhiteBread", "BrownBread" })
        {
            // Both breads are registered inactive under the path the bread tray loads from.
            EngineHost.AddResource("Prefabs/GameScene/AnchorItems/Breads/" + bread, InactiveObject(bread));
        }

        View view = Views["BreadAddToAnchorStepView"];
        GameObject setupObject = Child(view.gameObject, "SceneSetup");
        setupObject.AddComponent<AddToAnchorsSceneSetup>().m_AnchorContainerAnchor = Child(setupObject, "SandwichAnchor", new Vector3(0f, 120f, 0f)).transform;
        // At (450, -330) the next button sits near the lower right corner of the 1024 by 768 view
        // (half sizes 512 by 384).
        AddNextButton(view, new Vector3(450f, -330f, -10f), new Vector3(100f, 100f, 1f));
        Child(view.gameObject, "SpecialOrderListener").AddComponent<CommonRecipeStepListener>();
    }

    // The special order card the panel shows: the friend's head that shakes, one request column
    // (its icon and star) and the completion star.
    private static void BuildSpecialOrderCard()
    {
        GameObject card = InactiveObject("SpecialOrderItem");
        SpecialOrderItem item = card.AddComponent<SpecialOrderItem>();
        // The 0.5 s "ShakeHead" clip is the animation the refused-bread test expects to be
        // playing.
        AddClip(card.AddComponent<Animation>(), "ShakeHead", 0.5f);
        item.m_Star = Child(card, "Star");
        item.m_RequestContainerSize = card.AddComponent<BoxCollider>();
        item.m_RequestContainerSize.size = new Vector3(200f, 100f, 1f);
        // The card has a single request column, which the tests reach as m_RequestContainers[0].
        item.m_RequestContainers.Add(RequestColumn(card));
        EngineHost.AddResource("Prefabs/GameScene/SpecialOrderItem", card);
    }

    private static SpecialOrderRequestItem RequestColumn(GameObject card)
    {
        SpecialOrderRequestItem request = Child(card, "Request").AddComponent<SpecialOrderRequestItem>();
        request.m_RequestIcon = Child(request.gameObject, "Icon");
        request.m_RequestIcon.AddComponent<BudgeSprite>();
        request.m_CompletionStar = Child(request.gameObject, "Star").AddComponent<BudgeSprite>();
        // The star starts hidden, so the tests can read its activeSelf as "this request was met".
        request.m_CompletionStar.gameObject.SetActive(false);
        return request;
    }

    // The lunchbox's order popup: a side panel with its OK button and the order's card (one request
    // column, its layouts for one and two requests).
    private static LunchboxSpecialOrdeScenePopup LunchboxOrderPopup(out SidePanel panel, out SpecialOrderItemPause card)
    {
        GameObject popupObject = InactiveObject("LunchboxOrderPopup");
        LunchboxSpecialOrdeScenePopup popup = popupObject.AddComponent<LunchboxSpecialOrdeScenePopup>();
        panel = popupObject.AddComponent<SidePanel>();
        GameObject cardObject = Child(popupObject, "Card");
        card = cardObject.AddComponent<SpecialOrderItemPause>();
        card.m_Star = Child(cardObject, "Star");
        card.m_RequestContainerSize = cardObject.AddComponent<BoxCollider>();
        card.m_RequestContainers.Add(RequestColumn(cardObject));
        // Two layout anchors, for one and for two requests, in that order.
        SetField(card, "m_ItemRewardAnchors", new[] { "OneRequest", "TwoRequests" }.Select(name => Child(cardObject, name)).ToList());
        GameObject ok = Child(popupObject, "OK", new Vector3(0f, -200f, 0f));
        ok.AddComponent<BoxCollider>();
        SetField(popup, "m_OKButton", ok.AddComponent<UIButton>());
        SetField(popup, "m_Panel", panel);
        SetField(popup, "m_SpecialOrderItem", card);
        // The popup object is activated only after every field is set. The test still calls
        // OnViewOpened itself.
        popupObject.SetActive(true);
        return popup;
    }
}
