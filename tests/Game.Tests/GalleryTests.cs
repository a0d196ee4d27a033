/*
 * Drives the lunchbox gallery through GalleryItemManager and the real save folder. Each test saves
 * solid-colour lunchboxes as the save step does, then checks the files on disk, what a fresh
 * manager reads back after Restart, the slots a LunchboxGalleryController fills, the polaroid a
 * slot tap opens, and the sharing paths. Colour(n, texture) gives every texture of every lunchbox
 * its own colour, so Pixel on a loaded or displayed texture shows which saved file ended up where.
 * The constructor registers the shape prefabs before any save or slot looks a shape up by its id.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

// The gallery of lunchboxes: the saved photos on disk, the gallery's slots, the polaroid that a slot
// opens, and sharing a photo to the library or by e-mail. The lunchboxes are saved as the save
// step (SaveDessertStepView) saves them: GalleryItemManager.SaveLunchboxPhotosToGallery with the
// five textures the customisation step rendered and the shape's id.
public class GalleryTests : StepTest
{
    /// <summary>
    /// Indexes of the five textures in the order SaveLunchbox passes them; they set Colour's green
    /// channel to 40 × index + 10, so the five textures of one lunchbox are 10, 50, 90, 130 and 170
    /// in green.
    /// </summary>
    private const int THUMBNAIL = 0, SURFACE = 1, THUMBNAIL_STICKERS = 2, STICKERS = 3, GLITTER = 4;

    /// <summary>
    /// The six file suffixes of one saved item, listed in ordinal order so they can be compared
    /// with the sorted directory listing; six files per item is where the counts 48 (8 items) and
    /// 12 (2 items) below come from.
    /// </summary>
    private static readonly string[] FILES = { "FullRes.png", "FullResStickers.png", "Glitter.png", "Shape.txt", "Thumbnail.png", "ThumbnailStickers.png" };

    public GalleryTests()
    {
        // Registered for every test, before any save, slot or polaroid instantiates a shape by its
        // id under Prefabs/Cafeteria or Prefabs/LunchboxCustomization/LunchboxShapes.
        BuildLunchboxPrefabs();
    }

    [Fact]
    public void ASavedLunchboxIsWrittenToTheGalleryFolderAndComesBackAtTheNextStart()
    {
        // The shape id (Lunchbox2) and the colour index (1) differ, so the shape file and the
        // texture files are checked independently of each other.
        SaveLunchbox("Lunchbox2", 1);

        // The first item saved gets index 0, so every file is GalleryItem_0_ plus a suffix; the
        // listing is sorted ordinally to line up with FILES.
        Assert.Equal(FILES.Select(file => "GalleryItem_0_" + file),
            Directory.GetFiles(GameConstants.DIRECTORY_OF_FOOD_GALLERY_IMAGES).Select(Path.GetFileName).OrderBy(name => name, StringComparer.Ordinal));

        // Everything asserted after this line goes through a new manager, so it can only pass if
        // the six files are read back from the folder.
        Restart();
        GalleryItemData item = Assert.Single(GalleryItemManager.Instance.GalleryItems);
        // Only the shape id and the thumbnails are loaded explicitly before being read; the full
        // resolution textures are read straight from their properties.
        item.LoadShapeID();
        item.LoadThumbnail();
        item.LoadThumbnailGlitter();
        Assert.Equal("Lunchbox2", item.ShapeID);
        // Colour(1, THUMBNAIL) is (20, 10, 200, 255); the checks that follow differ only in green,
        // so a file loaded into the wrong texture fails on that channel.
        Assert.Equal(Colour(1, THUMBNAIL), Pixel(item.Thumbnail));
        Assert.Equal(Colour(1, THUMBNAIL_STICKERS), Pixel(item.ThumbnailStickerTexture));
        Assert.Equal(Colour(1, GLITTER), Pixel(item.ThumbnailGlitter));
        Assert.Equal(Colour(1, SURFACE), Pixel(item.FullResolutionTexture));
        Assert.Equal(Colour(1, STICKERS), Pixel(item.FullResolutionStickerTexture));
    }

    [Fact]
    public void TheEighthLunchboxFillsTheGalleryAndTheNinthDeletesTheOldestFromTheDisk()
    {
        // Eight saves fill the gallery: 8 items × 6 files = 48 files.
        for (int i = 1; i <= 8; i++)
        {
            SaveLunchbox("Lunchbox" + i, i);
        }
        Assert.Equal(8, GalleryItemManager.Instance.GalleryItems.Count);
        Assert.Equal(48, Directory.GetFiles(GameConstants.DIRECTORY_OF_FOOD_GALLERY_IMAGES).Length);

        // The ninth save leaves 8 items and 48 files: the oldest item's six files go as the new
        // item's six are written.
        SaveLunchbox("Lunchbox9", 9);
        Assert.Equal(48, Directory.GetFiles(GameConstants.DIRECTORY_OF_FOOD_GALLERY_IMAGES).Length);

        // After the restart the loaded order is the save order with the first lunchbox gone.
        Restart();
        var items = GalleryItemManager.Instance.GalleryItems;
        foreach (GalleryItemData item in items)
        {
            item.LoadShapeID();
        }
        // Enumerable.Range(2, 8) yields 2 to 9, so the expected ids are Lunchbox2 to Lunchbox9.
        Assert.Equal(Enumerable.Range(2, 8).Select(i => "Lunchbox" + i), items.Select(item => item.ShapeID));
        // items[0] holds what was the second save (red 40) and items[7] the ninth (red 180), so
        // the files moved with their items.
        Assert.Equal(Colour(2, SURFACE), Pixel(items[0].FullResolutionTexture));
        Assert.Equal(Colour(9, SURFACE), Pixel(items[7].FullResolutionTexture));
    }

    [Fact]
    public void ALunchboxWhoseSaveWasCutShortDoesNotHideTheLaterOnesAtTheNextStart()
    {
        // Three saves get indexes 0, 1 and 2; removing one file of index 1 below leaves that item
        // incomplete on disk.
        for (int i = 1; i <= 3; i++)
        {
            SaveLunchbox("Lunchbox" + i, i);
        }
        // The second lunchbox lost its glitter file.
        File.Delete(Path.Combine(GameConstants.DIRECTORY_OF_FOOD_GALLERY_IMAGES, "GalleryItem_1_Glitter.png"));

        Restart();
        var items = GalleryItemManager.Instance.GalleryItems;
        foreach (GalleryItemData item in items)
        {
            item.LoadShapeID();
        }
        // The incomplete item is skipped and the one after it still loads.
        Assert.Equal(new[] { "Lunchbox1", "Lunchbox3" }, items.Select(item => item.ShapeID));
        // The loaded items are renumbered 0 and 1 rather than keeping 0 and 2, so ItemIndex
        // follows the position in the list.
        Assert.Equal(new[] { 0, 1 }, items.Select(item => item.ItemIndex));
        // items[1] carries lunchbox 3's surface (red 60), so the renumbering kept each item's own
        // files.
        Assert.Equal(Colour(3, SURFACE), Pixel(items[1].FullResolutionTexture));
    }

    [Fact]
    public void TheGallerySlotsShowTheSavedLunchboxesAndATapOpensThePolaroid()
    {
        // Two items: shape Lunchbox1 with the colours of n = 1, then shape Lunchbox3 with those of
        // n = 2.
        SaveLunchbox("Lunchbox1", 1);
        SaveLunchbox("Lunchbox3", 2);
        Restart();
        // The polaroid view is wired before the tap, so the action the tap triggers finds its
        // anchors and photo camera in place.
        GalleryPolaroidView polaroid = BuildPolaroid();

        // Three anchors but only two items: the slot count follows the items, and the third anchor
        // stays empty.
        LunchboxGalleryController gallery = BuildGallery(3);
        Assert.Equal(2, gallery.Slots.Count);
        SelneRen second = gallery.Slots[1].GetComponentInChildren<SelneRen>();
        Assert.Equal("Lunchbox3", gallery.Slots[1].GetComponent<GalleryDataSlotItem>().GalleryItem.ShapeID);
        // The small shape in the slot shows the thumbnail and glitter textures of item 1, not its
        // full resolution ones.
        Assert.Equal(Colour(2, THUMBNAIL), Pixel(second.SurfaceTexture.material.mainTexture));
        Assert.Equal(Colour(2, GLITTER), Pixel(second.GlitterTexture.material.mainTexture));

        // The slot button sits at z -1 in front of its anchor with a 1.5-unit box collider, so a
        // tap at its position reaches it.
        Tap(gallery.Slots[1].GetComponentInChildren<UIButton>().transform.position);

        // The tap triggers GO_TO_GALLERY_POLAROID with the slot item's index (1) as
        // GALLERY_TEXTURE_INDEX, and that opens the polaroid view built above.
        Assert.Equal("GO_TO_GALLERY_POLAROID", Actions.Last());
        Assert.Equal(1, LastParameters["GALLERY_TEXTURE_INDEX"]);
        Assert.Same(polaroid, CurrentView<GalleryPolaroidView>());
        // A full-size shape is built under each of the polaroid's anchors; the full screen one
        // carries both the surface and the sticker textures of item 1.
        LunchboxShape fullScreen = Anchor(polaroid, "m_FullScreenLunchboxAnchor").GetComponentInChildren<LunchboxShape>();
        Assert.Equal("Lunchbox3", fullScreen.name);
        Assert.Equal(Colour(2, SURFACE), Pixel(fullScreen.SelneRenTextures.SurfaceTexture.material.mainTexture));
        Assert.Equal(Colour(2, STICKERS), Pixel(fullScreen.SelneRenTextures.SurfaceTextureStickers.material.mainTexture));
        LunchboxShape onPolaroid = Anchor(polaroid, "m_PolaroidLunchboxAnchor").GetComponentInChildren<LunchboxShape>();
        Assert.Equal(Colour(2, SURFACE), Pixel(onPolaroid.SelneRenTextures.SurfaceTexture.material.mainTexture));
    }

    [Fact]
    public void AGalleryWithFewerSlotsDeletesTheOldestLunchboxesAndLeavingItReleasesTheTextures()
    {
        for (int i = 1; i <= 3; i++)
        {
            SaveLunchbox("Lunchbox" + i, i);
        }
        Restart();

        // Two anchors for three saved items: building the gallery keeps the two newest and deletes
        // the oldest's files, leaving 2 × 6 = 12.
        LunchboxGalleryController gallery = BuildGallery(2);
        Assert.Equal(2, gallery.Slots.Count);
        Assert.Equal(new[] { "Lunchbox2", "Lunchbox3" }, GalleryItemManager.Instance.GalleryItems.Select(item => item.ShapeID));
        Assert.Equal(12, Directory.GetFiles(GameConstants.DIRECTORY_OF_FOOD_GALLERY_IMAGES).Length);
        GalleryItemData shown = GalleryItemManager.Instance.GalleryItems[0];
        // Filling the slots loaded the first shown item's thumbnail.
        Assert.NotNull(shown.Thumbnail);

        // Destroy takes effect at the end of the frame, so one frame runs before checking that
        // leaving the gallery released the textures.
        UnityEngine.Object.Destroy(gallery.gameObject);
        EngineHost.Frame();

        Assert.Null(shown.Thumbnail);
        Assert.Null(shown.ThumbnailStickerTexture);
        // The item's files stay and the manager still lists both items; only the loaded textures
        // are dropped.
        Assert.True(shown.Exist());
        Assert.Equal(2, GalleryItemManager.Instance.GalleryItems.Count);
    }

    [Fact]
    public void ANewestFirstGalleryKeepsItsOrderWhenALunchboxIsTakenOut()
    {
        for (int i = 1; i <= 3; i++)
        {
            SaveLunchbox("Lunchbox" + i, i);
        }
        Restart();
        // newestFirst sets m_ReverseOrder, so the three slots are filled newest first.
        LunchboxGalleryController gallery = BuildGallery(3, true);
        // The anchors are taken by name before the removal so they can be compared with the slots'
        // parents after it; they come in hierarchy order, Slot0 first.
        Transform[] anchors = gallery.GetComponentsInChildren<Transform>().Where(t => t.name.StartsWith("Slot")).ToArray();

        // The cafeteria takes out the lunchbox picked for the recipe (the second one saved).
        gallery.RemoveItemByAddedIndex(1);

        // With Lunchbox2 taken out, Lunchbox3 stays on Slot0 and Lunchbox1 moves up onto Slot1:
        // the newest-first order holds and the slots are packed onto the first anchors.
        Assert.Equal(new[] { "Lunchbox3", "Lunchbox1" }, gallery.Slots.Select(slot => slot.GetComponent<GalleryDataSlotItem>().GalleryItem.ShapeID));
        Assert.Same(anchors[0], gallery.Slots[0].transform.parent);
        Assert.Same(anchors[1], gallery.Slots[1].transform.parent);
    }

    [Fact]
    public void ThePolaroidShareButtonSavesThePhotoToTheLibrary()
    {
        SaveLunchbox("Lunchbox1", 1);
        GalleryPolaroidView polaroid = BuildPolaroid();
        // The share button is placed at (4, -3, -5) on the polaroid, in front of the other
        // objects, so the tap reaches it.
        ShareButton share = ShareButtonOn(polaroid);
        // The polaroid is opened with the same action and parameter a slot tap triggers, for item
        // 0; one frame lets the view set itself up.
        FlowManager.Instance.TriggerAction("GO_TO_GALLERY_POLAROID", new System.Collections.Generic.Dictionary<string, object> { { "GALLERY_TEXTURE_INDEX", 0 } });
        EngineHost.Frame();

        Tap(share.transform.position);

        string photo = Assert.Single(Directory.GetFiles(SharingManager.PhotoLibraryFolder));
        // The library file is named after item 0, and the photo is 1024 × 768, not the 8 × 6 of
        // the saved textures.
        Assert.Equal("My lunchbox_0.png", Path.GetFileName(photo));
        Texture2D saved = new Texture2D(2, 2);
        saved.LoadImage(File.ReadAllBytes(photo));
        Assert.Equal((1024, 768), (saved.width, saved.height));
        Assert.Equal(new[] { "Your photo has been saved." }, NativeMessageBox.Shown);
        // After one share the button is disabled, and a message box was shown once with the saved
        // text.
        Assert.False(share.m_IsEnabled);
    }

    [Fact]
    public void SendingAnEmailWritesTheAttachmentAndHandsTheMailToTheService()
    {
        Texture2D photo = Solid(Colour(1, SURFACE));

        // The arguments after the file name are text keys and the recipe name; the mail text
        // checked below holds the strings they were turned into.
        SharingController.SendEmail(photo, "Email", "Lunchbox.png", "EMAIL_ATTACHMENT_NAME", "SANDWICH", "INGREDIENTS_TITLE", "INSTRUCTIONS_TITLE", "Sandwich");

        // The attachment is written under temporaryCachePath, in a folder named by the second
        // argument and with the third as its file name.
        string attachment = Path.Combine(Application.temporaryCachePath, "Email", "Lunchbox.png");
        Texture2D written = new Texture2D(2, 2);
        Assert.True(written.LoadImage(File.ReadAllBytes(attachment)));
        Assert.Equal(Colour(1, SURFACE), Pixel(written));
        // The outbox holds the mail's text as Mail_0.txt and a byte-identical copy of the
        // attachment as Mail_0_Lunchbox.png.
        Assert.Equal("Subject: Club Sandwich\nAttachment: My lunchbox (image/png)\n\nIngredients Instructions a club sandwich",
            File.ReadAllText(Path.Combine(SharingManager.OutboxFolder, "Mail_0.txt")));
        Assert.Equal(File.ReadAllBytes(attachment), File.ReadAllBytes(Path.Combine(SharingManager.OutboxFolder, "Mail_0_Lunchbox.png")));
    }

    [Fact]
    public void TheGallerySaverWritesTheRecipeTextsFromItsKeysWithTheAddedIngredients()
    {
        // One frame runs after loading the recipe before its steps are read.
        RecipeManager.Instance.LoadRecipe("Cupcake");
        EngineHost.Frame();
        // The first step that adds ingredients gets Flour and Egg; they show as the first
        // ingredient line and as the first instruction.
        AddIngredientsRecipeStep adding = Enumerable.Range(0, RecipeManager.Instance.Recipe.NbRecipeSteps)
            .Select(i => RecipeManager.Instance.Recipe.GetRecipeStep(i)).OfType<AddIngredientsRecipeStep>().First();
        adding.AddIngredientsForStep("Flour", 1f, BakingEnums.eIngredientUnit.UNIT);
        adding.AddIngredientsForStep("Egg", 1f, BakingEnums.eIngredientUnit.UNIT);
        bool saved = false;

        // SaveToGallery completes on a later frame: the callback has not run when the call returns
        // and has run after one frame.
        RecipeGallerySaver.Instance.SaveToGallery(FlowManager.Instance.CurrentView, () => saved = true);
        Assert.False(saved);
        EngineHost.Frame();

        Assert.True(saved);
        CompletedRecipeData recipe = RecipeGallerySaver.Instance.CompletedRecipeData;
        Assert.Equal("Cupcakes", recipe.RecipeTitle);
        Assert.Equal("Ingredients", recipe.IngredientHeader);
        // Each line is followed by a line holding '/'; the added ingredients carry an @ in the
        // ingredient list but none in the first instruction.
        Assert.Equal("@flour, @egg\n/\nFood coloring\n/\nIcing\n/\nSprinkles and decorations\n/\n", recipe.Ingredients);
        Assert.Equal("Instructions", recipe.InstructionHeader);
        Assert.StartsWith("1. flour, egg\n/\n2. Color and mix the batter.\n/\n", recipe.Instructions);
        Assert.EndsWith("6. Pack them in your lunchbox.\n/\n", recipe.Instructions);
        Assert.Equal("Cupcake", recipe.RecipeName);
    }

    // ---------- playing ----------

    // The save step's call, with the five textures of lunchbox n (each its own colour).
    private static void SaveLunchbox(string shape, int n)
    {
        GalleryItemManager.Instance.SaveLunchboxPhotosToGallery(shape, Solid(Colour(n, THUMBNAIL)), Solid(Colour(n, SURFACE)),
            Solid(Colour(n, THUMBNAIL_STICKERS)), Solid(Colour(n, STICKERS)), Solid(Colour(n, GLITTER)));
    }

    // The game starting again: the gallery manager is made anew and loads what is on disk.
    private static void Restart()
    {
        // Reflection is needed because m_Instance is private and static; nothing on disk is
        // touched, so the new manager finds the same files.
        typeof(GalleryItemManager).GetField("m_Instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
    }

    /// <summary>
    /// Red is 20 × n, green 40 × texture + 10, blue and alpha fixed: Colour(9, GLITTER) is (180,
    /// 170, 200, 255); n above 12 would wrap past 255 in the byte cast.
    /// </summary>
    private static Color32 Colour(int n, int texture)
    {
        return new Color32((byte)(20 * n), (byte)(40 * texture + 10), 200, 255);
    }

    private static Texture2D Solid(Color32 colour)
    {
        // An 8 × 6 texture filled with 48 copies of the colour; Apply uploads the pixels before
        // the texture is saved or compared.
        Texture2D texture = new Texture2D(8, 6, TextureFormat.ARGB32, false);
        texture.SetPixels32(Enumerable.Repeat(colour, 48).ToArray());
        texture.Apply();
        return texture;
    }

    private static Color32 Pixel(Texture texture)
    {
        // (3, 3) lies inside the 8 × 6 textures; the cast assumes every texture checked, material
        // ones included, is a Texture2D.
        return ((Texture2D)texture).GetPixel(3, 3);
    }

    // ---------- the scene ----------

    // The gallery as a scene holds it: the controller with its slot anchors in a row, and the slot
    // prefab (an anchor for the lunchbox and a button over it).
    private static LunchboxGalleryController BuildGallery(int anchors, bool newestFirst = false)
    {
        // The slot prefab is built inactive and stays so when registered under
        // Prefabs/Gallery/GallerySlot, so its component does not wake up before its anchor and
        // button are set.
        GameObject slot = InactiveObject("GallerySlot");
        GalleryDataSlotItem slotItem = slot.AddComponent<GalleryDataSlotItem>();
        SetField(slotItem, "m_ItemAnchor", Child(slot, "LunchboxAnchor").transform);
        GameObject button = Child(slot, "Button", new Vector3(0f, 0f, -1f));
        button.AddComponent<BoxCollider>().size = new Vector3(1.5f, 1.5f, 1f);
        SetField(slotItem, "m_Button", button.AddComponent<UIButton>());
        EngineHost.AddResource("Prefabs/Gallery/GallerySlot", slot);

        GameObject root = InactiveObject("Gallery");
        LunchboxGalleryController gallery = root.AddComponent<LunchboxGalleryController>();
        SetField(gallery, "m_SlotItemPrefab", slot);
        SetField(gallery, "m_ReverseOrder", newestFirst);
        // Anchors 3 units apart on x: with three of them x is -3, 0 and 3.
        SetField(gallery, "m_SlotAnchors", Enumerable.Range(0, anchors).Select(i => Child(root, "Slot" + i, new Vector3(-3f + 3f * i, 0f, 0f)).transform).ToArray());
        // Activated only once its prefab, order and anchors are set.
        root.SetActive(true);
        return gallery;
    }

    // The polaroid screen's anchors (the polaroid and the full screen lunchbox) and its photo camera.
    private GalleryPolaroidView BuildPolaroid()
    {
        // The registered polaroid view itself is wired, so the test can compare CurrentView with
        // it by reference.
        GalleryPolaroidView view = (GalleryPolaroidView)Views["GalleryPolaroidView"];
        SetField(view, "m_PolaroidLunchboxAnchor", Child(view.gameObject, "PolaroidAnchor", new Vector3(-2f, 1f, 0f)).transform);
        SetField(view, "m_FullScreenLunchboxAnchor", Child(view.gameObject, "FullScreenAnchor").transform);
        SetField(view, "m_RenderCamera", Child(view.gameObject, "PhotoCamera").AddComponent<Camera>());
        return view;
    }

    private static ShareButton ShareButtonOn(View view)
    {
        GameObject button = Child(view.gameObject, "ShareButton", new Vector3(4f, -3f, -5f));
        // Kept inactive while its button type and disabled overlay are set, then activated with
        // them in place.
        button.SetActive(false);
        button.AddComponent<BoxCollider>().size = new Vector3(1f, 1f, 1f);
        ShareButton share = button.AddComponent<ShareButton>();
        SetField(share, "m_Button", ShareButton.eButtonType.SHARE_EMAIL);
        SetField(share, "m_DisabledOverlay", Child(button, "Disabled").AddComponent<MeshRenderer>());
        button.SetActive(true);
        return share;
    }

    private static Transform Anchor(GalleryPolaroidView view, string field)
    {
        // Reads back the private anchor the polaroid was given, to find the shape it built under
        // it.
        return (Transform)typeof(GalleryPolaroidView).GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(view);
    }

    // The lunchbox shapes: the small ones of the gallery slots (Prefabs/Cafeteria) and the full size
    // ones (LunchboxShapes), each with the renderers its saved textures go on.
    private static void BuildLunchboxPrefabs()
    {
        foreach (string shape in new[] { "Lunchbox1", "Lunchbox2", "Lunchbox3" })
        {
            GameObject small = InactiveObject(shape);
            Textures(small);
            EngineHost.AddResource("Prefabs/Cafeteria/" + shape, small);

            GameObject full = InactiveObject(shape);
            LunchboxShape lunchbox = full.AddComponent<LunchboxShape>();
            Animation lid = Child(full, "Lid").AddComponent<Animation>();
            // The lid gets Open and Close clips of half a second each.
            AddClip(lid, "Open", 0.5f);
            AddClip(lid, "Close", 0.5f);
            SetField(lunchbox, "m_LunchboxAnimation", lid);
            SetField(lunchbox, "m_LatchButton", Child(full, "Latch").AddComponent<UIButton>());
            SetField(lunchbox, "m_SelneRenTextures", Textures(full));
            EngineHost.AddResource("Prefabs/LunchboxCustomization/LunchboxShapes/" + shape, full);
        }
    }

    private static SelneRen Textures(GameObject lunchbox)
    {
        SelneRen textures = Child(lunchbox, "SelneRen").AddComponent<SelneRen>();
        // The texture component scales relative to the shape's root object.
        textures.m_ScalingParent = lunchbox.transform;
        SetField(textures, "m_SurfaceTexture", Child(textures.gameObject, "Surface").AddComponent<MeshRenderer>());
        SetField(textures, "m_SurfaceTextureStickers", Child(textures.gameObject, "Stickers").AddComponent<MeshRenderer>());
        SetField(textures, "m_GlitterTexture", Child(textures.gameObject, "Glitter").AddComponent<MeshRenderer>());
        return textures;
    }
}
