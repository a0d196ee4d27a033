using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Security;
using TelraTia.Extensions;

/// <summary>
/// This is the base class for all RecipeStep objects
/// </summary>
public class RecipeStep
{
    #region constants
    // each step has its' own attributes
    // the string key explaining what instruction message to use
    protected const string INSTRUCTION_SECTION_KEY_ATTRIBUTE    = "instructionSectionKey";    
    // The instruction section in the CSV file to read instructions from
    protected const string INSTRUCTION_SECTION_INDEX_ATTRIBUTE  = "instructionSectionIndex";
    // the ingredient section
    protected const string INGREDIENT_SECTION_INDEX_ATTRIBUTE   = "ingredientSectionIndex";
    // the string key in the XML file to search for the dessert type
    protected const string DESSERT_TYPE_KEY                     = "dessert";
    // the string key in the XML file to search for order type
    protected const string SPECIAL_ORDER_TYPE_KEY               = "specialOrderType";
    // the key to determine if the step has confetti
    protected const string CONFETTI_ON_SUCCESS_ATTRIBUTE        = "playConfettiOnSuccess";
    // Should the step confetti mute the music
    protected const string MUTE_MUSIC_FOR_CONFETTI_ATTRIBUTE    = "muteMusicForConfetti";
    // Should the recipe step have an appliance chosen for it
    protected const string SELECT_APPLIANCE_ATTRIBUTE           = "selectAppliance";
    // The appliance type, e.g. toolbox
    protected const string APPLIANCE_TYPE_ATTRIBUTE             = "applianceType";
    // the key used to search for a specified scene setup for this level
    protected const string SCENE_SETUP_INDEX_ATTRIBUTE_KEY      = "sceneSetupIndex";
    // the key used to search for the nickname of the step
    protected const string NICKNAME_ATTRIBUTE_KEY               = "stepNickName";
    // the key used to search for if this steps success should play the checkmark animation
    protected const string CHECKMARK_ON_SUCCESS_ATTRIBUTE = "showCheckmarkOnSuccess";
    // Item will be saved between sessions using the save/resume
    protected const string SAVE_ITEM_FOR_LATER    = "saveItemForLater";
    // Can this step show more apps in the app scroll object
    protected const string SHOW_MORE_APPS_ATTRIBUTE = "canShowMoreApps";

    // The steps that have items added to the recipe may need to have them saved to disk
    protected const string SAVE_TO_DISK                                 = "saveToDiskOnStart";
    // should this recipe item by consumed when added to another component
    protected const string ATTRIBUTE_REMOVE_USED_ITEMS_FROM_SCROLL_DATA  = "removeUsedItemsFromScrollData";

    // this section contains all the voice over elements
    protected const string VOICE_OVERS_TAG = "VoiceOvers";
    // this voice over is played on start of recipe step
    protected const string INTRO_VOICE_OVER_TAG = "IntroVoiceOver";
    // this voice over is played when the recipe step is complete
    protected const string OUTRO_VOICE_OVER_TAG = "OutroVoiceOver";
    // This voice over is played at specific times
    protected const string CUSTOM_VOICE_OVER_TAG = "CustomVoiceOver";
    // This voice over is played at a random time between elements, promo
    protected const string PROMO_VOICE_OVER_TAG = "PromoVoiceOver";
    // this voice over is playeda random time between elements, repeatable
    protected const string REPEATABLE_VOICE_TAG = "RepeatableVoiceOver";
    // this voice over is played after prompt time has passed
    protected const string PROMPT_VOICE_TAG = "PromptVoiceOver";
    
    // the appliances section for a steop
    protected const string APPLIANCES_TAG = "Appliances";
    // this is the specific appliances that you can use
    protected const string APPLIANCE_TAG = "Appliance";
    // the components section for a step
    protected const string COMPONENTS_TAG = "components";
    // this is the specific component that you will need for the step
    protected const string COMPONENT_TAG = "component";

    // this is the given voice over embedded in the xml
    protected const string VOICE_OVER_TAG = "VoiceOver";
    // the attribute that determines the prompt time before playing VO
    protected const string VOICE_OVER_PROMPT_TIME_ATTRIBUTE = "promptTime";
    // the attribute that gives the first time to prompt user, everything else after that uses promptTime
    protected const string VOICE_OVER_FIRST_PROMPT_TIME_ATTRIBUTE = "firstPromptTime";

    // section of the step that builds the tray
    protected const string TRAY_TAG = "Tray";

    // the relative path to the voiceover
    protected const string VOICE_OVER_PATH_ATTRIBUTE = "path";
    // the animation type that will play for the chefs mouth when playing the VO
    protected const string VOICE_OVER_ANIMATION_TYPE_ATTRIBUTE = "animationType";
    // the queue attribute will determine if the VO is ran in order, or if the VO performance overrides current VO and plays 
    protected const string VOICE_OVER_QUEUE_ATTRIBUTE = "queue";
    // should the VO play direclty
    protected const string VOICE_OVER_FORCE_ATTRIBUTE = "force";
    // if this time has elapsed, do not play voice over
    protected const string VOICE_OVER_DO_NOT_PLAY_TIME_ATTRIBUTE = "doNotPlayTime";
    // If there are muliple occurances of a voice prompt or a custom voice prompt, then this key will be the level up 
    // to two nodes away from the voice over
    protected const string VOICE_OVER_KEY_ATTRIBUTE = "key";

    // the keyword used when auto-generating scene navigation messages from step names
    protected const string STEP_SCENE_PREFIX = "GO_TO_";

    // The actions that will be run after an item is added to the recipe tray that lays the foundation
    protected const string ACTIONS_TAG = "Actions";
    // each action that is referenced 
    protected const string ACTION_TAG = "Action";

    // This step will have it's result added to the added photos list, increasing the number of possible random photos
    // at the end of the recipe success panel
    protected const string RECIPE_PHOTO_ATTRIBUTE = "takeRecipePhoto";

    // Used to query the config file for different values and read it if user is new
    protected const string FIRST_TIME_USER = "FirstTimeUser";
    // Used to read the config file if the user is normal
    protected const string DEFAULT_USER = "Default";

    // Telemetry
    protected const string TELEMETRY_TAG = "Telemetry";
    protected const string TELEMETRY_METHOD_TAG = "Method";
    /// <summary>
    /// Same value as VOICE_OVER_KEY_ATTRIBUTE.
    /// </summary>
    protected const string TELEMETRY_KEY_ATTRIBUTE = "key";
    /// <summary>
    /// This "name" attribute is also the name read from component and Appliance elements, so
    /// changing it changes those lookups too.
    /// </summary>
    protected const string TELEMETRY_METHOD_NAME_ATTRIBUTE = "name";
    /// <summary>
    /// This is read with bool.Parse. When it is absent, telemetry stays on.
    /// </summary>
    protected const string TELMETRY_ENABLED_TAG = "trackTelemetry";
    #endregion // constants

    #region PrivateMembers
    //  each step may be saved for later, or may need to be unique per step
    protected string m_StepName;
    // the scene associated with this step
    protected string m_StepSceneName;
    // This is the tray to build in this step
    protected BakingTrayData m_TrayData;
    // the special order section if this is a special order type
    protected string m_SpecialOrderType;
    // should the confetti explode when successfully completing task
    protected bool m_PlayConfettiOnSuccess;
    // an index into the xml that determines what scene setup to use
    protected int m_SceneSetupIndex;
    // should the picture be taken after this step ?
    protected bool m_TakeRecipePhoto;
    // this will play the checkmark if needed when successful
    protected bool m_ShowCheckmarkOnSuccess;
    // should the confetti mute the background music when it plays
    protected bool m_MuteMusicForConfetti;
    // should the items be saved for resuming
    protected bool m_SaveItems;
    // should the items be saved to disk when saved for later
    protected bool m_SaveToDisk;
    // should used objects be removed from the scroll object
    private bool m_RemoveUsedItemsFromScrollData;
    //  game specific nuance that does not have uniqueness but is required in recipe generation
    // e.g. add A34 to the mix
    protected string m_StepNickName = "Step";

    // the dessert type string that determines what sprites you will load 
    // this will only be needed if the step is an Assemble or Color Coat step
    protected string m_DessertType = string.Empty;

    // the string key explaining what instruction message to use
    protected string m_InstructionSectionKey = string.Empty;
    // the index into the CSV file that defines the instruction section to show
    protected int m_InstructionSectionIndex = -1;
    // the index into the CSV file that defines the ingredient section to show
    protected int m_IngredientSectionIndex = -1;

    // the appliances this step will use
    protected List<string> m_Appliances = new List<string>();
    // the components you are using in this recipe step
    protected Dictionary<string, string> m_StepComponents = new Dictionary<string, string>();
    // this will allow the steps to look up things that are not constants and can change between games
    protected Dictionary<string, object> m_StepParameters = new Dictionary<string, object>();
    // this will allow the steps to look up things that add quantitative measurements to the telemetry library
    protected Dictionary<string, List<string>> m_StepTelemetry = new Dictionary<string, List<string>>();

    // This is a list of actions that will be run once an item is added to this recipe step bowl
    protected List<RecipeAction> m_Actions = new List<RecipeAction>();
    // the items you have added to this step of the recipe, and how much is needed, or how much there
    // is, and it could be / how much you've added so far
    protected Dictionary<string, float> m_AddedItems = new Dictionary<string, float>();

    // the Voice Overs specific to this step, contains multiple voice overs that play all together
    protected List<List<BakingVOController.sVOInfo>> m_IntroVOs = new List<List<BakingVOController.sVOInfo>>();
    /// <summary>
    /// These are outro groups in the same shape as m_IntroVOs, one list per alternative.
    /// </summary>
    protected List<List<BakingVOController.sVOInfo>> m_OutroVOs = new List<List<BakingVOController.sVOInfo>>();
    // promo voice overs played at random times between actions
    protected List<List<BakingVOController.sVOInfo>> m_PromoVOs = new List<List<BakingVOController.sVOInfo>>();
    // repeatable voice overs played at random times between actions
    protected List<List<BakingVOController.sVOInfo>> m_RepeatableVOs = new List<List<BakingVOController.sVOInfo>>();
    // prompt time voice overs, this is played after a certain amount of times between actions, this can have multiple sets
    protected Dictionary<string, List<BakingVOController.sVOInfo>> m_PromptVOs = 
        new Dictionary<string, List<BakingVOController.sVOInfo>>();
    // a custom voice over, it needs to be triggered to play, and can have multiple sets
    protected Dictionary<string, List<BakingVOController.sVOInfo>> m_CustomVOs = 
        new Dictionary<string, List<BakingVOController.sVOInfo>>();

    // If this recipe step requires need to run an appliance to complete the step
    protected bool m_SelectAppliance = true;
    // The appliance type that the SelectApplianceController will use
    protected string m_ApplianceType = string.Empty;
    // the keys used to identify which prompt vo to use
    protected string m_CurrentPromptKey = string.Empty;

    // private cached index into the steps list
    private int m_StepIndex = -1;

    // This recipe step will track telemetric information
    protected bool m_TelemetryEnabled = true;

    // This step can show other apps in the app scroll data
    protected bool m_CanShowMoreApps = true;
    #endregion // PrivateMembers

    #region Constructor
    /// <summary>
    /// Constructor
    /// </summary>
    /// <param name="child">Child.</param>
    public RecipeStep(SecurityElement child)
    {
        // store the step name
        m_StepName = child.Tag;
        // the nickname will initially be set to the step name
        m_StepNickName = m_StepName;
        // load the step
        LoadStep(child);
    }
    #endregion // Constructor

    #region Properties
    /// <summary>
    /// This gives back the type of the step
    /// </summary>
    /// <value>The name of the step.</value>
    public string StepName
    {
        get
        {
            // This is the tag of the step's XML element.
            return m_StepName;
        }
    }
    /// <summary>
    /// This gives back the type of scene the step is played in
    /// </summary>
    /// <value>The name of the step scene.</value>
    public string StepSceneName
    {
        get
        {
            // This is built from the runtime type name with the GO_TO_ prefix, so each subclass
            // gets its own scene name and the XML cannot change it.
            return m_StepSceneName;
        }
    }
    // the identifier for this step
    /// <summary>
    /// This gives you the identifier for the step, e.g. 34B
    /// </summary>
    /// <value>The name of the step nick.</value>
    public string StepNickName
    {
        get
        {
            // Without a stepNickName attribute this equals StepName.
            return m_StepNickName;
        }
    }
    // this will return the instruction section
    /// <summary>
    /// This is the index to the instruction section
    /// </summary>
    /// <value>The index of the instruction section.</value>
    public int InstructionSectionIndex
    {
        get
        {
            return m_InstructionSectionIndex;
        }
    }
    // this will return the ingredient section
    /// <summary>
    /// This is the index into the ingredient section for information
    /// </summary>
    /// <value>The index of the ingredient section.</value>
    public int IngredientSectionIndex
    {
        get
        {
            return m_IngredientSectionIndex;
        }
    }
    // this is a list of voice overs that can play, the are an OR based list, meaning that any of the VO's can 
    // qualify this step to continue
    /// <summary>
    /// The intro VO list
    /// </summary>
    /// <value>A list of voice over lists</value>
    public List<List<BakingVOController.sVOInfo>> IntroVOs
    {
        get
        {
            return m_IntroVOs;
        }
    }
    /// <summary>
    /// The outro VO list
    /// </summary>
    /// <value>A list of voice over lists</value>
    public List<List<BakingVOController.sVOInfo>> OutroVOs
    {
        get
        {
            return m_OutroVOs;
        }
    }
    /// <summary>
    /// Repeat this voice over a random amount of times between actions
    /// </summary>
    /// <value>A list of voice over lists</value>
    public List<List<BakingVOController.sVOInfo>> PromoVOs
    {
        get
        {
            return m_PromoVOs;
        }
    }
    /// <summary>
    /// Repeat this voice over a random amount of time between actions
    /// </summary>
    /// <value>A list of voice over lists</value>
    public List<List<BakingVOController.sVOInfo>> RepeatableVOs
    {
        get
        {
            return m_RepeatableVOs;
        }
    }
    /// <summary>
    /// Custom voice over list
    /// </summary>
    /// <value>A dictionary of key to list of voice overs</value>
    public Dictionary<string, List<BakingVOController.sVOInfo>> CustomVOs
    {
        get
        {
            return m_CustomVOs;
        }
    }
    /// <summary>
    /// This is based off the dessert type we are making in the recipe file, falls back to the recipe's default dessert type
    /// </summary>
    /// <value>The dessert.</value>
    public string DessertType
    {
        get
        {
            // An empty or absent dessert attribute defers to RecipeManager at read time, not at
            // load time.
            return string.IsNullOrEmpty(m_DessertType) ? RecipeManager.Instance.DefaultDessertType : m_DessertType;
        }
    }
    /// <summary>
    /// The appliances that this step uses, as read from the Appliance elements of the step
    /// </summary>
    /// <value>A string list of appliances that are used in this XML Recipe file</value>
    public List<string> Appliances
    {
        get
        {
            return m_Appliances;
        }
    }
    /// <summary>
    /// The parameter system to allow a level of the game to customize specific parameters for each step,
    /// </summary>
    /// <value>The parameter system</value>
    public Dictionary<string, object> StepParameters
    {
        get
        {
            return m_StepParameters;
        }
        set
        {
            // Replacing this swaps the whole dictionary, and entries from the old one are not
            // kept.
            m_StepParameters = value;
        }
    }
    /// <summary>
    /// The telemetry dictionary, each key will contain a list of string names that are mapped to
    /// telemetry calls in the TelemetryManager
    /// </summary>
    /// <value>The telemetry system</value>
    public Dictionary<string, List<string>> StepTelemetry
    {
        get
        {
            return m_StepTelemetry;
        }
        set
        {
            m_StepTelemetry = value;
        }
    }
    /// <summary>
    /// This step may need to build a tray
    /// </summary>
    /// <value>The baking tray data.</value>
    public BakingTrayData BakingTrayData
    {
        get
        {
            return m_TrayData;
        }
    }
    // the items you have added to this step of the recipe, and how much is needed, or how much there
    // is, and it could be / how much you've added so far
    /// <summary>
    /// The added items quantity dictionary for this recipe step, the key is the item name/identifier, and the 
    /// value is the quantity
    /// </summary>
    /// <value>A dictionary of items with quantities</value>
    public Dictionary<string, float> AddedItems
    {
        get
        {
            return m_AddedItems;
        }
        set
        {
            // Replacing this swaps the dictionary without any OnItemAdded or OnItemRemoved
            // notifications.
            m_AddedItems = value;
        }
    }
    // special order that will be unique for this recipe step
    /// <summary>
    /// A special order type, different special orders will place different items on top of the dessert
    /// </summary>
    /// <value>A string containing the special order type</value>
    public string SpecialOrderType
    {
        get
        {
            return m_SpecialOrderType;
        }
    }
    // the components that this step will use
    /// <summary>
    /// Step component dictionary, these key will contain a component type and the value contains the tag this
    /// step will use when identifying a component
    /// </summary>
    /// <value>A string dictionary of components and tags</value>
    public Dictionary<string, string> StepComponents
    {
        get
        {
            return m_StepComponents;
        }
    }
    // the actions that this step will run
    /// <summary>
    /// Recipe action list, contains actions that will run when items are added to the recipe tray
    /// </summary>
    /// <value>A recipe action list</value>
    public List<RecipeAction> Actions
    {
        get
        {
            return m_Actions;
        }
    }
    // should the success of the step play confetti
    /// <summary>
    /// Bool that determines if confetti will play onSucess, if this is true confetti will play onSuccess
    /// </summary>
    /// <value><c>true</c> if play confetti on success; otherwise, <c>false</c>.</value>
    public bool PlayConfettiOnSuccess
    {
        get
        {
            return m_PlayConfettiOnSuccess;
        }
    }
    // does this step need an appliance
    /// <summary>
    /// Bool that determines if this step requires an appliance to work
    /// </summary>
    /// <value><c>true</c> if select appliance; otherwise, <c>false</c>.</value>
    public bool SelectAppliance
    {
        get
        {
            return m_SelectAppliance;
        }
    }
    // the name of the appliance type to use
    /// <summary>
    /// The appliance type that will be used in recipe steps that contain this property. E.g ToolBox, DessertBox, etc.
    /// </summary>
    /// <value>A string containing the appliance type</value>
    public string ApplianceType
    {
        get
        {
            return m_ApplianceType;
        }
    }
    /// <summary>
    /// Whether or not this step can show the other progression apps when the player goes to the apps scroll data
    /// </summary>
    /// <returns>Whether or not the step can show other apps in the apps data portion </returns>
    public virtual bool CanShowMoreApps
    {
        get
        {
            // Any tray data forces this to false, whatever canShowMoreApps says.
            return m_CanShowMoreApps && this.BakingTrayData == null;
        }
    }
    /// <summary>
    /// Whether or not the telemetry is turned on for this recipe step
    /// </summary>
    /// <value><c>true</c> if telemetry enabled; otherwise, <c>false</c>.</value>
    public bool TelemetryEnabled
    {
        get
        {
            return m_TelemetryEnabled;
        }
    }
    /// <summary>
    /// This will allow the steps to correctly setup their needed environment from the data they have,
    /// e.g. if step 10 has a level up won't need the ingredients visible, but if 10A doesn't have a level up,
    /// then the ingredients will need to show
    /// </summary>
    /// <value>The scene setup index.</value>
    public int SceneSetupIndex
    {
        get
        {
            return m_SceneSetupIndex;
        }
    }
    /// <summary>
    /// This will tell the scene if it should use the recipe photo for the success panel
    /// </summary>
    public bool TakeRecipePhoto
    {
        get
        {
            return m_TakeRecipePhoto;
        }
    }
    /// <summary>
    /// A member used to cache the current step we are on, this will be set and consumed by the recipe manager
    /// </summary>
	/// <value>The index of the step.</value>
    public int StepIndex
    {
        get
        {
            return m_StepIndex;
        }
        set
        {
            // This stays -1 until the recipe manager assigns it.
            m_StepIndex = value;
        }
    }

    /// <summary>
    /// Returns how long to wait until firing the prompt in seconds
    /// </summary>
    /// <value>The current prompt time.</value>
    public float CurrentPromptTime
    {
        get
        {
            // verify
            if(m_PromptVOs != null && m_PromptVOs.ContainsKey(m_CurrentPromptKey) && 
                m_PromptVOs[m_CurrentPromptKey].Count > 0)
            {
                // the current time index will be one the first time
                if(m_PromptVOs[m_CurrentPromptKey][0].m_CurrentTimeIndex > 0)
                {
                    // Only the first VO of the set carries the timing that is read here. Once its
                    // time index has moved past 0, the repeating promptTime applies. Example:
                    // first 3, prompt 10 gives 3 at index 0 and 10 at later indexes.
                    return m_PromptVOs[m_CurrentPromptKey][0].m_PromptTime;
                }
                else
                {
                    // An index of 0 means the set has not prompted yet since it was loaded or
                    // since the key was last set.
                    return m_PromptVOs[m_CurrentPromptKey][0].m_FirstPromptTime;
                }
            }
            // default
            return 0f;
        }
    }

    /// <summary>
    /// The key that determines what part of the data to use
    /// </summary>
    /// <value>The current prompt key.</value>
    public string CurrentPromptKey
    {
        get
        {
            return m_CurrentPromptKey;
        }
        set
        {
            // A key with no prompt set is ignored, and the current key and its time index stay as
            // they were. Setting a key always restarts that set at its first prompt time, even if
            // it is already current.
            if(m_PromptVOs != null && m_PromptVOs.ContainsKey(value))
            {
                m_CurrentPromptKey = value;
                // when we set it we want to start over, so the current time is reset to zero
                BakingVOController.sVOInfo voInfo = m_PromptVOs[m_CurrentPromptKey][0];
                // reset the time index data, this is a struct so we need to pull it out and replace it
                voInfo.m_CurrentTimeIndex = 0;
                // sVOInfo is a struct, so this write-back is what actually stores the reset index
                // in the list.
                m_PromptVOs[m_CurrentPromptKey][0] = voInfo ;
            }
        }
    }

    /// <summary>
    /// A dictionary of key to voice overs
    /// </summary>
    /// <value>The prompt VO.</value>
    public Dictionary<string, List<BakingVOController.sVOInfo>> PromptVOs
    {
        get
        {
            return m_PromptVOs;
        }        
    }
    
    /// <summary>
    /// This returns all the tools used in this step
    /// </summary>
    /// <value>The tools in step.</value>
    public List<RecipeItem> ToolsInStep
    {
        get
        {
            // This builds a new list on every access, so cache it in loops.
            return GetToolsInStep();
        }
    }
    
    /// <summary>
    /// Returns whether or not we should use the checkmark animation
    /// </summary>
    /// <value><c>true</c> if show checkmark on success; otherwise, <c>false</c>.</value>
    public bool ShowCheckmarkOnSuccess
    {
        get
        {
            return m_ShowCheckmarkOnSuccess;
        }
    }

    /// <summary>
    /// A flag that determines if we should mute music on confetti
    /// </summary>
    /// <value><c>true</c> if mute music for confetti; otherwise, <c>false</c>.</value>
    public bool MuteMusicForConfetti
    {
        get
        {
            return m_MuteMusicForConfetti;
        }
    }

    /// <summary>
    /// A flag that determines if we should save all our items we have made in our tray
    /// </summary>
    /// <value><c>true</c> if save items; otherwise, <c>false</c>.</value>
    public bool SaveItems
    {
        get
        {
            return m_SaveItems;
        }

    }
    /// <summary>
    /// Flag that determines if we should save to disk or to player prefs
    /// </summary>
    /// <value><c>true</c> if save items to disk; otherwise, <c>false</c>.</value>
    public bool SaveItemsToDisk
    {
        get
        {
            return m_SaveToDisk;
        }
    }
    /// <summary>
    /// A flag that determines if our used recipe items can be removed from the scroll data system
    /// </summary>
    /// <value><c>true</c> if remove used from scroll data; otherwise, <c>false</c>.</value>
    public bool RemoveUsedFromScrollData
    {
        get
        {
            return m_RemoveUsedItemsFromScrollData;
        }
    }
    #endregion // Properties

    #region MemberMethods
    /// <summary>
    /// Returns whether or not this step shows a pause panel
    /// </summary>
    /// <returns><c>true</c>, if pause panel was shown, <c>false</c> otherwise.</returns>
    public virtual bool ShowPausePanel()
    {
        return true;
    }
    
    /// <summary>
    /// Determines if a step can be skipped or or not
    /// </summary>
    /// <returns><c>true</c>, if step on previous was skipped, <c>false</c> otherwise.</returns>
    public virtual bool ShouldSkipStepOnPrevious()
    {
        return false;
    }

    /// <summary>
    /// Returns the string that identifies the proper text for this step
    /// </summary>
    /// <returns>The ingredient text.</returns>
    public virtual string GetIngredientText()
    {
        return string.Empty;
    }

    // default instruction one, can be overrided
    /// <summary>
    /// Returns the correct instructions, by default this calls LocalizationManager to grab the proper info 
    /// from the CSV file
    /// </summary>
    /// <returns>The instruction string</returns>
    public virtual string GetInstruction()
    {
        // by default return this
        string instructions = string.Empty;
        // is the instructions section valid
        if(!string.IsNullOrEmpty(m_InstructionSectionKey))
        {
            // get the localized values
            instructions = LocalizationManager.Instance.GetLocalizedString(m_InstructionSectionKey);
        }
        // Only the key is used here. m_InstructionSectionIndex is not consulted by this default.
        return instructions;
    }

    // default method, can be overridden
    /// <summary>
    /// This method is to be used as a sentinal before a step runs to pause the flow of the game, for example,
    /// some step require specific appliances, or your hands to be empty, e.g. The component we need may need to currently
    /// be in the tray to complete, so we need to have a way to sentinal before hand, and repeat until correct..
    /// </summary>
    /// <returns><c>true</c>, if requirements were met, <c>false</c> otherwise.</returns>
    public virtual bool AreRequirementsMet()
    {
        return true;
    }

    // formats messages to use "bold" font 
    /// <summary>
    /// This method, sometimes used by the LocalizationManager to show specific text will run through the message and 
    /// set specific words to be highlighed by bold
    /// </summary>
    /// <param name="text">The message passed in</param>
    /// <returns>the message</returns>
    public static string SetTextToBold(string text)
    {
        if (!string.IsNullOrEmpty(text))
        {
            text = "@" + text;
            // Example: "mix the eggs" becomes "@mix @the @eggs". Each space adds an @, so "a  b"
            // gives "@a @ @b".
            return text.Replace(" ", " @");
        }

        // Null and empty text come back unchanged.
        return text;
    }

    /// <summary>
    /// Does this level use the specified component tag
    /// </summary>
    /// <returns><c>true</c>, if component type was used, <c>false</c> otherwise.</returns>
    /// <param name="componentName">Component name.</param>
    public bool IsUsingComponent(string componentName)
    {
        return m_StepComponents.ContainsKey(componentName);
    }

    /// <summary>
    /// Grab the ID from the component name
    /// </summary>
    /// <returns>The component I.</returns>
    /// <param name="componentTag">Component name.</param>
    public string RetrieveComponentIDByTag(string componentTag)
    {
        foreach (KeyValuePair<string, string> kvp in m_StepComponents)
        {
            // This returns the first match in enumeration order, or empty when no component has
            // the tag.
            if (kvp.Value == componentTag)
            {
                return kvp.Key;
            }
        }
        return string.Empty;
    }

    public List<string> RetrieveComponentsIDByTag(string componentTag)
    {
        List<string> results = new List<string>();
        // brute force search
        foreach (KeyValuePair<string, string> kvp in m_StepComponents)
        {
            if (kvp.Value == componentTag)
            {
                // Every component with the tag is collected. The list is empty, never null, when
                // none match.
                results.Add(kvp.Key);
            }
        }
        return results;
    }

    /// <summary>
    /// This methods will add an item to the step data structure and will update telemetry
    /// </summary>
    /// <param name="item">Item.</param>
    /// <param name="quantity">Quantity.</param>
    public virtual void AddItem(string item, float quantity = 1)
    {
        // Null or empty names are ignored, and RecipeManager is not notified for them.
        if (!string.IsNullOrEmpty(item))
        {
            if (!m_AddedItems.ContainsKey(item))
            {
                // The quantity is not checked, so a zero or negative value is stored as given.
                m_AddedItems.Add(item, quantity);
            }
            else
            {
                // Quantities accumulate per item. Example: adding "egg" with 1 and then 2 leaves
                // 3.
                m_AddedItems[item] += quantity;
            }
            // let the recipe manager know this happened
            RecipeManager.Instance.OnItemAddedToRecipe(item);
        }
    }

    public virtual void ClearAddedItems()
    {
        // Unlike RemoveItem, clearing does not notify RecipeManager.
        m_AddedItems.Clear();
    }

    /// <summary>
    /// Removes an item from the list and will update telemetry
    /// </summary>
    /// <param name="item">Item.</param>
    /// <param name="quantity">Quantity.</param>
    public virtual void RemoveItem(string item, float quantity = 1f)
    {
        // Removing an item that was never added does nothing and sends no notification.
        if (!string.IsNullOrEmpty(item) && m_AddedItems.ContainsKey(item))
        {
            // remove
            m_AddedItems[item] -= quantity;
            // An entry at or below zero is removed rather than kept. Example: 3 minus 1 leaves 2,
            // and 2 minus 5 removes the key.
            if (m_AddedItems[item] <= 0)
            {
                m_AddedItems.Remove(item);
            }
            // let recipe manager know we removed something
            RecipeManager.Instance.OnItemRemovedFromRecipe(item);
        }
    }

    /// <summary>
    /// Returns the identifier of a specific component if the component is being used in the step, this is used exclusively in 
    /// component type locked steps, for example, combine a bowl with a dessert.
    /// </summary>
    /// <returns>The RecipeComponent id</returns>
    /// <param name="tag">The value you are searching for in the component values list</param>
    public string RecipeStepBowl(string tag = "")
    {
        // An empty tag returns the first bowl in the step regardless of its tag. Pass a tag when
        // the step uses more than one bowl.
        return this.RecipeComponent(BakingEnums.eComponentTypes.BOWL, tag);
    }

    /// <summary>
    /// Returns the identifier of a specific component if the component is being used in the step, this is used exclusively in 
    /// component type locked steps, for example, combine a bowl with a dessert.
    /// </summary>
    /// <returns>The RecipeComponent id</returns>
    /// <param name="tag">The value you are searching for in the component values list</param>
    public string RecipeStepDessert(string tag = "")
    {
        return this.RecipeComponent(BakingEnums.eComponentTypes.DESSERT, tag);
    }

    /// <summary>
    /// Returns the identifier of a specific component if the component is being used in the step, this is used exclusively in 
    /// component type locked steps, for example, combine a bowl with a dessert.
    /// </summary>
    /// <returns>The RecipeComponent id</returns>
    /// <param name="tag">The value you are searching for in the component values list</param>
    public string RecipeStepTool(string tag = "")
    {
        return this.RecipeComponent(BakingEnums.eComponentTypes.APPLIANCE_TOOL, tag);
    }

    /// <summary>
    /// Returns the identifier of a specific component if the component is being used in the step, this is used exclusively in 
    /// component type locked steps, for example, combine a bowl with a dessert.
    /// </summary>
    /// <returns>The RecipeComponent id</returns>
    /// <param name="tag">The value you are searching for in the component values list</param>
    public string RecipeStepRecipeItem(string tag = "")
    {
        return this.RecipeComponent(BakingEnums.eComponentTypes.RECIPE_ITEM, tag);
    }
    #endregion // MemberMethods

    #region ProtectedMethods
    /// <summary>
    /// Loads the data from the XML step that matches this Step data structure
    /// </summary>
    /// <param name="child">The child containing information</param>
    protected virtual void LoadStep(SecurityElement child)
    {
        // set the scene name
        // we have custom logic depending on the name, but generally speaking we know the assest names are CapitalizedCamelCase
        // for example, CrackEgg step's scene name was Crack Egg in the localization manager, so this allows us to lazily do 
        // Scene stuff
        m_StepSceneName = STEP_SCENE_PREFIX + BakingEnums.AssetNameToEnum(this.GetType().Name);

        // LoadStep runs from the base constructor, so overrides of it and of the Load* methods
        // execute before any subclass constructor body. State set there is not available yet. A
        // step element with no attributes keeps every field default.
        if (child.Attributes != null)
        {
            // look for the scene setup index
            if (child.Attributes.ContainsKey(SCENE_SETUP_INDEX_ATTRIBUTE_KEY))
            {
                string tempValue = child.Attribute(SCENE_SETUP_INDEX_ATTRIBUTE_KEY);
                // The index stays 0 when the attribute is absent or not a number.
                int.TryParse(tempValue, out m_SceneSetupIndex);
            }

            // optionally will be turned on
            if (child.Attributes.ContainsKey(TELMETRY_ENABLED_TAG))
            {
                // will throw if format incorrect
                m_TelemetryEnabled = bool.Parse(child.Attribute(TELMETRY_ENABLED_TAG));
            }

            // look for the instruction section, first by key then by index..
            if (child.Attributes.Contains(INSTRUCTION_SECTION_KEY_ATTRIBUTE))
            {
                m_InstructionSectionKey = child.Attribute(INSTRUCTION_SECTION_KEY_ATTRIBUTE);
            }

            // just get the index
            if (child.Attributes.Contains(INSTRUCTION_SECTION_INDEX_ATTRIBUTE))
            {
                string tempValue = child.Attribute(INSTRUCTION_SECTION_INDEX_ATTRIBUTE);
                // A present but non-numeric value leaves 0 here, not the -1 default.
                int.TryParse(tempValue, out m_InstructionSectionIndex);
            }

            // look for the ingredients section
            if (child.Attributes.Contains(INGREDIENT_SECTION_INDEX_ATTRIBUTE))
            {
                string tempValue = child.Attribute(INGREDIENT_SECTION_INDEX_ATTRIBUTE);
                // A present but non-numeric value leaves 0 here, not the -1 default.
                int.TryParse(tempValue, out m_IngredientSectionIndex);
            }

            // look to see if we provided a default dessert to use
            if (child.Attributes.Contains(DESSERT_TYPE_KEY))
            {
                m_DessertType = child.Attribute(DESSERT_TYPE_KEY);
            }

            // is this step a special order type
            if (child.Attributes.Contains(SPECIAL_ORDER_TYPE_KEY))
            {
                m_SpecialOrderType = child.Attribute(SPECIAL_ORDER_TYPE_KEY);
            }

            // does this step use confetti
            if (child.Attributes.Contains(CONFETTI_ON_SUCCESS_ATTRIBUTE))
            {
                // bool.Parse throws FormatException on anything but true or false, and the
                // exception escapes the constructor.
                m_PlayConfettiOnSuccess = bool.Parse(child.Attribute(CONFETTI_ON_SUCCESS_ATTRIBUTE));
                // muteMusicForConfetti is read only when playConfettiOnSuccess is present. On its
                // own it is ignored.
                if (child.Attributes.Contains(MUTE_MUSIC_FOR_CONFETTI_ATTRIBUTE))
                {
                    m_MuteMusicForConfetti = bool.Parse(child.Attribute(MUTE_MUSIC_FOR_CONFETTI_ATTRIBUTE));
                }
            }

            // should the step take a recipe photo
            if (child.Attributes.Contains(RECIPE_PHOTO_ATTRIBUTE))
            {
                m_TakeRecipePhoto = bool.Parse(child.Attribute(RECIPE_PHOTO_ATTRIBUTE));
            }

            // should we have an appliance selected
            if (child.Attributes.Contains(SELECT_APPLIANCE_ATTRIBUTE))
            {
                // This defaults to true, so only an explicit false turns appliance selection off.
                m_SelectAppliance = bool.Parse(child.Attribute(SELECT_APPLIANCE_ATTRIBUTE));
            }

            // get nickname
            if (child.Attributes.Contains(NICKNAME_ATTRIBUTE_KEY))
            {
                m_StepNickName = child.Attribute(NICKNAME_ATTRIBUTE_KEY);
            }

            // show the checkmark
            if (child.Attributes.Contains(CHECKMARK_ON_SUCCESS_ATTRIBUTE))
            {
                m_ShowCheckmarkOnSuccess = bool.Parse(child.Attribute(CHECKMARK_ON_SUCCESS_ATTRIBUTE));
            }

            // save item for later 
            if (child.Attributes.Contains(SAVE_ITEM_FOR_LATER))
            {
                m_SaveItems = bool.Parse(child.Attribute(SAVE_ITEM_FOR_LATER));
            }

            // on start, save the recipe item to disk, this will persist the recipe, used on levels 1E and 3D
            // this will allow user to start a level, quit the level and restart the recipe with the scroll
            // data system still having access to the recipe items we need
            if (child.Attributes.Contains(SAVE_TO_DISK))
            {
                m_SaveToDisk = bool.Parse(child.Attribute(SAVE_TO_DISK));
            }

            // should we remove used items in the scroll because of this recipe item
            if (child.Attributes.ContainsKey(ATTRIBUTE_REMOVE_USED_ITEMS_FROM_SCROLL_DATA))
            {
                // may throw if improperly formatted
                m_RemoveUsedItemsFromScrollData = bool.Parse(child.Attribute(ATTRIBUTE_REMOVE_USED_ITEMS_FROM_SCROLL_DATA));
            }

            // should this step show other apps in the apps data
            if (child.Attributes.ContainsKey(SHOW_MORE_APPS_ATTRIBUTE))
            {
                // may throw if improperly formatted
                m_CanShowMoreApps = bool.Parse(child.Attribute(SHOW_MORE_APPS_ATTRIBUTE));
            }
        }

        #region BuildComponents
        // build components section
        LoadComponents(child.SearchForChildByTag(COMPONENTS_TAG));
        // SearchForChildByTag returns null when the child is absent, and each loader checks for
        // null, so every section is optional. Components must load first, because other steps'
        // lookups read m_StepComponents.
        LoadAppliances(child.SearchForChildByTag(APPLIANCES_TAG));
        // build the voice over config
        LoadStepVOs(child.SearchForChildByTag(VOICE_OVERS_TAG));
        // load telemetry
        LoadTelemetry(child.SearchForChildByTag(TELEMETRY_TAG));
        // load tray data
        LoadTrayData(child.SearchForChildByTag(TRAY_TAG));
        // load actions
        LoadActions(child.SearchForChildByTag(ACTIONS_TAG));
        #endregion // BuildComponents
    }

    /// <summary>
    /// Loads the actions associated with this Recipe Step and all the data associated with it
    /// </summary>
    /// <param name="actionsElement">Actions element.</param>
    protected virtual void LoadActions(SecurityElement actionsElement)
    {
        // verify the element was found
        if (actionsElement != null)
        {
            // grab all the actions
            ArrayList actionsList = actionsElement.GetElementsByTagName(ACTION_TAG);
            // loop while we have actions
            if (actionsList != null)
            {
                // Every Action element becomes a RecipeAction, kept in file order.
                foreach (SecurityElement actionElement in actionsList)
                {
                    // add action
                    m_Actions.Add(new RecipeAction(actionElement));
                }
            }
        }
    }

    /// <summary>
    /// loads the component information neeeded for this recipe step
    /// </summary>
    /// <param name="componentsElement">Components element.</param>
    protected virtual void LoadComponents(SecurityElement componentsElement)
    {
        // verify the element was found
        if (componentsElement != null)
        {
            // grab all the components
            ArrayList componentsList = componentsElement.GetElementsByTagName(COMPONENT_TAG);
            // loop while we have components
            if (componentsList != null)
            {
                // A component without a name attribute gives a null key, which ContainsKey rejects
                // with an exception. For duplicate names, the first occurrence and its tag win.
                foreach (SecurityElement componentElement in componentsList)
                {
                    // store name
                    string componentName = componentElement.Attribute(TELEMETRY_METHOD_NAME_ATTRIBUTE);
                    // store tag, by default use "Default" tag if none is used
                    string componentTag = DEFAULT_USER;
                    // With no tag attribute the component gets the tag "Default", which is the
                    // DEFAULT_USER value reused. RetrieveComponentIDByTag("Default") finds
                    // untagged components.
                    if (componentElement.Attributes.Contains("tag"))
                    {
                        componentTag = componentElement.Attribute("tag");
                    }

                    // verify
                    if (!m_StepComponents.ContainsKey(componentName))
                    {
                        // add component
                        m_StepComponents.Add(componentName, componentTag);
                    }
                }
            }
        }
    }

    /// <summary>
    /// loads the appliance information needed for this recipe step
    /// </summary>
    /// <param name="appliancesElement">Appliances element.</param>
    protected virtual void LoadAppliances(SecurityElement appliancesElement)
    {
        // verify the element was found
        if (appliancesElement != null)
        {
            // do we have the key for the appliance
            if (appliancesElement.Attributes != null && appliancesElement.Attributes.Contains(APPLIANCE_TYPE_ATTRIBUTE))
            {
                // applianceType sits on the Appliances element itself, not on each Appliance.
                m_ApplianceType = appliancesElement.Attribute(APPLIANCE_TYPE_ATTRIBUTE);
            }

            // grab all the appliances
            ArrayList appliancesList = appliancesElement.GetElementsByTagName(APPLIANCE_TAG);
            // loop while we have appliances
            if (appliancesList != null)
            {
                foreach (SecurityElement applianceElement in appliancesList)
                {
                    // store name
                    if (applianceElement.Attributes.Contains(TELEMETRY_METHOD_NAME_ATTRIBUTE))
                    {
                        // Appliances without a name are skipped, and duplicates are kept in file
                        // order.
                        m_Appliances.Add(applianceElement.Attribute(TELEMETRY_METHOD_NAME_ATTRIBUTE));
                    }
                }
            }
        }
    }

    /// <summary>
    /// loads the voice overs needed for this step
    /// </summary>
    /// <param name="voiceOverElement">Voice over element.</param>
    protected virtual void LoadStepVOs(SecurityElement voiceOverElement)
    {
        // verify the element was found
        if (voiceOverElement != null)
        {
            // grab all the components
            ArrayList introVOList = voiceOverElement.GetElementsByTagName(INTRO_VOICE_OVER_TAG);
            // grab this dynamically and store it
            if (introVOList != null)
            {
                // Intro, outro, promo and repeatable VOs go through the list overload. Their
                // elements need no key attribute.
                LoadSpecificVoiceOvers(introVOList, m_IntroVOs);
            }

            // grab all the components
            ArrayList outroVOListt = voiceOverElement.GetElementsByTagName(OUTRO_VOICE_OVER_TAG);
            // grab this dynamically and store it
            if (outroVOListt != null)
            {
                LoadSpecificVoiceOvers(outroVOListt, m_OutroVOs);
            }

            // grab all the components
            ArrayList customVOList = voiceOverElement.GetElementsByTagName(CUSTOM_VOICE_OVER_TAG);
            // grab this dynamically and store it
            if (customVOList != null)
            {
                // The custom list is a dictionary, so this call picks the keyed overload. Custom
                // VOs without a key attribute are dropped.
                LoadSpecificVoiceOvers(customVOList, m_CustomVOs);
            }

            // grab all the components
            ArrayList promoVOList = voiceOverElement.GetElementsByTagName(PROMO_VOICE_OVER_TAG);
            // grab this dynamically and store it
            if (promoVOList != null)
            {
                LoadSpecificVoiceOvers(promoVOList, m_PromoVOs);
            }

            // grab all the components
            ArrayList repeatableVOList = voiceOverElement.GetElementsByTagName(REPEATABLE_VOICE_TAG);
            // grab this dynamically and store it
            if (repeatableVOList != null)
            {
                LoadSpecificVoiceOvers(repeatableVOList, m_RepeatableVOs);
            }

            // grab all the components
            ArrayList promptVOList = voiceOverElement.GetElementsByTagName(PROMPT_VOICE_TAG);
            // grab this dynamically and store it
            if (promptVOList != null)
            {
                // Prompt sets are keyed and carry timing, so they use their own loader, which also
                // picks the starting prompt key.
                LoadPromptVoiceOvers(promptVOList, m_PromptVOs);
            }
        }
    }

    // load a list of methods to track
    /// <summary>
    /// Loads the list of telemetric calls we will log for this recipe step
    /// </summary>
    /// <param name="telemetryElements">Telemetry elements.</param>
    protected virtual void LoadTelemetry(SecurityElement telemetryElements)
    {
        // verify the element was found
        if (telemetryElements != null)
        {
            // grab all the methods
            ArrayList methods = telemetryElements.GetElementsByTagName(TELEMETRY_METHOD_TAG);
            // loop while we have methods
            if (methods != null)
            {
                foreach (SecurityElement methodElement in methods)
                {
                    // store name
                    string methodName = string.Empty;
                    string eventKey = string.Empty;
                    // A Method needs both key and name. Either one missing drops that entry.
                    if (methodElement.Attributes.Contains(TELEMETRY_KEY_ATTRIBUTE))
                    {
                        eventKey = methodElement.Attribute(TELEMETRY_KEY_ATTRIBUTE);
                    }
                    if (methodElement.Attributes.Contains(TELEMETRY_METHOD_NAME_ATTRIBUTE))
                    {
                        methodName = methodElement.Attribute(TELEMETRY_METHOD_NAME_ATTRIBUTE);
                    }
                    // make sure we have valid data
                    if (eventKey != string.Empty && methodName != string.Empty)
                    {
                        // Several methods may share a key. They are appended in file order,
                        // duplicates included.
                        if (!m_StepTelemetry.ContainsKey(eventKey))
                        {
                            // create new list with entry
                            List<string> methodList = new List<string> { methodName };
                            m_StepTelemetry.Add(eventKey, methodList);
                        }
                        else
                        {
                            // append to list
                            m_StepTelemetry[eventKey].Add(methodName);
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Loads the tray layout data if this step contains the element
    /// </summary>
    /// <param name="trayElement">Tray element.</param>
    protected virtual void LoadTrayData(SecurityElement trayElement)
    {
        if (trayElement != null)
        {
            // Tray data exists only when the Tray element does. A null tray is what
            // CanShowMoreApps checks.
            m_TrayData = new BakingTrayData(trayElement);
        }
    }

    /// <summary>
    /// Gets the user values from config.
    /// </summary>
    /// <param name="configKey">Config key.</param>
    /// <param name="recipeStepValue">Recipe step value.</param>
    protected void GetUserValuesFromConfig(string configKey, ref int recipeStepValue)
    {
        // See if the key value was directly there, if not use the config manager
        if (!int.TryParse(configKey, out recipeStepValue))
        {
            // The first TryParse above writes recipeStepValue even when it fails. From here on the
            // incoming value is gone, and it ends as 0 unless one of the later parses succeeds.
            object configValue = ConfigurationManager.Instance.GetObjectValue(configKey, null);
            if (configValue != null)
            {
                // A Hashtable value holds per-audience entries keyed FirstTimeUser and Default.
                // Any other value is parsed directly from its string form.
                if (configValue is Hashtable)
                {
                    // first time user values are referenced if we are in that funnel
                    if (RecipeStepBuilder.CurrentRecipe != null && RecipeStepBuilder.CurrentRecipe.IsFirstTimeUserExperience)
                    {
                        // In the first-time funnel only FirstTimeUser is read. The Default entry
                        // is not consulted as a fallback.
                        if (((Hashtable)configValue).ContainsKey(FIRST_TIME_USER))
                        {
                            // reference first time user, must be a valid integer
                            if (!int.TryParse(((Hashtable)configValue)[FIRST_TIME_USER].ToString(), out recipeStepValue))
                            {
                                Debug.LogError("Hash key FirstTimeUser was expecting an integer value, in Configuration file.");
                            }
                        }
                        else
                        {
                            Debug.LogError(configKey + " does not contain hash key FirstTimeUser, in Configuration file.");
                        }

                    }
                    else if (((Hashtable)configValue).ContainsKey(DEFAULT_USER))
                    {
                        // default user values
                        if (!int.TryParse(((Hashtable)configValue)[DEFAULT_USER].ToString(), out recipeStepValue))
                        {
                            // A Default entry that isn't an integer leaves 0 and logs.
                            Debug.LogError("Hash key Default was expecting an integer value, in Configuration file.");
                        }
                    }
                    else
                    {
                        // With neither audience key matching, this logs and the value stays 0.
                        Debug.LogError(configKey + " does not contain hash key Default, in Configuration file.");
                    }
                }
                else if (!int.TryParse(configValue.ToString(), out recipeStepValue))
                {
                    // A plain config value that isn't an integer leaves 0 and logs, rather than
                    // throwing.
                    Debug.LogError("No value could be determined from " + configKey + ", in Configuration file.");
                }
            }
        }
    }

    // load voice overs specifically designed for this step
    /// <summary>
    /// Loads specific voice overs, these will be the non Prompt VO types
    /// </summary>
    /// <param name="voiceOvers">Voice overs.</param>
    /// <param name="voList">Voice overs for this particular VO list.</param>
    private void LoadSpecificVoiceOvers(ArrayList voiceOvers, List<List<BakingVOController.sVOInfo>> voList)
    {
        foreach (SecurityElement voiceOverElement in voiceOvers)
        {
            // grab the info
            List<BakingVOController.sVOInfo> voInfoList = LoadVoiceOvers(voiceOverElement);
            // Empty groups are skipped, so every stored group holds at least one VO. Each outer
            // entry is one alternative group.
            if (voInfoList.Count > 0)
            {
                voList.Add(voInfoList);
            }
        }
    }

    // load voice overs specific to prompts
    /// <summary>
    /// Loads the prompt voice overs
    /// </summary>
    /// <param name="voiceOvers">Voice overs.</param>
    /// <param name="voList">Voice overs for this particular VO list.</param>
    private void LoadPromptVoiceOvers(ArrayList voiceOvers, Dictionary<string, List<BakingVOController.sVOInfo>> voList)
    {
        // After this loop the current prompt key becomes the first key in the dictionary's
        // enumeration order. It is only a starting point, and callers move between sets through
        // CurrentPromptKey.
        foreach (SecurityElement voiceOverElement in voiceOvers)
        {
            // verify
            if (voiceOverElement.Attributes != null && voiceOverElement.Attributes.Contains(VOICE_OVER_KEY_ATTRIBUTE))
            {
                // grab key
                string key = voiceOverElement.Attribute(VOICE_OVER_KEY_ATTRIBUTE);
                // grab time
                float timeToPromptUser = 0.0f;
                // A promptTime that fails to parse leaves 0, so that set prompts immediately.
                if (voiceOverElement.Attributes.Contains(VOICE_OVER_PROMPT_TIME_ATTRIBUTE))
                {
                    // try to parse, but if not we'll just prompt at 0.0
                    float.TryParse(voiceOverElement.Attribute(VOICE_OVER_PROMPT_TIME_ATTRIBUTE), NumberStyles.Float, CultureInfo.InvariantCulture, out timeToPromptUser);
                }
                // -1 is the "not given" sentinel tested below.
                float firstTimeToPromptUser = -1.0f;
                if(voiceOverElement.Attributes.Contains(VOICE_OVER_FIRST_PROMPT_TIME_ATTRIBUTE))
                {
                    // try to parse, but if not we'll fall back to the prompt time
                    float.TryParse(voiceOverElement.Attribute(VOICE_OVER_FIRST_PROMPT_TIME_ATTRIBUTE), NumberStyles.Float, CultureInfo.InvariantCulture, out firstTimeToPromptUser);
                }

                // grab the info
                List<BakingVOController.sVOInfo> voInfoList = LoadVoiceOvers(voiceOverElement);
                // A prompt set is stored only if it has at least one VO. This is what lets
                // CurrentPromptKey and CurrentPromptTime index [0] without a count check.
                if (voInfoList.Count > 0)
                {
                    for(int i = 0; i < voInfoList.Count; i++)
                    {
                        // store the time
                        BakingVOController.sVOInfo voInfo = voInfoList[i];
                        // -1 marks "no firstPromptTime given", so a first prompt time written as
                        // exactly -1 counts as absent as well. Example: promptTime 10 and
                        // firstPromptTime 3 make the first prompt fire after 3 seconds and later
                        // ones after 10. With promptTime 10 alone, both are 10.
                        if(firstTimeToPromptUser != -1.0f)
                        {
                            // this will be the value if a timer had a specific first time delay
                            voInfo.m_FirstPromptTime = firstTimeToPromptUser;
                        }
                        else
                        {
                            voInfo.m_FirstPromptTime = timeToPromptUser;
                        }
                        voInfo.m_PromptTime = timeToPromptUser;
                        // sVOInfo is a struct, so the edited copy must be written back into the
                        // list, or the times are lost.
                        voInfoList[i] = voInfo;
                    }
                    // store the element
                    voList.Add(key, voInfoList);
                }
            }
        }
        // recalculate current time if we are using multiple prompt sets
        if (voList != null && voList.Count > 0)
        {
            // pick the first element as the starting time, we'll sort it at the time the user does something
            m_CurrentPromptKey = voList.Keys.ToList()[0];
        }
    }

    /// <summary>
    /// Loads voice overs of type Voiceover base
    /// </summary>
    /// <param name="voiceOvers">Voice overs.</param>
    /// <param name="voList">Voice over list to append information to.</param>
    private void LoadSpecificVoiceOvers(ArrayList voiceOvers, Dictionary<string, List<BakingVOController.sVOInfo>> voList)
    {
        foreach (SecurityElement voiceOverElement in voiceOvers)
        {
            // verify
            if (voiceOverElement.Attributes != null && voiceOverElement.Attributes.Contains(VOICE_OVER_KEY_ATTRIBUTE))
            {
                // grab key
                string key = voiceOverElement.Attribute(VOICE_OVER_KEY_ATTRIBUTE);
                // grab the info
                List<BakingVOController.sVOInfo> voInfoList = LoadVoiceOvers(voiceOverElement);
                // Groups with no usable VO are skipped. A duplicate key throws ArgumentException
                // from Dictionary.Add and aborts loading the step.
                if (voInfoList.Count > 0)
                {
                    // store the element
                    voList.Add(key, voInfoList);
                }
            }
        }
    }

    /// <summary>
    /// Loads the specific voice overs, either in one go
    /// </summary>
    /// <param name="voiceOverParent">The element holding the voice overs.</param>
    private List<BakingVOController.sVOInfo> LoadVoiceOvers(SecurityElement voiceOverParent)
    {
        List<BakingVOController.sVOInfo> voiceOvers = new List<BakingVOController.sVOInfo>();

        // grab all the VO's from this parent
        ArrayList voiceOverList = voiceOverParent.GetElementsByTagName(VOICE_OVER_TAG);
        // Only VoiceOver elements with a path become entries. The others are skipped silently.
        foreach (SecurityElement voiceOverElement in voiceOverList)
        {
            // verify
            if (voiceOverElement.Attributes != null && voiceOverElement.Attributes.Contains(VOICE_OVER_PATH_ATTRIBUTE))
            {      
                // get the path
                string voPath = voiceOverElement.Attribute(VOICE_OVER_PATH_ATTRIBUTE);

                // get the animation type, valid by default
                string animationType = voiceOverElement.Attribute(VOICE_OVER_ANIMATION_TYPE_ATTRIBUTE);

                // always queue VO's
                string queueString = voiceOverElement.Attribute(VOICE_OVER_QUEUE_ATTRIBUTE);

                // is this forced, meaning we'll play and kill a currently running VO
                string forceString = voiceOverElement.Attribute(VOICE_OVER_FORCE_ATTRIBUTE);

                // play time
                string playTimeString = voiceOverElement.Attribute(VOICE_OVER_DO_NOT_PLAY_TIME_ATTRIBUTE);

                // by default they are queued
                bool queued = true;
                // check if queued was set
                if (!string.IsNullOrEmpty(queueString))
                {
                    bool.TryParse(queueString, out queued);
                }
                // is this forced
                bool force = false;
                if (!string.IsNullOrEmpty(forceString))
                {
                    bool.TryParse(forceString, out force);
                }
                // do not play time
                float playTime = 0.0f;
                if (!string.IsNullOrEmpty(playTimeString))
                {
                    // A missing or unparsable doNotPlayTime leaves 0.
                    float.TryParse(playTimeString, NumberStyles.Float, CultureInfo.InvariantCulture, out playTime);
                }

                // A fresh sVOInfo starts with no prompt timing. LoadPromptVoiceOvers fills that in
                // for prompt sets.
                BakingVOController.sVOInfo voInfo = new BakingVOController.sVOInfo(voPath, animationType, queued, force, playTime, 0.1f);
                // store info
                voiceOvers.Add(voInfo);
            }
        }

        // This can be empty, and callers drop empty results rather than storing them.
        return voiceOvers;

    }

    /// <summary>
    /// Returns the identifier of a specific component if the component is being used in the step, this is used exclusively in 
    /// component type locked steps, for example, combine a bowl with a dessert.
    /// </summary>
    /// <returns>The RecipeComponent id</returns>
    /// <param name="componentType">Component type</param>
    /// <param name="tag">The value you are searching for in the component values list</param>
    private string RecipeComponent(BakingEnums.eComponentTypes componentType, string tag = "")
    {
        // The recipe must list at least one component of the requested type. Otherwise this logs
        // an error and returns empty.
        if(!RecipeManager.Instance.Recipe.Components.ContainsKey(componentType) || RecipeManager.Instance.Recipe.Components[componentType].Count == 0)
        {
            // an error has occurred, because we are expecting valid component types
            Debug.LogError("Could not load the specified component" + componentType.ToString() + " as none is present in the recipe");
            return string.Empty;
        }

        // brute force search

        // our component list
        Dictionary<string, RecipeComponent> compList = RecipeManager.Instance.Recipe.Components[componentType];
        // zip through the step components, and find the component with the identifier
        foreach(KeyValuePair<string,string> comp in m_StepComponents)
        {
            // Only step components that exist in the recipe under this type qualify. Enumeration
            // order decides between several matches.
            if(compList.ContainsKey(comp.Key))
            {
                // verify that we have a tag value, this overrides the type
                if (string.IsNullOrEmpty(tag))
                {
                    // we have a valid component, it is the only one of its' type in this recipe step
                    return comp.Key;
                }
                // search for a specific tag
                else if(comp.Value == tag)
                {
                    // With a tag, a component of the right type must also carry exactly this tag.
                    // The first match in enumeration order wins.
                    return comp.Key;
                }
            }
        }

        return string.Empty;
    }

    /// <summary>
    /// Returns all the tools of type APPLIANCE_TOOL in this step
    /// </summary>
    /// <returns>The used tools.</returns>
    private List<RecipeItem> GetToolsInStep()
    {
        // all the tools in the recipe
        Dictionary<string, RecipeItem> tools = RecipeManager.Instance.ToolsInRecipe;
        // the tools we'll return, so they are rune in the proper order
        List<RecipeItem> usedTools = new List<RecipeItem>();

        // The order follows m_StepComponents enumeration.
        foreach(KeyValuePair<string, string> comp in m_StepComponents)
        {
            // A tool is included when its component key is also a recipe tool. The list follows
            // m_StepComponents enumeration order.
            if(tools.ContainsKey(comp.Key) && comp.Value != null)
            {
                usedTools.Add(tools[comp.Key]);
            }
        }

        return usedTools;
    }
    #endregion // ProtectedMethods
}
